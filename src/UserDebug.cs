/*
 * Shows a UserPlayer's state above the character in a floating text mesh and draws debug lines.
 * Start builds the text object, and the command overrides and CheckDestination write short
 * messages through SetMessage. Each Update keeps the text facing the camera and rebuilds it from
 * the state, the stored message, the path status and the current animation clip.
 */
using System;
using UnityEngine;

using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class UserDebug : UserPlayer {

	TextMesh textMesh;
	string message;
	string state;
	// Use this for initialization
	protected override void Start () {
		base.Start();
		// A child object one unit above the player, so the text follows it.
		GameObject go = new GameObject("Debug Text Mesh");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.up;
		textMesh = go.AddComponent<TextMesh>();
		textMesh.characterSize = 0.3f;
		textMesh.anchor = TextAnchor.LowerCenter;
		SetMessage("Hello");

	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (Camera.main != null) {
			textMesh.transform.LookAt(Camera.main.transform.position);
			// LookAt points the text's forward axis at the camera, which shows it mirrored; the
			// half turn makes it readable.
			textMesh.transform.Rotate(Vector3.up, 180);
		}

		if (MyHole != null) {
			Color lineColor = Color.blue;
			// The line to the hole turns red while fishing.
			if (myState == PlayerState.Fishing)
				lineColor = Color.red;
			Debug.DrawLine(myTransform.position, MyHole.transform.position, lineColor);
		}

		// Captured before UpdateMyState so the rebuilt text shows this frame's state.
		state = myState.ToString();

		UpdateMyState();

		if (Input.GetKeyDown(KeyCode.Keypad4)) {
			EnterFishing();
		}
	}

	public override void CheckDestination() {
		base.CheckDestination();
		if (navigation.enabled && navigation.remainingDistance > Mathf.Epsilon) {
			string msg = string.Empty;
			if (MyHole != null) {
				msg = "Running to a previous hole";
			} else {
				msg = "Running: " + destinationDistance.ToString("F1") 
						+ "\nSpeed " + navigation.velocity.magnitude;
			}
			SetMessage(msg);
		} else {
			SetMessage("Idle");
		}

		Debug.DrawLine(myTransform.position, destinationPosition  + Vector3.up);
	}


	protected override void HasReachedDestination() {
		base.HasReachedDestination();

	}

	public override IEnumerator ExitingFishing() {
		yield return StartCoroutine(base.ExitingFishing());
	}

	#region // Commands

	public override void Drill() {
		SetMessage("Drill");
		base.Drill();
	}

	public override void EnterFishing() {
		SetMessage("EnterFishing");
		base.EnterFishing();
	}

	public override void ExitFishing() {
		SetMessage("ExitFishing");
		base.ExitFishing();
    }
    #endregion

    #region // Debug

    public void SetMessage(string msg) {
		textMesh.text = state + "\n" + msg;
		message = msg;
	}

	public void UpdateMyState() {
		string clipName = string.Empty;
		try {
			if (animator.GetCurrentAnimatorClipInfo(0) != null) {
				// Indexing throws when no clip is playing; the catch below then leaves clipName
				// empty.
				var info = animator.GetCurrentAnimatorClipInfo(0)[0];
				clipName = info.clip.name;
			}
		} catch (Exception e) {
			e.ToString();
		}
		if (navigation.hasPath) {
			message += "\n" + navigation.path.status.ToString();
		}
		textMesh.text = state + "\n" + message + "\n" + clipName;
    }
    #endregion
}
