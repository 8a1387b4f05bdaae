/*
 * VR version of the tension bar. It destroys itself outside VR. Otherwise it draws the bar the
 * same way as the default meter, and on Start and on every Show it moves to a fixed world position
 * and scale and turns to face away from the viewer's head.
 */
using UnityEngine;

public class TensionMeterVR : TensionMeter {
    public RectTransform container;
    public RectTransform pointer;
    public Gradient gradient;
    UnityEngine.UI.Image barImage;
    float maxHeight;
    void Awake() {
        if (!Configure.Instance.VR )
        {
            Destroy(gameObject);
            return;
        }
        maxHeight = container.rect.width;
        barImage = pointer.GetComponent<UnityEngine.UI.Image>();
    }
    protected override void Start()
    {
        base.Start();
        SetPosition();
    }
    public override void Show(float normalizedTime = 0)
    {
        base.Show(normalizedTime);
        SetPosition();
    }
    void SetPosition()
    {
        
        Transform head = SteamVR_Render.Top().head;
        // A fixed world position and a 0.03 scale, applied again on each Show.
        transform.position = new Vector3(-93.5f, 4.6f, -75f);
        transform.localScale = Vector3.one * 0.03f;
        Vector3 dir = (pointer.position - head.position).normalized;
        // The vertical part is clamped to between -0.5 and 0, so the panel never tilts upward.
        // LookAt uses only the direction, so the vector is not normalized again.
        dir.y = Mathf.Clamp(dir.y, -0.5f, 0f);
        
        transform.LookAt(transform.position + dir);
    }
    public override void SetTension(float amount) {
        base.SetTension(amount);
        float tensionAmount = Scale(amount);
		tensionAmount = Squared(tensionAmount);
        // Same mapping as the default meter: -1 to 1 becomes 0 to 1 of the bar's width.
        tensionAmount = 0.5f * tensionAmount + 0.5f;
        pointer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tensionAmount * maxHeight);
        barImage.color = gradient.Evaluate(tensionAmount);
    }
}
