/*
 * Sets a button's interactable flag from the user player's state, using one inspector flag per
 * state, and swaps the button and icon materials to match. Handlers are attached in OnEnable and
 * removed in OnDisable, so a disabled object ignores state changes.
 */
using UnityEngine;
using UnityEngine.UI;

//Needed for ButtonController
[RequireComponent(typeof(Selectable))]
public class ActiveOnUserState : ButtonToggler
{
	public bool onRunning;
	public bool onIdle;
	public bool onDrilling;

	public bool onFishing;

	public bool onDisabled;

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
		UserPlayer.StateChange += new UserStateChangeEvent(OnPlayerStateChange);

		if (uiElement == null)
			uiElement = GetComponent<Selectable>();
	}

	void OnDisable()
	{
		UserPlayer.StateChange -= new UserStateChangeEvent(OnPlayerStateChange);
	}

	void OnPlayerStateChange(Player.PlayerState state)
	{
		// A state without a case leaves interactable as it was, and the material below still
		// follows that value.
		switch (state)
		{
			case Player.PlayerState.Fishing:
				uiElement.interactable = onFishing;
				break;
			case Player.PlayerState.Disabled:
				uiElement.interactable = onDisabled;
				break;
			case Player.PlayerState.Drilling:
				uiElement.interactable = onDrilling;
				break;
			case Player.PlayerState.Idle:
				uiElement.interactable = onIdle;
				break;
			case Player.PlayerState.Running:
				uiElement.interactable = onRunning;
				break;
		}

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

		ButtonChanged();
	}
}
