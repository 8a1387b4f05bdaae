/*
 * A rod-state button for the equipped lure that also requires the inventory to still hold that
 * lure, and shows how many are left. OnEnable and the lure-equip event store the lure and refresh
 * the count, and each lure use re-checks both the state and the count. The bool SetState also
 * recolors the amount image to match the button.
 */
using UnityEngine;
using UnityEngine.UI;






public class LureButtonController : ActiveOnRodState
{
	private int luresLeft;
    private ItemManager.Item lure;

	public Text amountLabel;
	public Image amountImage;

    public int AmountOfLures
    {
        get { return luresLeft; }
        set
        {
            luresLeft = value;
            // A count of zero or less shows an empty label instead of a number.
            if (luresLeft > 0)
            {
                amountLabel.text = luresLeft.ToString();
            }
            else
            {
                amountLabel.text = string.Empty;
            }
        }
    }

	protected override void Start()
	{
		base.Start();
		PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory;

        inv.onLureEquipped += OnLureEquip;
        inv.onLureUsed += OnLureUse;
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the first refresh uses the default prevState, jig and
        // hook values.
        OnLureEquip(ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedLure));
    }

	protected override void OnDestroy()
	{
        base.OnDestroy();
		UserPlayerConfigure.Instance.UserInventory.onLureEquipped -= OnLureEquip;
        UserPlayerConfigure.Instance.UserInventory.onLureUsed -= OnLureUse;
    }

    void OnLureEquip(ItemManager.Item lure)
    {
        // Stored before SetState, which reads it.
        this.lure = lure;
        SetState(prevState);

        if (lure != null)
        {
            AmountOfLures = UserPlayerConfigure.Instance.UserInventory.GetConsumableAmount(lure.id);
        }
        else
        {
            AmountOfLures = 0;
        }
    }

    void OnLureUse(ItemManager.Item lure)
    {
        SetState(prevState);
        AmountOfLures = UserPlayerConfigure.Instance.UserInventory.GetConsumableAmount(lure.id);
    }

    protected override void SetState(PlayerFishingLogic.RodState rodState)
    {
        // Example: after the last lure is used, Contains fails and the button is forced off
        // whatever the rod state.
        if (lure != null && UserPlayerConfigure.Instance.UserInventory.Contains(lure.id))
        {
            base.SetState(rodState);
        }
        else
        {
            SetState(false);
        }
    }
    
    protected override void SetState(bool state)
    {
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
}
