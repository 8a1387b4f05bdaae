/*
 * Shows a "hole" label over the drill hole under the mouse and highlights that hole. Each
 * LateUpdate raycasts from the cursor against layer 12 (1 << 12) up to 300 units. On a hit it
 * moves the label to the hole's screen point and moves the highlight to that hole. On a miss it
 * unhighlights the hole and clears the text.
 */
using UnityEngine;
using System;
using NorvaDex;

using UnityEngine.UI;

public class HoleTextController : MonoBehaviour {

	private Text text = null;
	private int layerMask = 1 << 12;
	private RectTransform myTransform = null;
	private string translation, frozenTranslation;
	private RaycastHit hit;
	private UnityEngine.EventSystems.EventSystem events;
	
	private DrillHole currentHole = null;
	private void Awake () {
		text = this.GetComponent<Text>();
		if (text == null) {
			text = this.gameObject.AddComponent<Text>();
		}
		translation = Translate.String("#HOLE");
		frozenTranslation = Translate.String("#FROZEN_HOLE");
		text.text = string.Empty;
		myTransform = (RectTransform)this.transform;
	}

	private void Start() {
		this.events = NorvaDex.ScreenManager.Instance.EventSystem;
	}

	private void LateUpdate() {
		if (Camera.main == null) {
			return;
		}
		// While the pointer is over UI, nothing changes: the last label and highlight stay as they
		// were.
		if (this.events != null && this.events.IsPointerOverGameObject()) {
			return;
		}
		
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, layerMask)) {

			myTransform.position = Camera.main.WorldToScreenPoint(hit.transform.position);

			// currentHole tracks the highlighted hole. ChangeChild(true) turns its highlight on
			// and ChangeChild(false) turns it off, so at most one hole is lit at a time.
			if (!currentHole) {
				this.currentHole = hit.transform.gameObject.GetComponent<DrillHole>();
				if (currentHole) {
					this.currentHole.ChangeChild(true);
				}
			}else if (hit.transform.gameObject != this.currentHole.gameObject) {
				this.currentHole.ChangeChild(false);
				this.currentHole = hit.transform.gameObject.GetComponent<DrillHole>();
				this.currentHole.ChangeChild(true);
			}
			// Frozen holes get their own translated label.
			if (this.currentHole.isFrozen) {
				this.text.text = this.frozenTranslation;
			}else {
				this.text.text = this.translation;
			}
		}else {
			if (currentHole) {
				this.currentHole.ChangeChild(false);
				this.currentHole = null;
			}
			this.text.text = string.Empty;
		}

	}
}
