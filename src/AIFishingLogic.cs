/*
 * Runs a computer-controlled angler's fishing with no input. The component is attached to a
 * player's game object. When fishing starts, it picks a hook depth for the fish that player wants
 * and keeps the rod down. Each fish fight is settled at once by checking the catch against the
 * rod's line limit and the hole size. Only a successful catch is passed on; a broken line, a
 * too-small hole or an empty catch just resets the nibbling fish.
 */
using System.Collections;
using UnityEngine;

public class AIFishingLogic : PlayerFishingLogic
{
	public AIFishingLogic()
	{
	}

	/// <summary>
	/// Use this rather than the constructor: it binds the player right after AddComponent, so the
	/// player is set before Unity calls Start.
	/// </summary>
	public static AIFishingLogic AttachToPlayer(Player player, float miscBonus)
	{
		AIFishingLogic fishingLogic = player.gameObject.AddComponent<AIFishingLogic>();
		fishingLogic.SetPlayer(player);
		fishingLogic.miscBonus = miscBonus;
		return fishingLogic;
	}

	public static float GetMiscBonus()
	{
		return UnityEngine.Random.Range(1f, 1.5f);
	}

	public override void Start()
	{
		base.Start();
		OnJigEquipped(ItemManager.Instance.GetItem(player.Inventory.EquippedJig));
		OnHookEquipped(ItemManager.Instance.GetItem(player.Inventory.EquippedHook));
	}

	public override void StartFishing(int holeSize)
	{
		base.StartFishing(holeSize);
		Fishes fishType = (player as AIPlayer).WantedFish;
		Fish fish = FishStats.GetFish(fishType);
		// The default target is 95% of the fish's maximum depth; the listed count-based
		// competition types use the optimal depth instead. For example, a max depth of 10 gives
		// 9.5.
		float targetDepth = fish.myDepth.max * 0.95f;
		switch (Game.CurrentCompetition.competitionType)
		{
			case CompetitionType.Total_Amount:
			case CompetitionType.Only_Perch_Quantity:
			case CompetitionType.Only_Ruffe_Quantity:
			case CompetitionType.Only_Pike_Quantity:
			case CompetitionType.Most_Species:
			case CompetitionType.Only_Smelt:
			case CompetitionType.Total_Amount_Smelt:
				targetDepth = fish.myDepth.optimal;
				break;
		}
		// The clamp keeps the hook between the surface and the bottom: a 9.5 target in water 6
		// deep gives a hook depth of 6.
		HookDepth = Mathf.Clamp(targetDepth, 0f, player.WaterDepth);
		MyRodState = PlayerFishingLogic.RodState.Down;
	}

	public override void ExitFishing()
	{
		base.ExitFishing();
		MyRodState = PlayerFishingLogic.RodState.Up;
	}

	protected override void Eat()
	{
		base.Eat();
		// Pulling up and lowering again at once puts the line straight back in the water after
		// every bite.
		PullUp();
		MyRodState = PlayerFishingLogic.RodState.Down;
	}

	protected override IEnumerator FishFight(CaughtFish fish)
	{
		// A rod with neither detail has no line-break limit. The checks run in order: line
		// strength, then hole size (1 or 2), then a negative size meaning no fish.
		float weightLimit = float.MaxValue;
		ItemManager.Item rod = ItemManager.Instance.GetItem(player.Inventory.EquippedRod);
		if (rod.HasDetail("ultralight"))
		{
			weightLimit = LINE_BREAK_ULTRALIGHT;
		}
		else if (rod.HasDetail("medium"))
		{
			weightLimit = LINE_BREAK_MEDIUM;
		}
		if (fish.Size > weightLimit)
		{
			ResetNibblingFish();
			EndFishFight(LINE_BROKE, fish);
			yield break;
		}
		else if (HoleSize == 1 && fish.Size > SMALL_HOLE_SIZE_LIMIT || HoleSize == 2 && fish.Size > MEDIUM_HOLE_SIZE_LIMIT)
		{
			ResetNibblingFish();
			EndFishFight(HOLE_TOO_SMALL, fish);
			yield break;
		}
		else if (fish.Size < 0f)
		{
			ResetNibblingFish();
			EndFishFight(NO_FISH, fish);
			yield break;
		}

		EndFishFight(GOT_FISH, fish);
		yield break;
	}

	/// <summary>
	/// Only GOT_FISH does anything here; FishFight has already reset the nibbling fish for every
	/// other result.
	/// </summary>
	protected override void EndFishFight(int result, CaughtFish fish)
	{
		if (result == GOT_FISH)
		{
			GotFish(fish);
		}
	}
}
