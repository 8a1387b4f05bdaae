/*
 * Base class for buttons that report their interactable state to a ButtonGroupController and can
 * be hidden by it. Awake finds the Selectable, the button Image, and an icon Image under the first
 * child, and Start registers with the group controller. Subclasses call ButtonChanged after
 * changing interactable. Hiding and showing flip the hidden flag at once and then enable or
 * disable the Selectable after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

/* Use this in tandem with ButtonGroupController */
public class ButtonToggler: MonoBehaviour
{
	public delegate void ButtonStateEvent(ButtonToggler button, bool buttonActive);

	public ButtonStateEvent stateChanged;

	public bool changeIconMaterial	= false;
	public bool changeButtonMaterial = false;

	public Material activeMaterial;
	public Material disabledMaterial;

	protected Image buttonImg;
	public Image iconImg;

	//Needed for ButtonController
	public Selectable uiElement;
	public ButtonGroupController groupController;

	private bool hidden = false;

	#region MonoBehaviorMethods

	protected virtual void Awake()
	{
		if (uiElement == null)
		{
			uiElement = GetComponent<Selectable>();
		}

		buttonImg = GetComponent<Image>();

		if (iconImg == null && transform.childCount > 0)
		{
			iconImg = transform.GetChild(0).GetComponentInChildren<Image>();
		}
	}

	protected virtual void Start()
	{
		if (groupController != null)
		{
            groupController.RegisterObject(this, uiElement.interactable);
		}
	}

    protected virtual void ButtonChanged()
    {
        if (stateChanged != null)
        {
			stateChanged(this, uiElement.interactable);
        }
    }

    #endregion

    #region Animation

    // Runs once the group's hide or show has had its time: a shown button takes input, a hidden
    // one does not.
    void SetAvailable()
    {
        uiElement.enabled = !hidden;
    }

    public void HideObject(float time= -1)
    {
        // A repeated hide is ignored, so only the first one schedules SetAvailable.
        if (hidden)
        {
            return;
        }

        hidden = true;
        // Invoke finds SetAvailable by name, so renaming that method silently stops this.
        Invoke("SetAvailable", time);
    }

    public void DisplayObject(float time= -1)
    {
        if (!hidden)
        {
            return;
        }

        hidden = false;
        Invoke("SetAvailable", time);
    }

	public bool Hidden
	{
		get { return hidden; }
	}

    #endregion
}
