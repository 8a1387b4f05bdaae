/*
 * Sends achievements and stats to Steam. The constructor registers for the user-stats callback,
 * and Load asks Steam for the current values after reading local data. When they arrive, the
 * callback rebuilds the unlocked list and overwrites several counters with Steam's copy. Every
 * unlock or stat change is stored to Steam right away.
 */
using System;
using UnityEngine;


using Steamworks;

public class SteamAchievementManager : AchievementManager
{
	protected Callback<UserStatsReceived_t> userStatsReceived;
	
	
	public SteamAchievementManager()
	{
		// The callback handle is kept in a field so the registration stays referenced for as long
		// as the manager exists.
		userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
	}

	public override void Load (BinaryStorage storage)
	{
		base.Load (storage);
		// The request is asynchronous. The counters just read from storage stay in use until
		// OnUserStatsReceived replaces them with Steam's values.
		SteamUserStats.RequestCurrentStats();	
	}
	
	protected override void UnlockAchievement(Achievements ach)
	{	
		// Skips achievements reported as unlocked in the last stats callback. Unlocks made during
		// this session are not added to the list.
		if (achieved.Contains(ach))
		{
			return;
		}
		SteamUserStats.SetAchievement(ach.ToString());
		SteamUserStats.StoreStats();
	}
	
	protected override void SetStats(Statistics stats, int val)
	{
		SteamUserStats.SetStat(stats.ToString(), val);
		SteamUserStats.StoreStats();
	}
	protected override void SetStats(Statistics stats, float val)
	{
		SteamUserStats.SetStat(stats.ToString(), val);
		SteamUserStats.StoreStats();
	}

	protected override void SetStats(string stats, int val)
	{
		SteamUserStats.SetStat(stats, val);
		SteamUserStats.StoreStats();
	}
	protected override void SetStats(string stats, float val)
	{
		SteamUserStats.SetStat(stats, val);
		SteamUserStats.StoreStats();
	}
	
	public override void ClearAchievements()
	{
	}

	void OnUserStatsReceived(UserStatsReceived_t pCallback) 
	{
		Debug.Log("[" + UserStatsReceived_t.k_iCallback  + " - UserStatsReceived] - " + pCallback.m_nGameID  + " -- " + pCallback.m_eResult  + " -- " + pCallback.m_steamIDUser  );
		
		// Other Achievement
		achieved.Clear();
		// The loop casts index i to Achievements, so each enum value must equal its declaration
		// index, and the enum names must match the Steam API names.
		bool ach = false;
		var names = Enum.GetNames(typeof(Achievements));
		for(int i=0; i < names.Length; ++i)
		{
			SteamUserStats.GetAchievement(names[i], out ach);
			if(ach)
			{
				achieved.Add((Achievements)i);
			}
		}
			
		//// Other stat
		
		SteamUserStats.GetStat(Statistics.STAT_MONEY_FROM_SELLING.ToString(), out moneyFromSoldFish);
		// GetStat writes straight into the base class fields. holesDrilled is set without its
		// property, so no progress popup appears.
		SteamUserStats.GetStat(Statistics.STAT_LOST_FISH.ToString(), out fishLost);
		SteamUserStats.GetStat(Statistics.STAT_SPECIES_MASK.ToString(), out speciesCaughtMask);
		SteamUserStats.GetStat(Statistics.STAT_FISHES_CAUGHT.ToString(), out fishesCaught);
		SteamUserStats.GetStat(Statistics.STAT_NIGHT_FISHES.ToString(), out fishesCaught_Night);
		SteamUserStats.GetStat(Statistics.STAT_SPECIES_COUNT.ToString(), out speciesCount);
		SteamUserStats.GetStat(Statistics.STAT_BAITS_USED.ToString(), out baitsUsed);
        SteamUserStats.GetStat(Statistics.STAT_HOLES_DRILLED.ToString(), out holesDrilled);
	}
	protected override void DisplayProgress(Achievements achievement, uint current, uint max)
	{
		// Display_Progress
		SteamUserStats.IndicateAchievementProgress(achievement.ToString(), current, max);
	}
}
