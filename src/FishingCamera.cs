/*
 * Aims the camera at a point one step ahead plus an offset vector. Right-mouse drags change the
 * offset within limits, and releasing the button springs it back. SetLookPos locks the view onto a
 * target until EnableLookaround.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FishingCamera : MonoBehaviour {
	private Vector2 mouseStart;
	private Vector2 mousePos;
	private Vector3 startRotation;
	private Vector3 downTarget;
	private Vector3 upTarget;
	private Vector3 targetRotation;
	private Vector3 lookPos;
	private float screenWidthMultiplier;

	private bool lookAtTarget;

	public bool overrideMovement;

	[SerializeField]
	private float cameraRotateSpeed;

	private void Awake() {
		startRotation = transform.forward;
		downTarget = startRotation;
		upTarget = downTarget + Vector3.up * 0.3f;
		targetRotation = startRotation;
		lookPos = transform.position + transform.forward + targetRotation;
		SetScreenWidthMultiplier();
		SettingsBase.onSettingsSaved += SetScreenWidthMultiplier;
	}

	private void OnDestroy() {
		SettingsBase.onSettingsSaved -= SetScreenWidthMultiplier;
	}

	private void SetScreenWidthMultiplier() {
		// Dividing by screen width makes the same screen fraction turn the view equally at any
		// resolution; this is recomputed whenever settings are saved.
		screenWidthMultiplier = cameraRotateSpeed / Screen.width;
	}

	public void EnableLookaround() {
		overrideMovement = false;
		targetRotation = startRotation;
		lookAtTarget = false;
	}

	public void SetLookPos(Vector3 target) {
		lookAtTarget = true;
		// Each call eases lookPos toward the target by 5·deltaTime, so it must be called every
		// frame to keep following it.
		lookPos = Vector3.Lerp(lookPos, target, Time.deltaTime * 5f);
	}

	public void LookAtMaxPoint() {
		startRotation = upTarget;
		targetRotation = startRotation;
	}

	public void LookAtMinPoint() {
		startRotation = downTarget;
		targetRotation = startRotation;
	}
	
	private void Update() {
		if (!overrideMovement) {
			if (Input.GetMouseButtonDown(1)) {
				mouseStart = Input.mousePosition;
				mousePos = mouseStart;
			}
			if (Input.GetMouseButton(1)) {
				mousePos = Input.mousePosition;

				targetRotation.x = startRotation.x + (mousePos.x - mouseStart.x) * screenWidthMultiplier * 0.5f;
				targetRotation.x = Mathf.Clamp(targetRotation.x, -0.7f, 0.7f);

				targetRotation.y = startRotation.y + (mousePos.y - mouseStart.y) * screenWidthMultiplier * 0.3f;
				// The vertical range narrows as the view turns sideways: x 0.5 gives yMult 0.35,
				// so y stays within 0.21 of downTarget.y.
				float yMult = 0.6f - Mathf.Pow(Mathf.Abs(targetRotation.x), 2f);
				targetRotation.y = Mathf.Clamp(targetRotation.y, downTarget.y - 0.6f * yMult, downTarget.y + 0.6f * yMult);
			}
			if (Input.GetMouseButtonUp(1)) {
				targetRotation = startRotation;
			}

		}

		if (!lookAtTarget) {
			// Easing toward the offset point at 8·deltaTime smooths both drags and the spring
			// back.
			lookPos = Vector3.Lerp(lookPos, transform.position + transform.forward + targetRotation, 8f * Time.deltaTime);
		}
		transform.LookAt(lookPos);
		
	}
}
