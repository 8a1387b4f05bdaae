/*
 * Static extension helpers with no shared state: SHA-1 hashing, enum tags, Color and hex
 * conversion, EventTrigger and ScrollRect event forwarding, hierarchy searches, sprite loading,
 * pointer-over-UI checks, VR dialog setup and enum parsing. The hex parser relies on a private
 * helper that turns one or two hex digits into a 0–1 channel value. The three VR dialog overloads
 * each find a ScreenToVR through the recursive component search, then share one setup routine.
 */
using NorvaDex;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Extensions
{
	/// <summary>
	/// Gives the 40 uppercase hex characters of the SHA-1 digest of the UTF-8 bytes, with
	/// BitConverter's dashes removed; null or empty input returns an empty string rather than a
	/// hash.
	/// </summary>
	public static string ToHash (this string stringToHash)
	{
		if (string.IsNullOrEmpty (stringToHash)) {
			return string.Empty;
		}
		using (var sha1 = new SHA1Managed ()) {
			return BitConverter.ToString (sha1.ComputeHash (Encoding.UTF8.GetBytes (stringToHash))).Replace ("-", string.Empty);
		}
	}

	public static string ToHashtag (this Enum enumi)
	{
		// Uses the full type name including any namespace, uppercased: value Winter of a global
		// enum Season gives "#SEASON_WINTER".
		return "#" + enumi.GetType ().ToString ().ToUpper () + "_" + enumi.ToString ().ToUpper ();
	}

	public static string ToHex (this Color col)
	{
		// Each channel is scaled to 0–255, truncated and written as two lowercase hex digits in
		// RGBA order; opaque red gives "#ff0000ff".
		return "#" + ((int)(col.r * 255)).ToString ("x2") + ((int)(col.g * 255)).ToString ("x2") + ((int)(col.b * 255)).ToString ("x2") + ((int)(col.a * 255)).ToString ("x2");
	}

	public static Color HexToColor (this string colorHex)
	{
		// Null or empty input gives magenta, unlike unsupported lengths, which give white.
		if (string.IsNullOrEmpty (colorHex)) {
			return Color.magenta;
		}

		// Channels that are not parsed keep white's value of 1, so the 3- and 6-digit forms come
		// out opaque.
		var color = Color.white;
		colorHex = colorHex.Replace ("#", string.Empty);
		switch (colorHex.Length) {
		// In the short forms each digit is doubled: "f80" becomes ff, 88, 00, giving r 1, g
		// 136/255 ≈ 0.533 and b 0.
		case 3:
			{
				color.r = StringToFloat (colorHex.Substring (0, 1), true);
				color.g = StringToFloat (colorHex.Substring (1, 1), true);
				color.b = StringToFloat (colorHex.Substring (2, 1), true);
				break;
			}
		case 4:
			{
				color.r = StringToFloat (colorHex.Substring (0, 1), true);
				color.g = StringToFloat (colorHex.Substring (1, 1), true);
				color.b = StringToFloat (colorHex.Substring (2, 1), true);
				color.a = StringToFloat (colorHex.Substring (3, 1), true);
				break;
			}
		case 6:
			{
				color.r = StringToFloat (colorHex.Substring (0, 2), false);
				color.g = StringToFloat (colorHex.Substring (2, 2), false);
				color.b = StringToFloat (colorHex.Substring (4, 2), false);
				break;
			}
		case 8:
			{
				color.r = StringToFloat (colorHex.Substring (0, 2), false);
				color.g = StringToFloat (colorHex.Substring (2, 2), false);
				color.b = StringToFloat (colorHex.Substring (4, 2), false);
				color.a = StringToFloat (colorHex.Substring (6, 2), false);
				break;
			}
		// Other lengths log a warning and return white; non-hex characters in a supported length
		// make byte.Parse throw.
		default:
			Debug.LogWarning ("Failed to parse string hex(\"" + colorHex + "\") to color");
			break;
		}
		return color;
	}

	/// <summary>
	/// Divides the byte by 255 to get 0–1; with duplication, "a" becomes "aa", which is 170, giving
	/// ≈ 0.667.
	/// </summary>
	private static float StringToFloat (string str, bool duplicateHexDigit)
	{
		if (duplicateHexDigit) {
			str += str;
		}
		uint value = byte.Parse (str, System.Globalization.NumberStyles.HexNumber);
		float valueFloat = (float)value / 255;
		return valueFloat;
	}

	// Add listener to target BUI EventTrigger 
	public static void AddEvent (this EventTrigger trigger, EventTriggerType triggerType, Action<BaseEventData> action)
	{
		// Creates the list when it is null, so the method also works on a fresh trigger.
		if (trigger.triggers == null) {
			trigger.triggers = new List<EventTrigger.Entry> ();
		}

		EventTrigger.Entry entry = new EventTrigger.Entry ();
		entry.eventID = triggerType;
		entry.callback = new EventTrigger.TriggerEvent ();
		// Each call appends a new entry, so registering twice for the same event type makes both
		// entries fire.
		entry.callback.AddListener (action.Invoke);
		trigger.triggers.Add (entry);
	}

	public static Transform FindParent (this Transform root, string name)
	{
		var parent = root;

		// The assignment relies on Unity's bool conversion, so the loop climbs until there is no
		// parent; the starting transform itself is never compared.
		while ((parent = parent.parent)) {
			if (parent.name.Equals (name)) {
				return parent;
			}
		}

		return null; 
	}

	public static Transform FindChildRecursive (this Transform root, string name)
	{
		var answer = (Transform)null;

		// Depth-first search: each child is checked by name, then its whole subtree before the
		// next sibling, so a deep match under an earlier child wins over a shallow one under a
		// later child.
		for (var ii = 0; ii < root.childCount; ii++) {
			if (root.GetChild (ii).name == name) {
				return root.GetChild (ii);
			}
			answer = FindChildRecursive (root.GetChild (ii), name);

			if (answer != null) {
				return answer;
			}
		}

		return null;
	}

	public static T GetComponentFromChildrenRecursive<T> (this Transform root)
	{
		// Unlike FindChildRecursive, this checks root itself first, then the children depth-first.
		var component = root.GetComponent<T> ();

		if (!EqualityComparer<T>.Default.Equals (component, default(T))) {
			return component;
		}
		for (var ii = 0; ii < root.childCount; ii++) {
			component = GetComponentFromChildrenRecursive<T> (root.GetChild (ii));

			if ((object)component != null) {
				return component;
			}
		}

		return default(T);
	}

	/// <summary>
	/// These forwarders take BaseEventData so they fit callbacks such as those AddEvent registers;
	/// the cast throws InvalidCastException for data that is not PointerEventData.
	/// </summary>
	public static void OnScroll (this ScrollRect scrollRect, BaseEventData data)
	{
		scrollRect.OnScroll ((PointerEventData)data);
	}

	public static void PassDrag (this ScrollRect scrollRect, BaseEventData data)
	{
		scrollRect.OnDrag ((PointerEventData)data);
	}

	public static void PassDragBegin (this ScrollRect scrollRect, BaseEventData data)
	{
		scrollRect.OnBeginDrag ((PointerEventData)data);
	}

	public static void PassDragEnd (this ScrollRect scrollRect, BaseEventData data)
	{
		scrollRect.OnEndDrag ((PointerEventData)data);
	}

	public static void PassDragInit (this ScrollRect scrollRect, BaseEventData data)
	{
		scrollRect.OnInitializePotentialDrag ((PointerEventData)data);
	}

	public static void LoadSpriteFromResources (this Image image, string path)
	{
		// An empty path logs an error; a missing sprite logs a warning and leaves the current
		// sprite in place.
		if (string.IsNullOrEmpty (path)) {
			Debug.LogError ("Trying to load sprite from empty path");
			return;
		}
		var sprite = Resources.Load<Sprite> (path);

		if (sprite) {
			image.sprite = sprite;
		} else {
			Debug.LogWarning ("Cannot load sprite(" + path + ") from resources");
		}
	}

	public static bool PointerOverUI (this EventSystem es)
	{
		 // Checks the default pointer first, then each active touch by its fingerId, all through
		 // the EventSystem held by ScreenManager.Instance.
		 if (ScreenManager.Instance.EventSystem.IsPointerOverGameObject ())
		      return true;  
  
		     if (Input.touchCount > 0) {
		      for(int i = 0; i < Input.touchCount; i++)
		       if (ScreenManager.Instance.EventSystem.IsPointerOverGameObject(Input.touches[i].fingerId))
		        return true;
		     }
		     return false;
	}

	public static void SetVRPopupAsDialog (this GameScreen screen, PopupScreen popup)
	{
		// The ScreenToVR is searched from the popup's root downward; the canvas passed on belongs
		// to the calling screen.
		var s2vr = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR> ();
		SetupVRPopupDialog (screen.GetComponent<Canvas> (), s2vr);
	}

	public static void SetVRPopupAsDialog (this PopupScreen screen, PopupScreen popup)
	{
		var s2vr = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR> ();
		SetupVRPopupDialog (screen.GetComponent<Canvas> (), s2vr);
	}

	public static void SetVRPopupAsDialog (this Canvas canvas, PopupScreen popup)
	{
		var s2vr = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR> ();
		SetupVRPopupDialog (canvas, s2vr);
	}

	private static void SetupVRPopupDialog (Canvas canvas, ScreenToVR s2vr)
	{
		// Does nothing when no ScreenToVR was found; both flags are set before ShowScreen is
		// called.
		if (!s2vr) {
			return;
		}
		s2vr.useMenuBG = false;
		s2vr.isDialog = true;
		s2vr.ShowScreen (canvas);
	}

	public static void SetVRTKRaycaster (this GameScreen screen, bool active)
	{
		// Looks first on the screen, then on the transitionAnimator's object; if neither has a
		// raycaster, the call does nothing.
		VRTK.VRTK_UIGraphicRaycaster raycaster = screen.GetComponent<VRTK.VRTK_UIGraphicRaycaster> ();
		if (!raycaster) {
			raycaster = screen.transitionAnimator.GetComponent<VRTK.VRTK_UIGraphicRaycaster> ();
		}
		if (raycaster) {
			raycaster.enabled = active;
		}
	}

	public static bool TryParseEnum<TEnum> (this string str, out TEnum result)
	{
		// Success needs the exact declared name, because Enum.IsDefined compares case-sensitively:
		// "Winter" parses, but "winter" returns false with the default value.
		bool success = Enum.IsDefined (typeof(TEnum), str);

		if (success) {
			result = (TEnum)Enum.Parse (typeof(TEnum), str, true);
			return true;
		}

		result = default(TEnum);
		return false;
	}
}
