/*
 * Edits sound and music volume plus two on/off flags locally and copies them to Configure only on
 * Save; Load pulls them back and HasChanged compares the two.
 */
using UnityEngine;


using UnityEngine.UI;

public class SettingsAudio : SettingsBase {

	public Slider audioVolume;
	public Slider musicVolume;
	public Text labelMute;
	public Text labelIngameMusic;
	private bool sounds;
	private bool musicIngame;

	public override void Save()
	{
		Configure.Instance.AudioVolume = audioVolume.value;
		Configure.Instance.MusicVolume = musicVolume.value;
		Configure.Instance.AudioEnabled = sounds;
		Configure.Instance.MusicIngame = musicIngame;
		base.Save();
		
	}

	/// <summary>
	/// base.Reset refreshes and saves, so these defaults go straight to Configure.
	/// </summary>
	public override void Reset ()
	{
		audioVolume.value = 0.5f;
		musicVolume.value = 0.25f;
		sounds = true;
		musicIngame = true;
		base.Reset ();
	}
	
	public void OnAudioVolume(int direction)
	{
		// Each step moves by 0.1 times direction and is clamped, so 0.95 stepped up gives 1, not
		// 1.05.
		audioVolume.value = Mathf.Clamp(audioVolume.value + (.1f * direction), 0f, 1f);
	}

	public void OnMusicVolume(int direction)
	{
		musicVolume.value = Mathf.Clamp(musicVolume.value + (.1f * direction), 0f, 1f);
	}

	public void ToggleMute()
	{
		sounds = !sounds;
		Refresh ();
	}

	public void ToggleMusicIngame()
	{
		musicIngame = !musicIngame;
		Refresh ();
	}
	/// <summary>
	/// Only the toggle labels are redrawn; the sliders show their own values.
	/// </summary>
	public override void Refresh ()
	{
		labelMute.text = NorvaDex.Translate.String(sounds?"#ON":"#OFF");
		labelIngameMusic.text = NorvaDex.Translate.String(musicIngame?"#ON":"#OFF");
	}

	public override void Load ()
	{
		audioVolume.value = Configure.Instance.AudioVolume;
		musicVolume.value = Configure.Instance.MusicVolume;
		sounds = Configure.Instance.AudioEnabled;
		musicIngame = Configure.Instance.MusicIngame;
		Refresh();
	}

	public override bool HasChanged {
		get {
			// Exact float comparison against the stored values.
			return audioVolume.value != Configure.Instance.AudioVolume
				|| musicVolume.value != Configure.Instance.MusicVolume
				|| sounds != Configure.Instance.AudioEnabled
				|| musicIngame != Configure.Instance.MusicIngame;
		}
	}
}
