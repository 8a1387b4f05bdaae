/*
 * Keeps one static panel instance, which SetData fills and ToggleVisible shows or hides through
 * its animator. In VR, the parent canvas becomes a small world-space canvas. A coroutine removes
 * the collider and raycaster that appear on it, then attaches the canvas to the right SteamVR
 * controller and registers the panel with that controller's fishing script.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using VRTK;

public class FishHighlightPanel : MonoBehaviour {

	private static FishHighlightPanel instance;

	[SerializeField]
	private Text fish;
	[SerializeField]
	private Text weight;
	[SerializeField]
	private Animator animator;
	private CanvasGroup canvasGroup;
	private Canvas canvas;

	private Transform VRController;

	private void Awake() {
		// Only the first panel becomes the instance; OnDestroy clears it only for that owner.
		if (!instance) {
			instance = this;
			ToggleVisible(false, 1f);
			if (!canvasGroup) {
				canvasGroup = GetComponent<CanvasGroup>();
			}

			if (Configure.Instance.VR) {
				canvas = transform.parent.GetComponent<Canvas>();
				canvas.renderMode = RenderMode.WorldSpace;
				canvas.transform.localScale = Vector3.one * 0.025f;
				

			}
		}
	}

	private void Start() {
		if (Configure.Instance.VR) {
			StartCoroutine(DisableUICollider());
		}
	}

	private IEnumerator DisableUICollider() {
		//waits for Steamvr_controller_manager to initialize
		yield return null;

		// Each loop waits a frame at a time until the component appears, then destroys it.
		while (!canvas.GetComponent<Collider>()) {
			yield return null;
		}
		Destroy(canvas.GetComponent<Collider>());

		while (!canvas.GetComponent<VRTK_UIGraphicRaycaster>()) {
			yield return null;
		}
		Destroy(canvas.GetComponent<VRTK_UIGraphicRaycaster>());
		

		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		
		VRController = SteamVR_Render.Top().origin.GetComponent<SteamVR_ControllerManager>().right.transform;

		VRController.GetComponent<VRControllerFishingRight>().SetHighlightPanel(this);
		canvas.transform.SetParent(VRController, true);
		canvas.transform.localPosition = new Vector3(0f, 0.15f, 0.15f);
		canvas.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);

	}

	private void OnEnable() {
		animator.Play("Hide", 0, 1f);
	}

	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public static void SetData(Fishes fishType, float weight) {
		// This is ignored when no panel exists or the panel is inactive.
		if (!instance || !instance.gameObject.activeInHierarchy) {
			return;
		}
		instance.fish.text = FishStats.GetFishName(fishType);
		instance.weight.text = Formatter.FishWeight(weight);
	}

	public static void ToggleVisible(bool show, float normalizedTime = 0f) {
		if (!instance) {
			return;
		}

		// canvas is set only on the VR path, so this re-placement happens only in VR.
		if (show && instance.canvas) {
			instance.canvas.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
			instance.canvas.transform.localPosition = new Vector3(0f, 0.15f, 0.15f);
			instance.canvas.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			Transform child = instance.canvas.transform.GetChild(0);
			if (child) {
				RectTransform rt = child.GetComponent<RectTransform>();
				rt.pivot = new Vector2(1f, 1f);
				child.localPosition = new Vector3(76f, 36f, 0f);
				child.localRotation = Quaternion.identity;
			}
		}

		float currentAlpha = instance.GetComponent<CanvasGroup>().alpha;		
		// The clip starts from the current alpha rather than normalizedTime: showing at alpha 0.3
		// starts Show at 0.3, and hiding starts Hide at 0.7.
		normalizedTime = show ? currentAlpha : 1f - currentAlpha;

		instance.animator.Play(show ? "Show" : "Hide", 0, normalizedTime);

	}
}
