/*
 * Shows a catch pop-up. Display waits for a delay, fills in the name and weight, plays Show, waits
 * for the transition and then for waitAfterAnimEnd, and then plays Hide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CatchAFishIndicator : MonoBehaviour {

	const float DEFAULT_DELAY = 1.5f;

	public Text fishLabel;
	public Text weightLabel;
	private Animator animator;
	public float waitAfterAnimEnd = 2f;
	private WaitForSeconds wait;

	private void Awake() {
		animator = GetComponent<Animator>();
		// The pause is built once here, so later changes to waitAfterAnimEnd have no effect.
		wait = new WaitForSeconds(waitAfterAnimEnd);
	}

	private void OnEnable() {
		// Jumps to the end of Hide so the pop-up starts hidden.
		animator.Play("Hide", 0, 1f);
	}

	public void Display(string fishName, float weight = 0f, float delay = DEFAULT_DELAY) {
		if (delay < 0f) {
			delay = 0f;
		}
		StartCoroutine(WaitForDelay(fishName, weight, delay));

	}

	private IEnumerator WaitForDelay(string fishName, float weight, float delay) {
		yield return new WaitForSeconds(delay);

		fishLabel.text = fishName;
		// A zero or negative weight leaves the weight label empty.
		if (weight > 0f) {
			weightLabel.text = Formatter.FishWeight(weight);
		} else {
			weightLabel.text = string.Empty;
		}

		animator.Play("Show");

		//wait for animation to show us
		while (animator.IsInTransition(0)) {
			yield return null;
		}

		//wait for other delay
		yield return wait;
		animator.Play("Hide");
	}

}
