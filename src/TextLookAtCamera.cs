/*
 * Keeps the object aligned with the main camera's view direction, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextLookAtCamera : MonoBehaviour {

	void Update () {
		if (Camera.main)
			transform.LookAt (transform.position + Camera.main.transform.forward);
	}
	
}
