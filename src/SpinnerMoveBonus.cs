/*
 * Scores motion in two phases.
 */
using UnityEngine;

public class SpinnerMoveBonus : JigMoveBonus
{
	public float restTimer;
	public bool isResting = true;

	public SpinnerMoveBonus()
	{
	}

	public override float GetMoveBonus()
	{
		float bonus = 0f;
		// In the resting phase, the bonus rises by 1.2 per second of idle time, up to 4, while
		// restTimer drains and idle time is under 5 seconds. There is no bonus from 5 to 6
		// seconds, then 4/time: at 8 seconds, that is 0.5.
		if (isResting)
		{
			if (rodMoveAccumulation < 0.2f)
			{
				restTimer = Mathf.Clamp(restTimer - Time.deltaTime, 0f, float.MaxValue);
				if (TimeSinceMove < 5f && restTimer > 0f)
				{
					bonus = Mathf.Clamp(TimeSinceMove * 1.2f, 0f, 4f);
				}
				else if (TimeSinceMove > 6f)
				{
					bonus = 4f / TimeSinceMove;
				}
			}
			else
			{
				isResting = false;
				restTimer = 0f;
			}
		}
		else
		{
			// While moving, moderate motion builds restTimer and strong motion resets it. A timer
			// over 2 with no accumulation returns the spinner to resting.
			if (restTimer > 2f && rodMoveAccumulation <= 0f)
			{
				isResting = true;
			}
			else if (rodMoveAccumulation > 2f)
			{
				restTimer = 0f;
			}
			else if (rodMoveAccumulation > 0.1f)
			{
				restTimer += Time.deltaTime * 2.5f;
			}

			bonus = Mathf.Clamp(TimeSinceMove, 0f, 1f);
		}

		return bonus;
	}
}
