/*
 * Emits droplet particles that follow a moving transform for a given time, then turns emission
 * off.
 */
using UnityEngine;
using System.Collections;

public class WaterDropletController : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem particles;
	private Transform particleTransform;

	void OnEnable()
	{
		InitializeIfNeeded();
	}

	public void Emit(Transform pos, float time)
	{
		StartCoroutine(EmitParticles(pos, time));
	}

	IEnumerator EmitParticles(Transform pos, float time)
	{
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.enabled = true;

		// Stops when the time runs out or the followed transform is destroyed, which Unity's bool
		// conversion reports as false.
		while (time > 0 && pos)
		{
			// Keeps the emitter one unit below the followed transform.
			particleTransform.position = pos.position - Vector3.up * 1;
			time -= Time.deltaTime;
			yield return null;
		}

		emission.enabled = false;
	}

	private void InitializeIfNeeded()
	{
		// Runs on each enable. A coroutine stopped by disabling can leave emission on, so emission
		// is turned off again here.
		ParticleSystem.EmissionModule emissionModule = particles.emission;
		emissionModule.enabled = false;
		particleTransform = particles.transform;
	}
}
