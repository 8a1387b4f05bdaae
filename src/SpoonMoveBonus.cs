/*
 * The bonus is 1.9^t for 1.5 s after a move, up to about 2.6, then 6/(6+t) until 8 s, then zero.
 */
using UnityEngine;

public class SpoonMoveBonus : JigMoveBonus
{
	public SpoonMoveBonus()
	{
	}

	public override float GetMoveBonus()
	{
		float bonus = 0f;
		if (TimeSinceMove < 1.5f)
		{
			bonus = Mathf.Pow(1.9f, TimeSinceMove);
		}
		else if (TimeSinceMove < 8f)
		{
			bonus = 6f / (6f + TimeSinceMove);
		}
		return bonus;
	}
}
