/*
 * Plays a fish-impact clip on collisions at a relative speed of 12 or more, unless a sound is
 * already playing.
 */
using UnityEngine;

public class IceCollider:MonoBehaviour
{
	[SerializeField]
	private AudioSource audioSource;
	private void OnCollisionEnter(Collision col)
	{
		if(audioSource.isPlaying)
		{
			return;
		}
		if(col.relativeVelocity.magnitude<12f)
		{
			return;
		}
		AudioClipInfo clipInfo=SoundTable.GetClipFromCategory("fish_impact");
		// Volume grows with impact speed: at speed 20 the clip's volume is scaled by 20 × 0.04 =
		// 0.8.
		audioSource.volume=clipInfo.volume*col.relativeVelocity.magnitude*0.04f;
		audioSource.clip=clipInfo.clip;
		audioSource.Play();
	}
}
