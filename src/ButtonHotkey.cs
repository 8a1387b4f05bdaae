/*
 * Lets a keyboard action from KeyBindings press a Button. The handler is attached on enable and
 * removed on disable, and it clicks only while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHotkey : MonoBehaviour
{
    public Button myButton;
    public string action;

    private void OnEnable()
    {
        if (!myButton)
        {
            myButton = GetComponent<Button>();
        }

        if (!myButton)
        {
            // Without a Button there is nothing to press, so the component removes itself.
            Destroy(this);
            return;
        }

        KeyBindings.ActionKey key = KeyBindings.Instance.GetKey(action);
        if (key == null)
            return;
        key.onTriggered += HotkeySubmit;
    }

    private void OnDisable()
    {
        KeyBindings.ActionKey key = KeyBindings.Instance.GetKey(action);
        if (key == null)
            return;
        key.onTriggered -= HotkeySubmit;
    }

    void HotkeySubmit()
    {
        if (myButton.interactable)
        {
            myButton.onClick.Invoke();
        }
    }
    
    void Reset()
    {
        myButton = GetComponent<Button>();
    }
}
