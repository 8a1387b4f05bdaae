using UnityEngine;

public class Compass : MonoBehaviour {
	public Transform needle = null;
	private Transform cam;
	// Use this for initialization
	private void Start () {
		this.cam = Camera.main.transform;
	}
	
	// Update is called once per frame
	private void Update () {
		Vector3 projForward = new Vector3(cam.forward.x, cam.forward.z, 0).normalized;
		needle.LookAt(needle.position + Vector3.forward, projForward);
	}
}
