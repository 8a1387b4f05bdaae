/*
 * Shows short pop-up messages through one static instance, set in OnEnable and cleared in
 * OnDisable. DisplayInfoMessage stops whatever show or hide coroutine is running and starts a new
 * one. That coroutine shows the text, waits for the delay, fades in, holds for timeToShow, and
 * then fades out. DebugMessage shows text at full opacity at once and schedules no hide.
 * Visibility is driven by a CanvasGroup that Awake creates if needed and starts hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class InfoPopupHandler : MonoBehaviour {

	public static bool DisplayInfoMessage(string text, float timeToShow, float delay = 0) {
		if (instance == null) {
			// Returns false when no instance is enabled, so the message isn't shown.
			return false;
		}
		if (!instance.gameObject.activeSelf) {
			instance.gameObject.SetActive(true);
		}
		if (instance.btnOk != null) {
			instance.btnOk.gameObject.SetActive(false);
		}
		// The hide coroutine is started on the instance, so this also cancels a fade-out still in
		// progress.
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.ShowTextShortly(text, timeToShow, delay)); 
		return true;
	}
	public static void DebugMessage(string message) {
		if (instance == null) {
			return;
		}
		if (!instance.gameObject.activeSelf) {
			instance.gameObject.SetActive(true);
		}
		// Running coroutines are not stopped here, so an earlier message's timer can still fade
		// this one out.
		instance.canvasGroup.alpha = 1;
		instance.text.text = message;
		if (instance.btnOk != null) {
			instance.btnOk.gameObject.SetActive(false);
		}
	}
	
	private IEnumerator ShowTextShortly(string text, float timeToShow, float delay = -1) {
		instance.text.text = text;
		// The delay counts down in scaled time, while both fades use unscaled time.
		while (delay > 0) {
			delay -= Time.deltaTime;
			yield return null;
		}

		while (canvasGroup.alpha < 1) {
			// The fade-in rate is 1 / fadeTime per second: at 0.1 s, alpha goes from 0 to 1 in
			// about 0.1 s.
			canvasGroup.alpha += Time.unscaledDeltaTime * (1f / fadeTime);
			yield return null;
		}
		instance.canvasGroup.alpha = 1;

		yield return new WaitForSeconds(timeToShow);
		instance.StartCoroutine(HidePopup());
	}
	private IEnumerator HidePopup(float fadeTime = -1) {
		float alpha = canvasGroup.alpha;
		
		// 0 hides at once, and -1 means use the fadeTime field. Raycasts and interaction are
		// turned off before the fade starts.
		if (fadeTime == 0) {
			alpha = 0;
		}else if (fadeTime == -1) {
			fadeTime = this.fadeTime;
		}
		canvasGroup.blocksRaycasts = false;
		canvasGroup.interactable = false;
		while (alpha > 0) {
			alpha -= Time.unscaledDeltaTime * (1f / fadeTime);
			canvasGroup.alpha = alpha;
			yield return null;
		}
		canvasGroup.alpha = 0;
		
	}

	private void ClearPopup() {
		this.text.text = string.Empty;
		canvasGroup.alpha = 0;
	}

	private static InfoPopupHandler instance = null;

	private CanvasGroup canvasGroup = null;

	public Text text = null;
	public Button btnOk = null;
	
	
	
	private Action onClickAccept = null;

	private float fadeTime = 0.1f;
	private void Awake() {
		CanvasGroup cgroup = GetComponent<CanvasGroup>();
		if (cgroup == null) {
			canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
		}else {
			canvasGroup = cgroup;
		}
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		canvasGroup.alpha = 0;

	}

	/// <summary>
	/// Whichever handler was enabled last becomes the instance. If no text is assigned, the first
	/// child Text is used.
	/// </summary>
	private void OnEnable() {
		instance = this;
		if (this.text == null) {
			this.text = this.transform.GetComponentInChildren<Text>();
		}
	}

	private void OnDisable() {
		this.ClearPopup();
		// The static instance is cleared only if it still points to this object.
		if (instance == this) {
			instance = null;
		}
	}

	
}
