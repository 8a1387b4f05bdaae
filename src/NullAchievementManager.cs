/*
 * Fulfils the AchievementManager contract with empty overrides. Counters still change in memory
 * and are saved, but no achievement, stat or competition-end report goes anywhere.
 */
using UnityEngine;

// Class that will avoid all exceptions from social managers
public class NullAchievementManager : AchievementManager
{	
			
	public NullAchievementManager()
	{
	}
	
	public override void ClearAchievements()
	{
	}
	
	protected override void UnlockAchievement(Achievements ach)
	{
	}
	
	/// <summary>
	/// Overriding this with an empty body also skips the base class's single-competition stat.
	/// </summary>
	protected override void OnCompetitionFinish()
	{
	}

	protected override void SetStats(Statistics stats, float val)
	{
	}

	protected override void SetStats(Statistics stats, int val)
	{
	}

	protected override void SetStats(string stats, int val)
	{
	}

	protected override void SetStats(string stats, float val)
	{
	}
}
