/*
 * Horizontal tension bar: the pointer's width and colour follow the shaped tension across the
 * width of its container.
 */
using UnityEngine;

public class TensionMeterDefault : TensionMeter {
    public RectTransform container;
    public RectTransform pointer;
    public Gradient gradient;

    float maxHeight;
    UnityEngine.UI.Image barImage;

    void Awake() {
        // Despite its name, maxHeight holds the container's width, which is the bar's full length.
        maxHeight = container.rect.width;
        barImage = pointer.GetComponent<UnityEngine.UI.Image>();
    }

    public override void SetTension(float amount) {
        base.SetTension(amount);
		float tensionAmount = Scale (amount);
		tensionAmount = Squared (tensionAmount);
        // Maps -1 to 1 onto 0 to 1. For example, 0.5 becomes 0.5625, then 0.8086 after Squared,
        // then 0.904 of full width.
        tensionAmount = 0.5f * tensionAmount + 0.5f;
        pointer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tensionAmount * maxHeight);
        barImage.color = gradient.Evaluate(tensionAmount);
    }

}
