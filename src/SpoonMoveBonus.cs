using UnityEngine;

public class SpoonMoveBonus : JigMoveBonus
{
	public SpoonMoveBonus()
	{
	}

	public override float GetMoveBonus()
	{
		float num = 0f;
		if (TimeSinceMove < 1.5f)
		{
			num = Mathf.Pow(1.9f, TimeSinceMove);
		}
		else if (TimeSinceMove < 8f)
		{
			num = 6f / (6f + TimeSinceMove);
		}
		return num;
	}
}
