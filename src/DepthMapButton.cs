/*
 * Adds a button, plus the "toggledepthmap" key binding, that flips one static depth-map flag. The
 * new value goes out through onDepthMapToggle. Because the flag and the callback are static, every
 * button and listener shares the same state.
 */
using UnityEngine;
using UnityEngine.UI;
public class DepthMapButton : MonoBehaviour {
	[SerializeField]
	private Button myBtn = null;

	public delegate void DepthMapChange(bool showDepthMap);
	public static DepthMapChange onDepthMapToggle = null;
	public static bool ShowingDepthMap { get; private set; }

	private static UnityEngine.Events.UnityAction ban;
	
	private void Start () {
		if (!myBtn) {
			myBtn = this.GetComponent<Button>();
			if (!myBtn) {
				Destroy(this);
				return;
			}
		}

		// The static Toggle is attached only while the key has no handler at all, so several
		// buttons don't stack it into repeated flips.
		if (KeyBindings.Instance.GetKey("toggledepthmap").onTriggered == null) {
			KeyBindings.Instance.GetKey("toggledepthmap").onTriggered += DepthMapButton.Toggle;
		}
		myBtn.onClick.AddListener(() => { Toggle();});
	}
	
	private static void Toggle() {
		//Don't toggle depthmap while typing in chat
		GameObject current = NorvaDex.ScreenManager.Instance.EventSystem.currentSelectedGameObject;
		// A press is ignored while an InputField holds focus, so typing into a field doesn't flip
		// the map.
		if (current && current.GetComponent<InputField>() != null) {
			return;
		}
		ShowingDepthMap = !ShowingDepthMap;
		if (onDepthMapToggle != null) { onDepthMapToggle(ShowingDepthMap); }
	}
}
