/*
 * Holds one tournament: its ordered list of competitions, each player's catches per competition,
 * running scores, a difficulty value per rival and the biggest fish so far. Competitions are
 * appended while the data table is read. StartTournament then resets all per-run state and seats
 * the user plus the rivals. StartCompetition hooks the level's end and quit events. Each completed
 * competition stores every player's catch array and advances CurrentCompetitionIndex, and the last
 * one marks the tournament ended. Player name changes and saved settings reach the object through
 * static events subscribed in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Tournament
{
	public bool hasTournamentEnded
	{
		get{ return ended;}
	}

	private bool ended = false;
	private string id;
	
	public string Name
	{
		get{return NorvaDex.Translate.String (id);}
	}

	public string ID
	{
		get{ return id;}
		set { id = value;}
	}
	
	public int record;
	
	public Dictionary<string, List<CaughtFish[]>> PlayerFishes
	{
		get {return playerDictionary;}
	}
	
	public int PlayerAmount
	{
		get {return playerAmount;}
	}
	
	private int playerAmount = 0;

    private string biggestFishOwner = null;
    /// <summary>
    /// An unset or empty owner reads back as ".". After StartTournament clears it, the getter
    /// returns "." until a fish is recorded.
    /// </summary>
    public string BiggestFishOwner
    {
        get
        {
            if (string.IsNullOrEmpty(biggestFishOwner))
            {
                return ".";
            }
            return biggestFishOwner;
        }
        set
        {
            biggestFishOwner = value;
        }
    }
	public int biggestFishID = 0;
	public float biggestFishSize = 0;

	public int CurrentCompetitionIndex{get; private set;}

	List<Competition> competitions;
	Dictionary<string, List<CaughtFish[]>> playerDictionary;

	public Dictionary<string, int> scores;
    //Ai's difficulty levels
    public Dictionary<string, float> aiDifficulties;
	public int[] Rewards
	{
		get;
		set;
	}

    /// <summary>
    /// Each competition can yield at most the first entry of the points table. For example, 3
    /// competitions give 3 × 10 = 30.
    /// </summary>
    public int MaxPoints
    {
        get
        {
            return competitions.Count * TournamentSetup.TOURNAMENT_POINTS_TABLE[0];
        }
    }

    public Tournament(string tournamentId, int playerAmount)
    {
        PlayerSettingsScene.onPlayerNameChange += ReplaceName;
        SettingsBase.onSettingsSaved += RefreshTranslations;
        playerAmount = 8;
        this.playerAmount = playerAmount;
        ID = tournamentId;
    }
    private void ReplaceName(string oldName, string newName)
    {
        ReplaceName(oldName, newName, playerDictionary);
        ReplaceName(oldName, newName, scores);
        ReplaceName(oldName, newName, aiDifficulties);
    }

    /// <summary>
    /// Moves an entry from oldName to newName. If newName is already a key, "(AI)" is appended, so
    /// renaming to an existing rival "Bob" stores the player as "Bob(AI)". Null dictionaries and
    /// absent names are left untouched.
    /// </summary>
    private void ReplaceName<T>(string oldName, string newName, Dictionary<string, T> dictionary)
    {
        if (dictionary == null || !dictionary.ContainsKey(oldName))
        {
            return;
        }
        var key = newName;
        if (dictionary.ContainsKey(newName))
        {
            key += "(AI)";
        }
        dictionary.Add(key, dictionary[oldName]);
        dictionary.Remove(oldName);
    }

    ~Tournament()
    {
        PlayerSettingsScene.onPlayerNameChange -= ReplaceName;
        SettingsBase.onSettingsSaved -= RefreshTranslations;
    }

	string lang;
	
	/// <summary>
	/// Only runs when the configured language differs from the last one seen. It reloads the map
	/// list and swaps each competition's map info for the freshly loaded entry with the same map
	/// id.
	/// </summary>
	public void RefreshTranslations ()
	{
		if(lang == Configure.Instance.Language)
			return;
		
		CompetitionSetup.Instance.GetMaps ();
		
		lang = Configure.Instance.Language;
		
		for (int i = 0; i < competitions.Count; i++)
		{
			MapInformation map = CompetitionSetup.Instance.GetMapByID (competitions[i].mapInfo.mapId);
			competitions[i].mapInfo = map;
		}
	}

	/// <summary>
	/// Must run before a new play-through, because it replaces the score, catch and difficulty
	/// dictionaries and loses earlier results. The user gets the first entry. Then playerAmount - 1
	/// rival names each get zero points, an empty catch list and a difficulty bonus.
	/// </summary>
	public void StartTournament()
	{
		Debug.Log ("StartTournament " + ID);

		ended = false;
		CurrentCompetitionIndex = 0;
		biggestFishID = 0;
		BiggestFishOwner = string.Empty;
		biggestFishSize = 0;
		ended = false;
		scores = new Dictionary<string, int>();
		playerDictionary = new Dictionary<string, List<CaughtFish[]>>();
		aiDifficulties = new Dictionary<string, float> ();
		CurrentCompetitionIndex = -1;
		playerDictionary.Add (UserPlayerConfigure.UserName, new List<CaughtFish[]> ());
		scores.Add (UserPlayerConfigure.UserName, 0);
		
		string[] aiNames = AINames.Instance.GetNames(playerAmount - 1);
		for (int i = 0; i < aiNames.Length; i++) 
		{
			scores.Add (aiNames [i], 0);
			playerDictionary.Add (aiNames [i], new List<CaughtFish[]> ());
			aiDifficulties.Add (aiNames [i], AIFishingLogic.GetMiscBonus ());
		}

	}

	/// <summary>
	/// Only a strictly greater size replaces the record, so a tie keeps the earlier holder: sizes
	/// 2.5 then 2.5 leave the first owner recorded.
	/// </summary>
	public void CheckBiggestFish( string owner, float size, int fishID)
	{
		if(size > biggestFishSize)
		{
			biggestFishSize = size;
			biggestFishID = fishID;
			BiggestFishOwner = owner;
		}
	}

	public void AddCompetition(Competition newCompetition)
	{
		if(competitions ==  null)
			competitions = new List<Competition>();
		
		competitions.Add (newCompetition);
	}

	public void AddCompetition(string levelName, string timeOfDay, string type, string season, string time)
	{
		if(competitions ==  null)
			competitions = new List<Competition>();

		competitions.Add(new Competition(levelName, timeOfDay, type, season, time,"TRUE"));
	}

	/// <summary>
	/// A name not seen before is added with the given points as its starting score.
	/// </summary>
	public void AddPoints(string name,int points)
	{
		if(scores.ContainsKey (name))
		{
			scores[name] += points;
		}
		else
		{
			scores.Add (name,points);
		}
	}

	public Competition GetCurrentCompetition()
	{
		if(CurrentCompetitionIndex < 0 || CurrentCompetitionIndex >= competitions.Count)
			CurrentCompetitionIndex = 0;

		return competitions[CurrentCompetitionIndex];
	}

	/// <summary>
	/// Has to be called before each competition so that its end is recorded. Both handlers are
	/// removed again once the competition ends or is quit.
	/// </summary>
	public void StartCompetition()
	{
		LevelScene.OnCompetitionEnd += CompetitionComplete;
		LevelScene.OnCompetitionQuit += CompetitionQuit;
	}

	private void CompetitionQuit()
	{
		LevelScene.OnCompetitionEnd -= CompetitionComplete;
		LevelScene.OnCompetitionQuit -= CompetitionQuit;
	}
	
	/// <summary>
	/// Appends each level player's catches as one array per competition, creating a list for names
	/// not yet present. When the incremented index reaches the competition count, the tournament
	/// ends: with 4 competitions, the fourth completion moves the index from 3 to 4 and ends it.
	/// </summary>
	private void CompetitionComplete()
	{
		LevelScene.OnCompetitionEnd -= CompetitionComplete;
		LevelScene.OnCompetitionQuit -= CompetitionQuit;

		Player[] players = Configure.Instance.CurrentLevel.Players;
		for (int i = 0; i < players.Length; i++)
		{
			if(playerDictionary == null)
				playerDictionary = new Dictionary<string, System.Collections.Generic.List<CaughtFish[]>>();
			if(playerDictionary.ContainsKey (players[i].playerName))
			{
				playerDictionary[players[i].playerName].Add(players[i].CaughtFishes);
			}
			else
			{
				playerDictionary.Add (players[i].playerName, new List<CaughtFish[]>());
				playerDictionary[players[i].playerName].Add(players[i].CaughtFishes);
			}
		}


		CurrentCompetitionIndex++;

        if (CurrentCompetitionIndex == competitions.Count)
		{
			TournamentEnd();
		}
	}

	public void Clear()
	{
		playerDictionary.Clear ();
	}

	/// <summary>
	/// Resets the index to -1 alongside the ended flag.
	/// </summary>
	private void TournamentEnd()
	{
		Debug.Log ("Tournament End");
		ended = true;
		CurrentCompetitionIndex = -1;
	}

	/// <summary>
	/// Resumes at the given competition index and makes this the game's current tournament.
	/// </summary>
	public void SetOngoing(int competition)
	{
		CurrentCompetitionIndex = competition;
		Game.CurrentTournament = this;
		ended = false;
	}

    public Competition[] GetCompetitions()
    {
        return competitions.ToArray();
    }
}
