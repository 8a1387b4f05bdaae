/*
 * Makes the drill button interactable only while the player is inside a drillable area and not in
 * the Disabled state, tracking each condition from its own UserPlayer event. Whenever the button
 * becomes non-interactable the drills panel is hidden, and every change is reported through
 * ButtonChanged.
 */
using UnityEngine;
using UnityEngine.UI;


using NorvaDex;


using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class DrillButtonDisabler : ButtonToggler
{
	/// <summary>
	/// Both flags start false, so the button stays off until an event has set each one true.
	/// </summary>
	private bool playerActive;
	private bool drillActive;

	[SerializeField]
	private EquipmentPanel drillsPanel;



	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}


	void OnEnable()
	{
		UserPlayer.EnterDrillableArea += DrillStateChange;
		UserPlayer.StateChange += UserPlayerStateChange;
	}

	void OnDisable()
	{
		UserPlayer.EnterDrillableArea -= DrillStateChange;
		UserPlayer.StateChange -= UserPlayerStateChange;
	}

	void SimulateButtonPress()
	{
		// Submits the Button through the ScreenManager event system as if it had been pressed.
		GetComponent<UnityEngine.UI.Button>().OnSubmit(new BaseEventData(ScreenManager.Instance.EventSystem));
	}

	void UserPlayerStateChange(Player.PlayerState state)
	{
		if (state == Player.PlayerState.Disabled)
		{
			playerActive = false;
		}
		else
		{
			playerActive = true;
		}

		StateChange();
	}

	void DrillStateChange(bool active)
	{
        drillActive = active;

        StateChange();
    }

    void StateChange()
    {
        uiElement.interactable = drillActive && playerActive;

        Material mat;

        if (uiElement.interactable)
        {
            mat = activeMaterial;
        }
        else
        {
            mat = disabledMaterial;
        }

        if (changeButtonMaterial && buttonImg != null)
        {
            buttonImg.material = mat;
        }

		if (changeIconMaterial && iconImg != null)
		{
			iconImg.material = mat;
		}

        if (!uiElement.interactable && drillsPanel)
        {
            drillsPanel.Hide(.2f);
        }

        ButtonChanged();
    }
}
