/*
 * Plays a random splash clip, chosen by fish weight, once a caught fish rises to the sound
 * source's height.
 */
using UnityEngine;
using System.Collections;

public class FishSplashSounds : MonoBehaviour {
	[SerializeField]
	private float smallFishCap;
	[SerializeField]
	private float mediumFishCap;
	[SerializeField]
	private AudioClip[] smallFish;
	[SerializeField]
	private AudioClip[] mediumFish;
	[SerializeField]
	private AudioClip[] bigFish;

	[SerializeField]
	private AudioSource source;
	
	public void PlayOneShot() {
		source.PlayOneShot(mediumFish[Random.Range(0, mediumFish.Length)]);
	}

	public void GotFish(GameObject fish, float fishWeight) {
		StartCoroutine(WaitForFishBeingPulled(fish, fishWeight));
	}

	private IEnumerator WaitForFishBeingPulled(GameObject fish, float fishWeight) {
		while (fish.transform.position.y < transform.position.y) {
			yield return null;
		}
		// With caps 1 and 3, a weight of 2 plays medium. An empty medium set falls back to small,
		// and an empty big set falls back to medium.
		if (fishWeight <= smallFishCap || mediumFish.Length == 0) {
			source.PlayOneShot(smallFish[Random.Range(0, smallFish.Length)]);
		} else if (fishWeight <= mediumFishCap || bigFish.Length == 0) {
			source.PlayOneShot(mediumFish[Random.Range(0, mediumFish.Length)]);
		} else {
			source.PlayOneShot(bigFish[Random.Range(0, bigFish.Length)]);
		}
	}
}
