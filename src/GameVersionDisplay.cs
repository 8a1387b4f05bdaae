/*
 * Shows the translated version label, but only after Game.version_int has become positive.
 */
using UnityEngine;
using System.Collections;
using NorvaDex;

public class GameVersionDisplay : MonoBehaviour {

	private void Start () {
		StartCoroutine(WaitForInit());
	}

	private IEnumerator WaitForInit() {
		// Checks once per frame; the text stays unchanged until the condition holds.
		while (Game.version_int <= 0) {
			yield return null;
		}

		this.GetComponent<UnityEngine.UI.Text>().text = Translate.String("#VERSION") + ": 1.8.5";
	}
}
