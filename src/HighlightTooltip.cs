/*
 * Adds a tooltip to the hover outline that appears only in VR; outside VR, Awake hides the tooltip
 * and Highlight never shows it. Awake also removes the tooltip's collider and VRTK UI raycaster if
 * either is present.
 */
using UnityEngine;
using VRTK;

public class HighlightTooltip : HighlightObject {

    [SerializeField]
    GameObject tooltip;

    void Awake() {
        if (tooltip) {
            if (tooltip.GetComponent<Collider>()) {
                Destroy(tooltip.GetComponent<Collider>());
            }
            if (tooltip.GetComponent<VRTK_UIGraphicRaycaster>()) {
                Destroy(tooltip.GetComponent<VRTK_UIGraphicRaycaster>());
            }
        }
        if (!Configure.Instance.VR && tooltip) {
            tooltip.SetActive(false);
        }
    }

    protected override void Start() {
        base.Start();
        // Calling Highlight(false) here starts every object unhighlighted, hiding the tooltip in
        // VR.
        Highlight(false);
    }

    protected override void Highlight(bool showOutline = true) {
        if (!enabled) {
            if (tooltip && Configure.Instance.VR) {
                tooltip.SetActive(false);
            }
            return;
        }

        base.Highlight(showOutline);

        if (tooltip && Configure.Instance.VR) {
            tooltip.SetActive(showOutline);
        }
    }
}
