/*
 * Each physics step, this pushes every tracked rigidbody straight away from its centre. Entries go
 * into a 20-slot ring, so the 21st overwrites slot 0. Leaving the trigger clears the first
 * matching slot.
 */
using UnityEngine;

public class FishPusher : MonoBehaviour {
	private const int ARRAY_SIZE = 20;

	[SerializeField]
	private float pushForce;

	Rigidbody[] fishes = new Rigidbody[ARRAY_SIZE];
	int index = 0;


	private void FixedUpdate() {
		Vector3 position = transform.position;

		for (int i=0; i < ARRAY_SIZE; i++) {
			if (fishes[i]) {
				fishes[i].AddForce((fishes[i].transform.position - position).normalized * pushForce);
			}
		}
	}



	private void OnTriggerEnter(Collider other) {
		fishes[index] = other.GetComponent<Rigidbody>();
		index++;
		if (index >= ARRAY_SIZE) {
			index = 0;
		}
	}

	private void OnTriggerExit(Collider other) {
		Rigidbody rb = other.GetComponent<Rigidbody>();
		if (!rb) {
			return;
		}
		for (int i=0; i < fishes.Length; i++) {
			if (rb == fishes[i]) {
				fishes[i] = null;
				return;
			}
		}
	}
}
