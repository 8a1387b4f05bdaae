/*
 * Builds the tournament list once from the "Tournaments" text resource and serves it through a
 * lazily created singleton. The file is read line by line as comma-separated rows after a header
 * row. Rows are grouped by their id column: each row adds one competition to the tournament with
 * that id, creating the tournament on first sight. GetTournaments and GetTournament reread the
 * file when the list is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class TournamentSetup 
{
	/// <summary>
	/// Column positions within a row. Every cell from FIRST_REWARD onward, up to the first empty
	/// one, is read as the reward list.
	/// </summary>
	const int TOURNAMENT_ID = 0;
	const int LEVEL = 1;
	const int TIMEOFDAY = 2;
	const int SEASON = 3;
	const int TIME = 4;
	const int TYPE = 5;
	const int PLAYERS = 6;
	const int FIRST_REWARD = 7;
	public const string KEY_TOURNAMENT_RESULT = "#TOURNAMENT_RESULT";

	public List<Tournament> tournaments;

	/// <summary>
	/// Points by finishing place, highest first. MaxPoints uses the first entry.
	/// </summary>
	public static int[] TOURNAMENT_POINTS_TABLE = new int[]{10,7,5,3,1,0};

	private static TournamentSetup instance;
	public static TournamentSetup Instance
	{
		get
		{
			if(instance == null)
				instance = new TournamentSetup();
			
			return instance;
		}
	}

	public static void ClearTournament()
	{
		Game.CurrentTournament = null;
	}

	public TournamentSetup()
	{
		if(tournaments == null || tournaments.Count == 0)
			ReadTournamentData ();
	}

	public Tournament[] GetTournaments()
	{
		if(tournaments == null || tournaments.Count == 0)
			ReadTournamentData ();
		return tournaments.ToArray ();
	}

	private void ReadTournamentData ()
	{
		TextAsset file = Resources.Load<TextAsset>("Tournaments");
		StringReader reader = new StringReader(file.text);
		// Skips the header row.
		reader.ReadLine ();



		tournaments = new List<Tournament>();

		string line = string.Empty;
		while((line = reader.ReadLine()) != null)
		{
			string[] s = line.Split(',');
			// Rows with an empty id column are ignored.
			if(string.IsNullOrEmpty(s[TOURNAMENT_ID]))
				continue;

			if(tournaments.Count == 0)
			{
				Tournament tournament = new Tournament(s[TOURNAMENT_ID],int.Parse(s[PLAYERS]));
				tournament.AddCompetition(s[LEVEL], s[TIMEOFDAY], s[TYPE], s[SEASON],s[TIME]);
				List<int> tempRewards= new List<int>();
				
				for (int i = FIRST_REWARD; i < s.Length; i++) 
				{
					if(string.IsNullOrEmpty(s[i]))
						break;
					
					tempRewards.Add (int.Parse (s[i]));
				}
				tournament.Rewards = tempRewards.ToArray();
                
                
                tournaments.Add(tournament);
			}
			else
			{
				bool hasTournament = false;
				for (int i = 0; i < tournaments.Count; i++) 
				{
					if(tournaments[i].ID.Equals(s[TOURNAMENT_ID]))
					{
						hasTournament = true;
						tournaments[i].AddCompetition(s[LEVEL], s[TIMEOFDAY], s[TYPE], s[SEASON],s[TIME]);


						break;
					}
				}
				
				// Player count and rewards are taken only from the first row of each id. Later
				// rows contribute just a competition.
				if(!hasTournament)
				{
					Tournament tournament = new Tournament(s[TOURNAMENT_ID], int.Parse(s[PLAYERS]));
					tournament.AddCompetition(s[LEVEL], s[TIMEOFDAY], s[TYPE], s[SEASON],s[TIME]);
					tournaments.Add(tournament);
                    
                    
                    List<int> tempRewards= new List<int>();
                    for (int i = FIRST_REWARD; i < s.Length; i++) 
                    {
                        if(string.IsNullOrEmpty(s[i]))
                            break;
                        
                        tempRewards.Add (int.Parse (s[i]));
                    }
                    tournament.Rewards = tempRewards.ToArray();
				}
			}
		}
	}

	private string[] GeneratePlayersList(int playerAmount)
	{
		string[] players = new string[playerAmount];
		AINames.Instance.Reset ();
		for (int i = 0; i < playerAmount; i++) 
		{
			// AINames is reset first, and about three quarters of the generated names are male.
			if(Random.value < 0.75f)
			{
				players[i] = AINames.Instance.GetMaleName();
			}
			else
			{
				players[i] = AINames.Instance.GetFemaleName();
			}
		}
		return players;
	}

    /// <summary>
    /// Searches the list by id in order. An unknown id logs an error and returns null.
    /// </summary>
    public Tournament GetTournament(string id)
	{
		if(tournaments == null)
			ReadTournamentData ();
		for (int i = 0; i < tournaments.Count; i++) 
	    {
			if(tournaments[i].ID.Equals(id))
			{
				return tournaments[i];
			}
	    }
		Debug.LogError ("Cannot find tournament with id " + id);
		return null;
    }
}
