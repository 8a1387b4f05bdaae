/*
 * Turns a UI button on or off from three inputs: the rod state reported by FishingScene, the
 * equipped jig type, and whether the equipped hook counts as a color hook. Start subscribes to the
 * rod-state and inventory events and seeds the jig and hook from the current inventory, and
 * OnDestroy removes the same handlers. Each rod-state change ANDs the three inspector flag groups.
 * The bool SetState then applies the result to interactable and the materials and reports it to
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;

//Needed for ButtonController
[RequireComponent(typeof(Selectable))]
public class ActiveOnRodState: ButtonToggler
{
	/// <summary>
	/// Jig flags: the flag matching the equipped jig type must be true for the button to turn on,
	/// and a jig type with no matching case counts as off.
	/// </summary>
	public bool onJigSpoon = true;
	public bool onJigSpinner = true;

    public bool onRodDisabled = false;
	public bool onRodDown = false;
	public bool onRodInTransition = false;
	public bool onRodUp = false;

	[Space(5)]
	public bool onJigMor = false;
	public bool onJigBalanced = false;
	public bool onJigVertical = false;

    [Space(5)]
	public bool onColorHook = false;
	public bool onDefaultHook = false;

	protected int jigType;
	protected bool colorHook;
	/// <summary>
	/// The last rod state seen, kept so subclasses can re-run the check when only the inventory
	/// changes.
	/// </summary>
	protected PlayerFishingLogic.RodState prevState;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		FishingScene.rodStateChanged += new RodStateEvent(SetState);

		PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory;
		inv.onJigEquipped += new PlayerInventory.InventoryEvent(OnJigEquip);
		inv.onHookEquipped += new PlayerInventory.InventoryEvent(OnHookEquip);

		OnJigEquip(ItemManager.Instance.GetItem(inv.EquippedJig));
		OnHookEquip(ItemManager.Instance.GetItem(inv.EquippedHook));
	}

	protected virtual void OnDestroy()
	{
		FishingScene.rodStateChanged -= SetState;
		UserPlayerConfigure.Instance.UserInventory.onJigEquipped -= OnJigEquip;
		UserPlayerConfigure.Instance.UserInventory.onHookEquipped -= OnHookEquip;
	}

	protected virtual void OnJigEquip(int jigType, int jigIndex)
	{
		this.jigType = jigType;
    }

	protected virtual void OnJigEquip(ItemManager.Item item)
	{
		if (item == null)
			return;
		jigType = item.type;
		// colorHook depends on jigType, so the hook is re-evaluated after every jig change.
		OnHookEquip(ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedHook));
	}

	protected virtual void OnHookEquip(ItemManager.Item item)
	{
		if (item == null) return;
		// Example: hook index 1 gives a default hook; any other index gives a color hook, unless
		// the jig is JIG_MORMUSHKA, which forces default.
		colorHook = item.index != 1 && jigType != ItemManager.JIG_MORMUSHKA;
	}

	protected virtual void SetState(PlayerFishingLogic.RodState rodState)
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

		bool rodActive = false;
		switch (rodState)
		{
			case PlayerFishingLogic.RodState.Disabled: rodActive = onRodDisabled; break;

			case PlayerFishingLogic.RodState.Down: rodActive = onRodDown; break;

			case PlayerFishingLogic.RodState.InTransition: rodActive = onRodInTransition; break;

			case PlayerFishingLogic.RodState.Up: rodActive = onRodUp; break;
		}

		bool hookActive = (colorHook && onColorHook) || (!colorHook && onDefaultHook);

        // Example: a spoon jig with the inspector defaults passes its jig flag but fails every rod
        // flag, so the button stays off.
        bool activate = jigActive && rodActive && hookActive;

		SetState(activate);
	}

	protected virtual void SetState(bool state)
	{
		if (uiElement)
		{
			uiElement.interactable = state;
		}

        Material mat;

		if (state)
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

		// interactable is set above before this call because ButtonChanged reports its current
		// value.
		ButtonChanged();
	}
}
