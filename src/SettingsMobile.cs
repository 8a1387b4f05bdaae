/*
 * Edits the mobile audio, language, quality, resolution, accelerometer, unit and frame-rate
 * options as working copies and shows them in translated labels. Save does not check HasChanged:
 * it writes every value to Configure.Instance, reloads the translation and sets requireRestart
 * when the resolution or quality choice changed. Load copies the stored values in and calls
 * Refresh. Each handler flips or wraps one value and calls Refresh, except the volume handlers,
 * which only move their sliders.
 */
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMobile : SettingsBase
{
	public Slider audioVolume;

	public Slider musicVolume;

	public Text labelMute;

	public Text labelLanguage;

	public Text labelQuality;

	public Text labelResolution;

	public Text labelAccelerometer;

	public Text labelWeight;

	public Text labelDistance;

	public Text labelFPSLimit;

	private bool sounds;

	private bool accelerometer;

	private bool limit30fps;

	private bool weightInLBs;

	private bool distanceInFeet;

	private int quality;

	private int languageIndex;

	private string languageOnStart;

	/// <summary>
	/// Set by Save and public so callers can read it afterwards; true when the stored
	/// high-resolution flag or quality differed from the new choice.
	/// </summary>
	public bool requireRestart;

	private bool highResolution;

	public bool LanguageChanged
	{
		get
		{
			return languageTable[languageIndex] != languageOnStart;
		}
	}

	public override bool HasChanged
	{
		get
		{
			if (audioVolume.value == Configure.Instance.AudioVolume && musicVolume.value == Configure.Instance.MusicVolume && sounds == Configure.Instance.AudioEnabled && accelerometer == Configure.Instance.Accelerometer && languageTable[languageIndex] == Configure.Instance.Language && quality == Configure.Instance.MobileQuality && weightInLBs == Configure.Instance.WeightInLBs && highResolution == Configure.Instance.HighResolution && limit30fps == Configure.Instance.Limit30fps)
			{
				return distanceInFeet != Configure.Instance.DistanceInFeet;
			}
			return true;
		}
	}

	private void Start()
	{
		languageOnStart = Configure.Instance.Language;
	}

	public override void Save()
	{
		Configure.Instance.AudioVolume = audioVolume.value;
		Configure.Instance.MusicVolume = musicVolume.value;
		Configure.Instance.AudioEnabled = sounds;
		Configure.Instance.Language = languageTable[languageIndex];
		Configure.Instance.Accelerometer = accelerometer;
		Configure.Instance.DistanceInFeet = distanceInFeet;
		Configure.Instance.WeightInLBs = weightInLBs;
		// Computed before both values are overwritten, because afterwards the comparison would
		// always find them equal.
		requireRestart = Configure.Instance.HighResolution != highResolution || Configure.Instance.MobileQuality != quality;
		Configure.Instance.HighResolution = highResolution;
		Configure.Instance.MobileQuality = quality;
		// Changes Application.targetFrameRate only when the limit flag changed, to 30 when
		// limiting and 60 otherwise.
		if (Configure.Instance.Limit30fps != limit30fps)
		{
			Application.targetFrameRate = ((!limit30fps) ? 60 : 30);
		}
		Configure.Instance.Limit30fps = limit30fps;
		Translate.Load(Configure.Instance.Language);
		base.Save();
	}

	public override void Load()
	{
		audioVolume.value = Configure.Instance.AudioVolume;
		musicVolume.value = Configure.Instance.MusicVolume;
		sounds = Configure.Instance.AudioEnabled;
		// Clamped to 0..2 (low, medium, high) so Refresh always finds a label.
		quality = Mathf.Clamp(Configure.Instance.MobileQuality, 0, 2);
		accelerometer = Configure.Instance.Accelerometer;
		// Finds the even index of the stored language code; if none matches, languageIndex keeps
		// its value.
		for (int i = 0; i < languageTable.Length - 1; i += 2)
		{
			if (languageTable[i] == Configure.Instance.Language)
			{
				languageIndex = i;
				break;
			}
		}
		weightInLBs = Configure.Instance.WeightInLBs;
		distanceInFeet = Configure.Instance.DistanceInFeet;
		limit30fps = Configure.Instance.Limit30fps;
		highResolution = Configure.Instance.HighResolution;
		Refresh();
	}

	public void ToggleFpsLimit()
	{
		limit30fps = !limit30fps;
		Refresh();
	}

	public void OnAudioVolume(int direction)
	{
		// Each step moves 0.1 within 0..1; the value is stored only by Save.
		audioVolume.value = Mathf.Clamp(audioVolume.value + 0.1f * direction, 0f, 1f);
	}

	public void OnMusicVolume(int direction)
	{
		musicVolume.value = Mathf.Clamp(musicVolume.value + 0.1f * direction, 0f, 1f);
	}

	public void ToggleMute()
	{
		sounds = !sounds;
		Refresh();
	}

	public void ToggleAccelerometer()
	{
		accelerometer = !accelerometer;
		Refresh();
	}

	public void OnLanguage(int direction)
	{
		// Steps by 2 over the code and name pairs and wraps at both ends.
		languageIndex += direction * 2;
		if (languageIndex < 0)
		{
			languageIndex = languageTable.Length - 2;
		}
		else if (languageIndex > languageTable.Length - 2)
		{
			languageIndex = 0;
		}
		Refresh();
	}

	public void OnQuality(int direction)
	{
		quality += direction;
		if (quality > 2)
		{
			quality = 0;
		}
		else if (quality < 0)
		{
			quality = 2;
		}
		Refresh();
	}

	public void ToggleResolution()
	{
		highResolution = !highResolution;
		Refresh();
	}

	public void OnWeightUnitToggle()
	{
		weightInLBs = !weightInLBs;
		Refresh();
	}

	public void OnDistanceUnitToggle()
	{
		distanceInFeet = !distanceInFeet;
		Refresh();
	}

	public override void Refresh()
	{
		labelMute.text = Translate.String((!sounds) ? "#OFF" : "#ON");
		labelLanguage.text = Translate.String(languageTable[languageIndex + 1]);
		labelAccelerometer.text = Translate.String((!accelerometer) ? "#OFF" : "#ON");
		string arg = string.Empty;
		switch (quality)
		{
		case 0:
			arg = "#LOW";
			break;
		case 1:
			arg = "#MEDIUM";
			break;
		case 2:
			arg = "#HIGH";
			break;
		}
		labelQuality.text = Translate.String(arg);
		labelResolution.text = Translate.String((!highResolution) ? "#MEDIUM" : "#HIGH");
		labelDistance.text = ((!distanceInFeet) ? Translate.String("#METER") : Translate.String("#FEET"));
		labelWeight.text = ((!weightInLBs) ? Translate.String("#KILOGRAM") : Translate.String("#POUND"));
		// Shows the limit as the plain number 30 or 60, without translation.
		labelFPSLimit.text = ((!limit30fps) ? 60 : 30).ToString();
	}

	public override void Reset()
	{
		// Restores full volumes, pounds, meters, sound off, accelerometer on, high quality and
		// medium resolution. Language and frame limit keep their values.
		audioVolume.value = 1f;
		musicVolume.value = 1f;
		weightInLBs = true;
		distanceInFeet = false;
		sounds = false;
		accelerometer = true;
		quality = 2;
		highResolution = false;
		base.Reset();
	}
}
