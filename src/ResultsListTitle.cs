/*
 * Translates each child Text of the title row at startup, using its current text as the key.
 */
using UnityEngine;
using NorvaDex;
using UnityEngine.UI;

public class ResultsListTitle : MonoBehaviour {
	// Use this for initialization
	void Start () {
		foreach (Text txt in this.transform.GetComponentsInChildren<Text>()) {
			txt.text = Translate.String(txt.text);
		}
	}
}
