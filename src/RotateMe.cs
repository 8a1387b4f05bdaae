/*
 * Spins the object every frame by `rotation` degrees per second around each axis, so the speed
 * does not depend on frame rate.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour {

	public Vector3 rotation;

	void Update() {
		transform.Rotate(rotation * Time.deltaTime);
	}
}
