/*
 * Runs the start-of-level countdown animation, held frozen until LevelScene signals the start.
 * Awake stops the animator and hides every child. In VR it then shows the loading text; otherwise
 * it deactivates the whole object. StartCountDown unhooks itself so it runs once, then plays
 * "countdown" from the start at normal speed.
 */
using UnityEngine;

public class CountDown : MonoBehaviour {

	private Animator animator;
	[SerializeField]
	private GameObject loadingText = null;

	private void Awake () {
		animator = this.GetComponent<Animator>();
		animator.speed = 0;
		LevelScene.OnStartCountDown += StartCountDown;
		for (int i = 0; i < this.transform.childCount; i++) {
			this.transform.GetChild(i).gameObject.SetActive(false);
		}
		// If loadingText is one of the children, the loop above has just hidden it, and this turns
		// it back on.
		if (Configure.Instance.VR) {
			this.loadingText.SetActive(true);
		}else {
			this.gameObject.SetActive(false);
		}
	}

	private void OnDestroy() {
		LevelScene.OnStartCountDown -= StartCountDown;
	}
	
	private void StartCountDown() {
		LevelScene.OnStartCountDown -= StartCountDown;
		this.loadingText.SetActive(false);
		if (gameObject == null) {
			return;
		}
		// The clip is queued before the object is activated, and the animator is released only
		// after that.
		animator.Play("countdown");
		this.gameObject.SetActive(true);
		animator.speed = 1;
	}
	
	
	private void Beep() {
		UISoundEffects.Instance.PlayOneShot("countdown_beep", true);
	}
	
	private void FinalBeep() {
		UISoundEffects.Instance.PlayOneShot("countdown_end", true);
	}
}
