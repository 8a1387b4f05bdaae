/*
 * Scores rod motion for this jig and adds a bait term from the player's BaitState.
 */
using UnityEngine;

public class MormushkaMoveBonus : JigMoveBonus
{
	private UserPlayerFishingLogic playerLogic;

	private MormushkaMoveBonus()
	{
	}

	public MormushkaMoveBonus(UserPlayerFishingLogic playerLogic)
	{
		this.playerLogic = playerLogic;
	}

	public override float GetMoveBonus()
	{
		float bonus = 0f;
		float baitBonus = 0f;
		// A BaitState of 2 gives 0.5, cut to a third when the rod is idle. With accumulation 0.5
		// and 0.5 s since the last move, the bonus is 1.5/2 = 0.75 plus the bait term.
		if (playerLogic.BaitState != 0)
		{
			baitBonus = 0.5f / playerLogic.BaitState;
		}
		if (rodMoveAccumulation > 0.1f)
		{
			bonus = (2f - TimeSinceMove) / (1f + 2f * rodMoveAccumulation);
		}
		else
		{
			bonus = Mathf.Clamp(1f / TimeSinceMove, 0f, 0.5f);
			baitBonus *= 0.33f;
		}
		bonus += baitBonus;
		return bonus;
	}
}
