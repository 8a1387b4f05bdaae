/*
 * Keeps the game's play counters and decides when achievements unlock. Subclasses decide where
 * unlocks and stat values go, through UnlockAchievement, the SetStats overloads and
 * DisplayProgress. OnEnable subscribes to competition start and end, fish-market sales and bait
 * use. Gameplay code calls GotFish, FishLost and CompetitionCompleted directly. Save and Load
 * write and read one "trivial_data" record in a fixed field order. Save also pushes derived totals
 * such as gear, holes drilled and maps fished. The last constructed manager becomes Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class AchievementManager : MonoBehaviour
{			
	private static AchievementManager s_Instance = null;
			
	protected int fishesCaught;
	protected int baitsUsed;
	protected int moneyFromSoldFish;
	protected int fishLost;
	protected int fishesCaught_SingleCompetition;
	protected int fishesCaught_Night;

	/// <summary>
	/// Each caught fish ORs its Fishes value into this mask. GotFish counts bit i for the i-th enum
	/// name, so the species count is only right if each Fishes value is the single bit at its
	/// declaration index.
	/// </summary>
	protected int speciesCaughtMask;
	protected int speciesCount;
	protected Dictionary<Fishes, int> fishCountPerType = new Dictionary<Fishes, int>();
	protected List<Achievements> achieved = new List<Achievements>();
	public bool Achieved(Achievements ach)
	{
		return achieved.Contains(ach);
	}
	/// <summary>
	/// Whole seconds of Time.time at the previous Save. Each save adds only the time elapsed since
	/// then to TotalPlayTime.
	/// </summary>
	int lastSaveTime = 0;
		 
	abstract protected void UnlockAchievement(Achievements ach);
	
	public AchievementManager()
	{
		s_Instance = this;
	}
	
	public static AchievementManager Instance
	{
		get
		{
			return s_Instance;
		}
	}
	
	protected int TotalGearAcquired
	{
		get;
		set;
	} = 0;
		
	public int TotalPlayTime
	{
		get; private set;
	}
	
	public float DistanceWalked 
	{
		get;
		set;
	} = 0f;

	public int MoneyEarned
	{
		get;
		set;
	} = 0;

	public int MoneyUsed
	{
		get;
		set;
	} = 0;

    protected int holesDrilled = 0;
    public int HolesDrilled { get { return holesDrilled; } 
        set
        {
            // A lower remainder after the change means a multiple of 250 was crossed. For example,
            // going from 249 to 251 gives 249 > 1, so Steam shows progress 251/1000. Load sets
            // this from 0, and 0 % 250 is never greater than the new remainder, so loading shows
            // nothing.
            if (holesDrilled % 250 > value % 250 && value > 0)
            {
                DisplayProgress(Achievements.ACH_DRILL_1000, (uint)value, 1000);
            }
            holesDrilled = value;
        }
    }

	public  int CompetitionsCompleted
	{
		get;
		protected set;
	}

	public int CompetitionsWon
	{
		get;
		set;
	} = 0;
	public int CompetitionsWon_Night
	{
		get;
		set;
	} = 0;



	public virtual void ClearAchievements()
	{
	}
	public virtual void GotBiggestFish()
	{
		
		UnlockAchievement(Achievements.ACH_COMPETITION_BIGGEST);
	}

	/// <summary>
	/// Set when a fish is landed with 60 seconds or less left, and cleared when the next
	/// competition starts.
	/// </summary>
	bool gotFishLastMinute = false;
	public void CompetitionCompleted(bool playerDisqualified)
	{
		CompetitionsCompleted ++;
		
		
		// The last-stand achievement needs both a late catch and a result that was not
		// disqualified.
		if (!playerDisqualified && gotFishLastMinute)
		{
			UnlockAchievement (Achievements.ACH_THE_LAST_STAND);
		}
	}

	virtual protected void OnEnable ()
	{
		// These are static events, so the matching removals in OnDisable are needed to stop a
		// disabled manager from receiving callbacks. Removal works with new delegate objects
		// because delegates compare by target and method. UserPlayerConfigure.Instance must
		// already exist when this component is enabled.
		LevelScene.OnCompetitionEnd += OnCompetitionFinish;
		LevelScene.OnCompetitionStart += OnCompetitionStart;
		FishMarketPopup.onRewardGained += new PlayerInventory.MoneyEvent(GainMoneyFromSelling);

		UserPlayerConfigure.Instance.UserInventory.onBaitUsed += new PlayerInventory.InventoryEvent(BaitUsed);
	}

    virtual protected void OnDisable()
	{
		LevelScene.OnCompetitionEnd -= OnCompetitionFinish;
		LevelScene.OnCompetitionStart -= OnCompetitionStart;
		FishMarketPopup.onRewardGained -= new PlayerInventory.MoneyEvent(GainMoneyFromSelling);
		UserPlayerConfigure.Instance.UserInventory.onBaitUsed -= new PlayerInventory.InventoryEvent(BaitUsed);
	}		

	protected virtual void GainMoneyFromSelling (int amount)
	{
		// Zero or negative rewards leave the total and the stat unchanged.
		if(amount <= 0) return;
		
		moneyFromSoldFish += amount;
		SetStats(Statistics.STAT_MONEY_FROM_SELLING, moneyFromSoldFish);
	}

	void BaitUsed (ItemManager.Item item)
	{
		baitsUsed++;
		SetStats(Statistics.STAT_BAITS_USED, baitsUsed);
	}
			
	protected virtual void OnCompetitionFinish()
	{
		// The per-competition count is reported only at the end. OnCompetitionStart resets it.
		SetStats(Statistics.STAT_FISHES_IN_SINGLE_COMP, fishesCaught_SingleCompetition);
	}
	
	protected virtual void OnCompetitionStart()
	{
		fishesCaught_SingleCompetition = 0;
		gotFishLastMinute = false;
	}
	public void Top3InLongestCompetition() 
	{
		UnlockAchievement(Achievements.ACH_MARATHON_FISHING);
	}
	
	public void Save(BinaryStorage storage)
	{
		// The write order must match Load exactly. Any mismatch shifts every later field. The
		// order is distance, competitions completed, competitions won, holes, money used, money
		// earned, play time, baits, lost fish, then the species count followed by that many (type,
		// count) pairs, and last the night wins.
		storage.Seek("trivial_data", true);

		storage.Write(DistanceWalked);
		storage.Write(CompetitionsCompleted);
		storage.Write(CompetitionsWon);
        storage.Write(HolesDrilled);
        storage.Write(MoneyUsed);
		storage.Write(MoneyEarned);
		// Time is truncated to whole seconds. Saves at 100.7 s and 160.2 s add 100 and then 60,
		// since lastSaveTime starts at 0.
		TotalPlayTime += ((int) (Time.time - lastSaveTime));
		lastSaveTime = (int)Time.time;
		storage.Write(TotalPlayTime);
		storage.Write(baitsUsed);
		storage.Write(fishLost);
		storage.Write(fishCountPerType.Keys.Count);
		foreach(var kvp in fishCountPerType)
		{
			storage.Write((int)kvp.Key);
			storage.Write(kvp.Value);
		}
		
		storage.Write(CompetitionsWon_Night);
		storage.Flush();



		
		int gearCount = UserPlayerConfigure.Instance.UserInventory.Gear.Length;
		// Works like the holes check, in steps of 10. Going from 19 to 21 pieces gives 9 > 1, so
		// progress shows as 21/40. TotalGearAcquired comes from the inventory at load, so the
		// first comparison is made against that count.
		if (TotalGearAcquired %10 > gearCount % 10)
		{
			DisplayProgress(Achievements.ACH_GEAR_PCS, (uint)gearCount, 40);
		}		
		TotalGearAcquired = gearCount;
		SetStats(Statistics.STAT_GEAR_ACQUIRED, TotalGearAcquired);
        SetStats(Statistics.STAT_HOLES_DRILLED, HolesDrilled);
		SetStats(Statistics.STAT_COMPETITIONS_PLAYED, CompetitionsCompleted);
        SetStats(Statistics.STAT_COMPETITIONS_WON, CompetitionsWon);
        SetStats(Statistics.STAT_NIGHT_WINS, CompetitionsWon_Night);

		// Counts the distinct map names stored in FishStatistics.db. The stat is sent only once at
		// least one map exists.
		List<FishStatistic> distinctMaps = DatabaseConnection.GetConnection("FishStatistics.db", true).Query("SELECT DISTINCT Map FROM FishStatistic");
		if (distinctMaps.Count > 0)
		{
			SetStats(Statistics.STAT_FISHED_FROM_MAP, distinctMaps.Count);
		}
	}
	
	public virtual void Load (BinaryStorage storage)
	{
		storage.Seek("trivial_data", false);

		DistanceWalked = storage.ReadFloat (0);
		CompetitionsCompleted = storage.ReadInt(0);
		CompetitionsWon = storage.ReadInt(0);
        HolesDrilled = storage.ReadInt(0);
        MoneyUsed = storage.ReadInt(0);
		MoneyEarned = storage.ReadInt(0);
		TotalPlayTime = storage.ReadInt(0);
		baitsUsed = storage.ReadInt(0);
		fishLost = storage.ReadInt(0);
		int cnt = storage.ReadInt(0);
		for (int i = 0; i < cnt; ++i)
		{
			Fishes f = (Fishes)storage.ReadInt(0);
			int c = storage.ReadInt(0);
			// Add throws if a species is already in the dictionary. The dictionary is not cleared
			// here, so Load expects a manager that has not yet recorded any catches.
			fishCountPerType.Add(f, c);
		}

		CompetitionsWon_Night = storage.ReadInt(0);
		TotalGearAcquired = UserPlayerConfigure.Instance.UserInventory.Gear.Length;
	}

	public void AddCampfireFromMap(string map)
	{
	}
	public void GotFish(CaughtFish fish)
	{
		speciesCaughtMask |= (int)fish.Type;
		fishesCaught ++;
		fishesCaught_SingleCompetition ++;
		// Game.CurrentCompetition must be set whenever a fish is reported, because both the night
		// check and the last-minute check read it.
		if(Game.CurrentCompetition.timeOfDay == TimeOfDay.Night)
		{
			fishesCaught_Night ++;
		}

		if(fishesCaught == 1)
		{
			UnlockAchievement (Achievements.ACH_CATCH_FIRST);
		}
		if( (fish.Type == Fishes.White_Fish &&  fish.Size >= 1900 && fish.Size < 2500)) 
		{
			UnlockAchievement(Achievements.ACH_2KG_WHITEFISH);	
		}
		if(fish.Size > 10000)
		{
			UnlockAchievement(Achievements.ACH_EPIC_FISH);
		}
		if (fishCountPerType.ContainsKey(fish.Type))
		{
			fishCountPerType[fish.Type]++;
		} else
		{
			fishCountPerType.Add(fish.Type, 1);
		}
		// The stat name is built from the enum name. For example, White_Fish becomes
		// "STAT_COUNT_White_Fish".
		SetStats("STAT_COUNT_" + fish.Type.ToString(), fishCountPerType[fish.Type]);

		if(Game.CurrentCompetition.timeLeft <= 60)
		{
			gotFishLastMinute = true;
		}

		int speciesCnt = 0;
		string[] names = Enum.GetNames(typeof(Fishes));
		// Counts the set bits of the mask up to the number of species. With three species and a
		// mask of 0b101, the count is 2.
		for(int i=0; i < names.Length; ++i)
		{
			if((speciesCaughtMask & (1 << i)) > 0)
			{
				speciesCnt++;
			}
		}
		// Species stats are sent only when the count grows past the stored best. That best may
		// also have been filled in from the platform's saved stats.
		if(speciesCnt > speciesCount)
		{
			speciesCount = speciesCnt;
			SetStats(Statistics.STAT_SPECIES_COUNT, speciesCnt);
			SetStats(Statistics.STAT_SPECIES_MASK, speciesCaughtMask);
		}
		
		SetStats(Statistics.STAT_FISHES_CAUGHT, fishesCaught);
		SetStats(Statistics.STAT_NIGHT_FISHES, fishesCaught_Night);
	}
	
	public void FishLost ()
	{		
		fishLost ++;
		SetStats(Statistics.STAT_LOST_FISH, fishLost);
	}
	
	public void PerfectTournament()
	{
		UnlockAchievement(Achievements.ACH_PERFECT_TOURNAMENT);
	}
	
	public void FishMachina() 
	{
		UnlockAchievement(Achievements.ACH_FISH_MACHINA);
	}
	
	abstract protected void SetStats(Statistics stats, int val);
	abstract protected void SetStats(Statistics stats, float val);
	abstract protected void SetStats(string stats, int val);
	abstract protected void SetStats(string stats, float val);
	
	/// <summary>
	/// The default does nothing, so only subclasses that override it show progress notifications.
	/// </summary>
	protected virtual void DisplayProgress(Achievements achievement, uint current, uint max) {}
}
