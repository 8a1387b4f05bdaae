/*
 * Popup that asks for the address and port of a server to join directly.
 */
using UnityEngine.UI;

public class PopupIPConnect : PopupWithOkSubmit
{
    public InputField ipText;
    public InputField portText;
}
