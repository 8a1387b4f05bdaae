/*
 * Scores a move bonus from TimeSinceMove: below 3 a rising quadratic, under 8 a falling
 * 1.9/(0.5t), otherwise zero, all times 1.5.
 */
using UnityEngine;

public class BalancedMoveBonus:JigMoveBonus
{
	public override float GetMoveBonus()
	{
		float value=0f;
		if(TimeSinceMove<3f)
		{
			value=0.1f*(TimeSinceMove*TimeSinceMove)+0.1f*TimeSinceMove+0.7f;
		}
		else if(TimeSinceMove<8f && TimeSinceMove>0f)
		{
			value=1.9f/(0.5f*TimeSinceMove);
		}
		value*=1.5f;
		return value;
	}
}
