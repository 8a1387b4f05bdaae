/*
 * Button that only shows its highlight once flagged by Highlight or by a click, and never plays
 * the pressed look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OverrideHoverButton : Button, IPointerEnterHandler
{
    public bool ShouldBeHighlighted = false;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Pressed transitions are dropped, so the button keeps its previous look while held.
        if (state == SelectionState.Pressed)
            return;

        // Until the flag is set, any highlight request is shown as the normal state instead.
        if (state == SelectionState.Highlighted && !ShouldBeHighlighted)
        {
            DoStateTransition(SelectionState.Normal, instant);
            return;
        }

        base.DoStateTransition(state, instant);

        if (this.gameObject.activeInHierarchy && state == SelectionState.Highlighted && !ShouldBeHighlighted)
        {
            DoStateTransition(SelectionState.Normal, instant);
        }
    }

    public void Highlight()
    {
        ShouldBeHighlighted = true;
        // Animated rather than instant, because instant is false.
        DoStateTransition(SelectionState.Highlighted, false);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        ShouldBeHighlighted = true;
    }
}
