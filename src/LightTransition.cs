/*
 * Coroutines that blend lighting and sky over time. A temporary light is shaped to match a source
 * light, then carried through one or more target lights by smoothed interpolation of intensity,
 * colour, shadows and rotation. When the blend ends, only the last target is left enabled and the
 * temporary light is destroyed. A separate chain of coroutines steps the skybox material's
 * atmosphere thickness through a series of values, one segment after another. The skybox material
 * is cached on first use and shared by every later skybox blend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility class for handling transitions between two light objects.
/// </summary>
public class LightTransition : MonoBehaviour {

	private Coroutine lightCoroutine;

	private static LightTransition instance;
	private static GameObject lightObj;

	/// <summary>
	/// The object every blend runs on, made the first time one starts (again after a scene change).
	/// </summary>
	private static LightTransition Runner() {
		if (instance == null)
			instance = new GameObject("LightTransition").AddComponent<LightTransition>();
		return instance;
	}

	/// <summary>
	/// The temporary light a blend carries through its targets; Clear destroys the latest one.
	/// </summary>
	private static Light NewLight() {
		lightObj = new GameObject("TransitionLight");
		return lightObj.AddComponent<Light>();
	}

	public static void SimpleLerp(Light fromLight, Light toLight, float time) {
		LightTransition r = Runner();
		r.lightCoroutine = r.StartCoroutine(r.SingleDirectionalLerp(NewLight(), fromLight, toLight, time));
	}

	public static void SimpleLerp(Light[] lights, float time) {
		LightTransition r = Runner();
		r.lightCoroutine = r.StartCoroutine(r.ArrayDirectionalLerp(NewLight(), lights, time));
	}

	/// <summary>
	/// Stops every running light and skybox blend and removes the temporary light.
	/// </summary>
	public static void Clear() {
		Runner().StopAllCoroutines();
		Destroy(lightObj);
	}

	public static void LerpAtmosphere(float from, float to, float time) {
		LightTransition r = Runner();
		r.StartCoroutine(r.LerpSkybox(from, to, time));
	}

	public static void LerpAtmosphere(float[] targetValues, float time) {
		LightTransition r = Runner();
		r.StartCoroutine(r.ArrayLerpSkybox(targetValues, time));
	}

	/// <summary>
	/// Runs one blend per consecutive pair and waits for each to finish before the next, so n
	/// values give n-1 segments; with fewer than two values nothing happens.
	/// </summary>
	IEnumerator ArrayLerpSkybox(float[] values, float time) {
		for (int i = 0; i < values.Length - 1; i++) {
			yield return StartCoroutine(LerpSkybox(values[i], values[i + 1], time));
		}
	}

	/// <summary>
	/// Taken from RenderSettings.skybox the first time a skybox blend runs, and reused after that,
	/// so later blends write to the same material.
	/// </summary>
	private Material skyMaterial;

	IEnumerator LerpSkybox(float from, float to, float time) {
		float normalizedTime = 0;

		// Keeps the division below from being by zero; a zero duration then reaches the end in one
		// frame, and Mathf.Lerp clamps the overshoot so the value lands exactly on `to`.
		if (time == 0)
			time = float.Epsilon;

		if (skyMaterial == null)
			skyMaterial = RenderSettings.skybox;
		// A level whose sky is drawn by its SkyboxController layers has no skybox (their Awake clears it): nothing to blend.
		if (skyMaterial == null)
			yield break;

		while (normalizedTime < 1) {
			normalizedTime += Time.deltaTime / time;

			skyMaterial.SetFloat("_AtmosphereThickness", Mathf.Lerp(from, to, normalizedTime));
			yield return null;
		}
	}

	/// <summary>
	/// Every light is disabled first, then the working light passes through each neighbouring pair.
	/// Each step re-enables its target, and the next step disables it again as its source, so only
	/// the final light stays on.
	/// </summary>
	IEnumerator ArrayDirectionalLerp(Light light, Light[] lights, float time) {
		// Shut off all lights
		for (int i = 0; i < lights.Length; i++) {
			lights[i].enabled = false;
		}

		// Apply and run lerping
		for (int i = 1; i < lights.Length; i++) {
			yield return StartCoroutine(SimpleDirectionalLerpLight(light, lights[i - 1], lights[i], time));
		}

		Destroy(light.gameObject);
	}

	IEnumerator SingleDirectionalLerp(Light light, Light from, Light to, float time) {
		yield return StartCoroutine(SimpleDirectionalLerpLight(light, from, to, time));
		Destroy(light.gameObject);
	}

	/// <summary>
	/// The working light takes the source's settings and replaces both endpoints on screen during
	/// the blend. A duration of zero or less skips the loop and goes straight to the final state.
	/// </summary>
	IEnumerator SimpleDirectionalLerpLight(Light light, Light from, Light to, float time) {
		float timer = 0;

		CopyLight(light, from);

		from.enabled = false;
		to.enabled = false;

		light.enabled = true;

		if (time <= 0) {
			timer = 1;
		}

		while (time > 0 && timer <= 1) {
			timer += Time.deltaTime / time;

			// Eases the linear timer, so the blend starts and ends slowly.
			float t = Smooth(timer);

			light.intensity = Mathf.Lerp(from.intensity, to.intensity, t);
			light.bounceIntensity = Mathf.Lerp(from.bounceIntensity, to.bounceIntensity, t);
			light.shadowStrength = Mathf.Lerp(light.shadowStrength, to.shadowStrength, t);
			light.color = Color.Lerp(from.color, to.color, t);
			light.transform.rotation = Quaternion.Lerp(from.transform.rotation, to.transform.rotation, t);
			yield return null;
		}

		// Ensure transition is finished
		light.shadowStrength = Mathf.Lerp(light.shadowStrength, to.shadowStrength, timer);
		light.color = Color.Lerp(from.color, to.color, timer);
		light.transform.rotation = Quaternion.Lerp(from.transform.rotation, to.transform.rotation, timer);
		// Hands the scene back to the real target light once the working light has served its
		// purpose.
		light.enabled = false;
		from.enabled = false;
		to.enabled = true;
	}

	/// <summary>
	/// Copies the settings the blend reads or shows, including position and type, so the first
	/// frame of the working light matches the source.
	/// </summary>
	private void CopyLight(Light duplicate, Light original) {

		duplicate.color = original.color;
		duplicate.shadowStrength = original.shadowStrength;
		duplicate.transform.rotation = original.transform.rotation;
		duplicate.type = original.type;
		duplicate.intensity = original.intensity;
		duplicate.bounceIntensity = original.bounceIntensity;
		duplicate.shadows = original.shadows;
		duplicate.flare = original.flare;
		duplicate.transform.position = original.transform.position;
		duplicate.transform.rotation = original.transform.rotation;
	}

	/// <summary>
	/// Smooths at both ends of the transition.
	/// See http://mathworld.wolfram.com/HermiteInterpolatingPolynomial.html
	/// </summary>
	private float Smooth(float t) {
		// Computes 3t² − 2t³, which maps 0 to 0 and 1 to 1 with zero slope at both ends; for
		// example 0.25 gives 0.15625 and 0.5 gives 0.5.
		return -2f * (t * t * t) + 3f * (t * t);
	}
}
