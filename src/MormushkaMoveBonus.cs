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
		float num = 0f;
		float num2 = 0f;
		if (playerLogic.BaitState != 0)
		{
			num2 = 0.5f / (float)playerLogic.BaitState;
		}
		if (rodMoveAccumulation > 0.1f)
		{
			num = (2f - TimeSinceMove) / (1f + 2f * rodMoveAccumulation);
		}
		else
		{
			num = Mathf.Clamp(1f / TimeSinceMove, 0f, 0.5f);
			num2 *= 0.33f;
		}
		num += num2;
		return num;
	}
}
