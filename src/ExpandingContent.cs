/*
 * Sizes this RectTransform's height to the content's height plus verticalPadding, clamped between
 * minHeight and maxHeight. It also runs in the editor. Example: content 250, padding 20, range
 * 100–200 gives 200.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExpandingContent : MonoBehaviour {

	[SerializeField]
	private RectTransform content = null;
	[SerializeField]
	private float minHeight = 0;
	[SerializeField]
	private float maxHeight = 0;
	[SerializeField]
	private float verticalPadding = 0;

	private float currentHeight = 0;

	private RectTransform myTransform = null;

	private void LateUpdate () {
		if (!myTransform) {
			myTransform = this.GetComponent<RectTransform>();
		}

		// The resize is done only when the content height differs from the last seen value, not on
		// every frame.
		if (this.currentHeight != content.rect.height) {
			this.currentHeight = content.rect.height;
			myTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(currentHeight + verticalPadding, minHeight, maxHeight));
		}
	}
}
