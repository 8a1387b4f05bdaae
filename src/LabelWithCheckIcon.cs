/*
 * Pairs a text label with a check icon, where the icon GameObject's active state is the checked
 * value. Each property finds its component lazily, first on this object and then in its children,
 * and caches it in the serialized field. When no component exists it returns an empty string or
 * false, or does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelWithCheckIcon : MonoBehaviour {

    [SerializeField] private Text label;
    [SerializeField] private Image checkIcon;

    public string Label {
        get {
            if (!label) {
                label = GetComponent<Text>();

                if (!label) {
                    label = GetComponentInChildren<Text>();

                    if (!label) {
                        return string.Empty;
                    }
                }
            }

            return label.text;
        }

        set {
            if (!label) {
                label = GetComponent<Text>();

                if (!label) {
                    label = GetComponentInChildren<Text>();

                    if (!label) {
                        return;
                    }
                }
            }

            label.text = value;
        }
    }

    public bool Checked {
        get {
            if (!checkIcon) {
                checkIcon = GetComponent<Image>();

                if (!checkIcon) {
                    checkIcon = GetComponentInChildren<Image>();

                    if (!checkIcon) {
                        return false;
                    }
                }
            }

            // Uses activeSelf, so an icon under an inactive parent still reads as checked when its
            // own object is active.
            return checkIcon.gameObject.activeSelf;
        }
        set {
            if (!checkIcon) {
                checkIcon = GetComponent<Image>();

                if (!checkIcon) {
                    checkIcon = GetComponentInChildren<Image>();

                    if (!checkIcon) {
                        return;
                    }
                }
            }

            checkIcon.gameObject.SetActive(value);
        }
    }
}
