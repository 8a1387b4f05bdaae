/*
 * Adds one condition to the rod-state button: the inventory must hold at least one lure of any
 * kind. Each lure use re-runs the check with the last recorded rod state, and Start begins from
 * InTransition.
 */
using UnityEngine;

public class ActiveOn_LureButton : ActiveOnRodState
{
	private PlayerInventory inv;

	protected override void Start()
	{
		base.Start();
		if (inv == null)
		{
			inv = UserPlayerConfigure.Instance.UserInventory;
		}

		inv.onLureUsed += CheckState;

		SetState(PlayerFishingLogic.RodState.InTransition);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (inv != null)
		{
			inv.onLureUsed -= CheckState;
		}
	}


	void CheckState(ItemManager.Item item)
	{
		SetState(prevState);
	}

	bool CheckLures()
	{
		if (inv == null)
		{
			inv = UserPlayerConfigure.Instance.UserInventory;
		}

		for (int i = 0; i < ItemManager.Instance.AmountOfLures; ++i)
		{
			if (inv.Contains(ItemManager.Instance.GetItemID(ItemManager.LURE, i)))
			{
				return true;
			}
		}

		return false;
	}

	protected override void SetState(PlayerFishingLogic.RodState rodState)
	{
		// With no lures the button is forced off without recording the rod state, so prevState
		// keeps the last state seen while lures existed.
		if (CheckLures() == true)
		{
			base.SetState(rodState);
		}
		else
		{
			SetState(false);
		}
	}
}
