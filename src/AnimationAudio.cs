/*
 * Plays one UI sound each time soundToPlay is set to a non-negative value that differs from the
 * last one played.
 */
using UnityEngine;

public class AnimationAudio : MonoBehaviour {

	[UnityEngine.SerializeField] private string[] clips;
	[UnityEngine.SerializeField] private float soundToPlay = -1;

	private float previousSound = -1;

	private void Update () {

		if(soundToPlay >= 0 && soundToPlay != previousSound)
		{
			previousSound = soundToPlay;
			// The value is truncated and clamped to the clip range: 2.7 plays clip 2, and 9 with
			// three clips also plays clip 2.
			UISoundEffects.Instance.PlayOneShot(clips[Mathf.Clamp((int)soundToPlay, 0, clips.Length - 1)]);
			soundToPlay = -1;
		}
	}
}
