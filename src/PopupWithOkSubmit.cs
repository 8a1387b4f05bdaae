/*
 * When Return or keypad Enter is pressed, closes the popup with a positive result after the base
 * popup's own per-frame handling.
 */
using UnityEngine;
using NorvaDex;

public class PopupWithOkSubmit : PopupScreen
{
    public override void Update()
    {
        base.Update();
        if (KeyBindings.Instance.GetKeyJustPressed(KeyCode.Return) || KeyBindings.Instance.GetKeyJustPressed(KeyCode.KeypadEnter))
        {
            ClosePopup(true);
        }
    }
}
