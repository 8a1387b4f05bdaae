/*
 * A rod-state button that also needs at least one bait left and shows the remaining count. It
 * replaces the base rod, jig and hook check with a copy that adds the bait condition, starts
 * disabled, and re-checks on each bait use. The bool SetState also recolors the amount image to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;


public class RefreshBaitButtonController : ActiveOnRodState
{
	private int baitsLeft;

	public Text amountLabel;
	public Image amountImage;

	protected override void Start()
	{
		base.Start();
		PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory;

		inv.onBaitUsed += OnBaitUse;
		AmountOfBaits = inv.GetConsumableAmount(inv.EquippedBait);

		// Starts disabled until the first rod-state change arrives.
		SetState(false);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        UserPlayerConfigure.Instance.UserInventory.onBaitUsed -= OnBaitUse;
    }

    void OnBaitUse(ItemManager.Item item)
    {
        SetState(prevState);
        if (item != null)
        {
            AmountOfBaits = UserPlayerConfigure.Instance.UserInventory.GetConsumableAmount(item.id);
        }
    }
    
    protected override void SetState(PlayerFishingLogic.RodState rodState)
	{
		prevState = rodState;
		bool jigActive = false;

        switch (jigType)
        {
            case ItemManager.JIG_BALANCE: jigActive = onJigBalanced; break;
            case ItemManager.JIG_MORMUSHKA: jigActive = onJigMor; break;
            case ItemManager.JIG_VERTICAL: jigActive = onJigVertical; break;
            case ItemManager.JIG_SPOON: jigActive = onJigSpoon; break;
            case ItemManager.JIG_SPINNER: jigActive = onJigSpinner; break;
        }

		// Example: a spoon jig with onJigSpoon set but 0 baits left counts as off, so the button
		// stays disabled.
		jigActive = jigActive && baitsLeft > 0;

		bool hookActive = (colorHook && onColorHook) || (!colorHook && onDefaultHook);

		bool rodActive = false;
		switch (rodState)
		{
			case PlayerFishingLogic.RodState.Disabled: rodActive = onRodDisabled; break;

			case PlayerFishingLogic.RodState.Down: rodActive = onRodDown; break;

			case PlayerFishingLogic.RodState.InTransition: rodActive = onRodInTransition; break;

			case PlayerFishingLogic.RodState.Up: rodActive = onRodUp; break;
		}

		bool activate = jigActive && rodActive && hookActive;

		SetState(activate);
	}

	protected override void SetState(bool state)
	{
		// The base call sets interactable first, so the amount image below follows the new value.
		base.SetState(state);

		Material mat;
		if (uiElement.interactable)
		{
			mat = activeMaterial;
		}
		else
		{
			mat = disabledMaterial;
		}

		if (changeButtonMaterial && amountImage != null)
		{
			amountImage.material = mat;
		}
	}

	public int AmountOfBaits
	{
		get { return baitsLeft; }
		set
		{
			// The label shows the count only when it is above zero, and setting it here does not
			// re-run SetState.
			baitsLeft = value;
			if (baitsLeft > 0)
			{
				amountLabel.text = baitsLeft.ToString();
			}
			else
			{
				amountLabel.text = string.Empty;
			}
		}
	}
}
