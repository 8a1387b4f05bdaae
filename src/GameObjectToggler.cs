/*
 * Makes the object blink. Awake hides it, then it is shown again after `interval` seconds and
 * hidden after `timeToStayOn` seconds, and the cycle repeats. With activeOnMobile false it stays
 * hidden.
 */
using UnityEngine;

public class GameObjectToggler : MonoBehaviour {

	public float interval;
	public float timeToStayOn;

	public bool activeOnMobile = true;

	void Awake() {
		TurnOff();
	}

	private void TurnOff() {
		gameObject.SetActive(false);

		if (!activeOnMobile) {
			return;
		}

		if (interval > 0) {
			Invoke("TurnOn", interval);
		} else {
			TurnOn();
		}
	}

	private void TurnOn() {
		if(gameObject) {
			gameObject.SetActive(true);

			// Zero or less stops the cycle here, leaving the object shown.
			if (timeToStayOn > 0) {
				Invoke("TurnOff", timeToStayOn);
			}
		}
	}
}
