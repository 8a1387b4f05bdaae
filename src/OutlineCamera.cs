/*
 * Turns off this object's camera and deactivates the whole GameObject as soon as it wakes.
 */
using UnityEngine;

public class OutlineCamera : MonoBehaviour {

	[SerializeField] private Material outlineMaterial;

	void Awake(){
		GetComponent<Camera>().enabled = false;
		gameObject.SetActive(false);
	}
}
