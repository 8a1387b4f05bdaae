/*
 * In VR, turns a settings row into a large, directly clickable button. It makes sure buttonObject
 * has a Button, raises text sizes, hides buttonToDisable and sets the row height to 100. Unless an
 * active slider is present, it forwards clicks as a submit on buttonToEmulate, and it always adds
 * a ScrollElement. Outside VR the row is left unchanged.
 */
using UnityEngine;

public class VRSettingButton : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonObject;

    [SerializeField]
    private UnityEngine.UI.Text text;

    [SerializeField]
    private UnityEngine.UI.Text label;

    [SerializeField]
    private UnityEngine.UI.Button buttonToEmulate;

    [SerializeField]
    private UnityEngine.UI.Button buttonToDisable;

    [SerializeField]
    private UnityEngine.UI.Slider slider;

    private void Start()
    {
        if (!Configure.Instance.VR)
        {
            return;
        }

        UnityEngine.UI.Button button = buttonObject.gameObject.GetComponent<UnityEngine.UI.Button>();
        if (!button)
        {
            button = buttonObject.gameObject.AddComponent<UnityEngine.UI.Button>();
        }

        if (text)
        {
            text.resizeTextMaxSize = 40;
            text.raycastTarget = false;
        }

        // The button's graphic takes pointer hits while the text is excluded from them above, so
        // clicks land on the button.
        button.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = true;

        buttonToDisable.gameObject.SetActive(false);

        if (GetComponent<UnityEngine.UI.LayoutElement>())
        {
            GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = 100;
        }

        if (label)
        {
            label.resizeTextMaxSize = 40;
        }

        // Take the custom button events from their original buttons
        // and apply those to the new button.
        if (!slider || !slider.gameObject.activeSelf)
        {
            // Submits with fresh event data tied to the screen manager's event system, which
            // triggers the emulated button's own submit handling.
            button.onClick.AddListener(() => buttonToEmulate.OnSubmit(new UnityEngine.EventSystems.BaseEventData(NorvaDex.ScreenManager.Instance.EventSystem)));
        }

        // Adds the ScrollElement -script to make it easy
        // to scroll the page with the button
        gameObject.AddComponent<ScrollElement>();
    }
}
