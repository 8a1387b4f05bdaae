/*
 * Runs the demo's start menu screen. Two presses of the fish button within about a second open the
 * main menu. Help opens a popup, and in VR the menu canvas is hidden until that popup closes.
 * Choosing a new language reloads the scene, and the back button is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using NorvaDex;

public class DemoMenu : GameScreen {
	public GameObject canvas;

	private int fishClicks = 0;
	private float firstClickTime = 0;

	/// <summary>
	/// Counts presses and opens the main menu on the second press within one second of the first.
	/// For example, a press at t=10 sets the start time and count 1, and a press at t=10.6 reaches
	/// 2 and switches scene. If the second press comes at t=11.5, the count resets and that press
	/// becomes a new first press.
	/// </summary>
	public void GoToMain() {
		if(firstClickTime + 1 < Time.time) {
			fishClicks = 0;
		}
		if(fishClicks <= 0) {
			firstClickTime = Time.time;
		}
		fishClicks++;
		if(fishClicks >= 2) {
			ScreenManager.Instance.ReplaceScene("MainMenuScene");
		}
	}

    public void OnHelp() {
        PopupScreen screen = ScreenManager.Instance.PushPopup("PopupHelp");
        DisableCanvasOnVR(screen);
    }

    public void SetLanguage(string lang) {
        if(lang == Configure.Instance.Language)
            return;
        Configure.Instance.Language = lang;
        Translate.Load(lang);
        ScreenManager.Instance.ReplaceScene("DemoMenu");
    }

	/// <summary>
	/// Only in VR: plays the hide animation, and a coroutine turns the canvas off once it ends. The
	/// close handlers turn the canvas back on and play the show animation.
	/// </summary>
	private void DisableCanvasOnVR(PopupScreen popup) {
		if(!Configure.Instance.VR) {
			return;
		}

		popup.OnClose += delegate (bool ok) {
			canvas.SetActive(true);
		};
		popup.OnClose += delegate (bool ok) {
			transitionAnimator.Play("Show");
		};

		ScreenToVR screenVR = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR>();
		if(screenVR) {
			screenVR.useMenuBG = true;
		}
		transitionAnimator.Play("Hide");
		StartCoroutine(ReenableCanvas());
	}

	/// <summary>
	/// Polls layer 0 each frame until its normalized time reaches 1.
	/// </summary>
	IEnumerator ReenableCanvas() {
		while(transitionAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
			yield return null;
		}
		canvas.SetActive(false);
	}

	public override void OnBackButton() {
		//back button not available in demo menu.
	}

}
