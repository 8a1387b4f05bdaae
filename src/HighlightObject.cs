/*
 * Outlines an object on mouse hover by moving it to the Outline layer. The layer recorded in Start
 * is restored when the mouse leaves, or when the component is disabled or destroyed.
 */
using UnityEngine;

public class HighlightObject : MonoBehaviour {
    protected int originalLayer;

    protected virtual void Start() {
        originalLayer = gameObject.layer;
    }

    protected virtual void OnDisable() {
        gameObject.layer = originalLayer;
    }

    public virtual void OnMouseEnter() {
        Highlight(true);
    }

    public virtual void OnMouseExit() {
        Highlight(false);
    }

    protected virtual void Highlight(bool showOutline = true) {
        // A disabled component ignores hover and leaves the layer unchanged.
        if (!enabled)
            return;

        if (showOutline) {
            gameObject.layer = LayerMask.NameToLayer("Outline");
        } else {
            gameObject.layer = originalLayer;
        }
    }

    protected virtual void OnDestroy() {
        gameObject.layer = originalLayer;
    }
}
