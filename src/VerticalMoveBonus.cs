/*
 * Rewards a pull followed by a pause.
 */
using UnityEngine;

public class VerticalMoveBonus : JigMoveBonus
{
	private float pulledTime;

	private bool isResting = true;

	public VerticalMoveBonus()
	{
	}

	public override float GetMoveBonus()
	{
		float bonus = 0f;
		if (isResting)
		{
			// While accumulation stays above 0.1, pulledTime builds at twice real time, up to 4.
			if (rodMoveAccumulation > 0.1f)
			{
				pulledTime = Mathf.Clamp(pulledTime + 2f * Time.deltaTime, 0f, 4f);
			}
			else
			{
				isResting = false;
			}
		}
		else if (rodMoveAccumulation > 0.1f)
		{
			isResting = true;
			pulledTime = 0f;
		}
		else if (pulledTime > 0f)
		{
			pulledTime -= Time.deltaTime;
			bonus = 1.5f * pulledTime;
		}
		else
		{
			bonus = 2f / (TimeSinceMove + 1.5f);
		}

		return bonus;
	}
}
