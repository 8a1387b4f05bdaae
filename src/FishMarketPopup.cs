/*
 * Sells all of the local player's caught fish for money based on their count and average size.
 * Init must run after the popup is pushed: it fills the labels, computes weight and reward, and
 * disables the sell button when the reward is zero. Closing with ok clears the fish, pays the
 * reward and raises onRewardGained. BuyGear swaps this popup for the gear-buying one.
 */
using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;


public class FishMarketPopup : PopupWithOkSubmit
{

	public override void OnActivate()
	{
		base.OnActivate();
		// Key bindings stay off while the popup is shown and come back when it deactivates.
		KeyBindings.Instance.EnableKeys(false);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		KeyBindings.Instance.EnableKeys(true);
	}

	public void Init()
	{
		this.playerMoney.text = Formatter.Money(UserPlayerConfigure.Instance.UserInventory.Money);
		this.player = (Configure.Instance.CurrentLevel.LocalPlayer as UserPlayer);
		CaughtFish[] caughtFishes = this.player.CaughtFishes;
		this.GetWeight(caughtFishes);
		this.PopulateFishesField(caughtFishes);
		this.rewardLabel.text = this.GetReward(caughtFishes);
		if (this.reward <= 0)
		{
			this.sellButton.interactable = false;
		}
	}

	private void GetWeight(CaughtFish[] fishes)
	{
		if (fishes.Length == 0)
		{
			this.avg = 0f;
		}
		this.weight = 0f;
		for (int i = 0; i < fishes.Length; i++)
		{
			this.weight += fishes[i].Size;
		}
		this.avg = this.weight / (float)fishes.Length;
	}

	private string GetReward(CaughtFish[] fishes)
	{
		if (fishes.Length == 0)
		{
			this.reward = 0;
		}
		else
		{
			// Count times average equals the total size, so the reward is 2% of it: three fish of
			// size 50 give 2*150/100 = 3. An empty list gives 0 directly.
			this.reward = (int)(2f * ((float)fishes.Length * this.avg) / 100f);
		}
		return Formatter.Money(this.reward);
	}

	private void PopulateFishesField(CaughtFish[] fishes)
	{
		this.fishesField.text = string.Format("{0}: {1}\n{2}: {3}", new object[]
		{
			Translate.String("#FISH_CAUGHT"),
			fishes.Length,
			Translate.String("#WEIGHT"),
			Formatter.FishWeight(this.weight)
		});
	}

	public void BuyGear()
	{
		this.ClosePopup(false);
		this.buyPopup = ScreenManager.Instance.PushPopup("MarketBuyPopup", string.Empty, string.Empty, string.Empty);
		if (Configure.Instance.VR)
		{
			this.player.onSetDestination -= new PlayerStateChangeEvent(this.CloseBuyPopup);
			// Removing before adding keeps a single subscription even if BuyGear runs more than
			// once.
			this.player.onSetDestination += new PlayerStateChangeEvent(this.CloseBuyPopup);
		}
	}

	private void CloseBuyPopup(Player player, Player.PlayerState state)
	{
		this.player.onSetDestination -= new PlayerStateChangeEvent(this.CloseBuyPopup);
		if (this.buyPopup)
		{
			this.buyPopup.ClosePopup(false);
		}
		this.buyPopup = null;
	}

	public override void ClosePopup(bool ok)
	{
		// Only the ok path sells; cancelling leaves both the fish and the money unchanged.
		base.ClosePopup(ok);
		if (ok)
		{
			this.player.ClearFishList();
			UserPlayerConfigure.Instance.UserInventory.AddMoney(this.reward);
			UISoundEffects.Instance.PlayOneShot("fish_sell", true);
			if (FishMarketPopup.onRewardGained != null)
			{
				FishMarketPopup.onRewardGained(this.reward);
			}
		}
	}

	public Text rewardLabel;

	public Text fishesField;

	public Text playerMoney;

	public Button sellButton;

	public static PlayerInventory.MoneyEvent onRewardGained;

	private int reward;

	private float weight;

	private float avg;

	private UserPlayer player;

	private PopupScreen buyPopup;
}
