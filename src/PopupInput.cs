/*
 * Popup that submits on Enter and exposes its text input field to callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInput : PopupWithOkSubmit
{
    public InputField input;
}
