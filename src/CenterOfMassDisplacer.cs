/*
 * Applies the inspector-set centerOfMass to the sibling Rigidbody at Start, then destroys this
 * component.
 */
using UnityEngine;

public class CenterOfMassDisplacer : MonoBehaviour {

	private Rigidbody myBody;
	public Vector3 centerOfMass;

	// Use this for initialization
	void Start () {
		myBody = GetComponent<Rigidbody>();
		myBody.centerOfMass = centerOfMass;
        Object.Destroy(this);
	}
}
