/*
 * Collects each player's catch after a competition and ranks the players by the current contest's
 * rule. Callers reach the single instance through Instance, call Clear, then AddPlayer once per
 * player, and read the ranking with GetPlayerResults. Each PlayerResults turns its fish into a
 * score: GetScore picks either GetWeight or GetAmount for the competition type, and CompareTo
 * sorts by that score, highest first. The sort always reads Game.CurrentCompetition, so that
 * competition must be set before results are fetched.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaDex;

public class CompetitionStats
{
	protected static CompetitionStats instance;

	/// <summary>
	/// Holds one player's name, catch and finish state, and ranks against other players by the
	/// score for the current competition.
	/// </summary>
	public class PlayerResults : System.IComparable<PlayerResults>
	{
		public string name;
		public CaughtFish[] fishes;
		public bool didNotFinish;

		public PlayerResults(string name, CaughtFish[] fishes, bool didNotFinish)
		{
			this.name = name;
			this.fishes = fishes;
			this.didNotFinish = didNotFinish;
		}

		/// <summary>
		/// Counts only the fish that qualify under the given rule. Species-restricted rules loop
		/// over the catch and match on type, while open rules return the whole catch size. GetScore
		/// uses this for count-based competitions.
		/// </summary>
		public int GetAmount(CompetitionType compType)
		{
			int count = 0;

			switch (compType)
			{
			case CompetitionType.Total_Weight:
			case CompetitionType.Total_Amount:
			case CompetitionType.Biggest_Fish:
			case CompetitionType.Only_Mormushka:
			case CompetitionType.Only_Balanced:
				return fishes.Length;
			case CompetitionType.Only_Perch_Quantity:
			case CompetitionType.Only_Perch:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Perch) { count++; } }
				return count;
			case CompetitionType.Only_Trout:
				for (int i = 0; i < fishes.Length; i++)
				{
					Fishes type = fishes[i].Type;
					if (type == Fishes.Brown_Trout || type == Fishes.Brook_Trout || type == Fishes.Rainbow_Trout || type == Fishes.Salmon)
						count++;
				}
				return count;
			case CompetitionType.Most_Species:
				// Each fish type's integer value is used as a bit mask, so a fish adds to the
				// count only when its value shares no set bit with the types already counted.
				int usedTypeFlag = 0;
				for (int i = 0; i < fishes.Length; i++)
				{
					if ((usedTypeFlag & (int)fishes[i].Type) == 0) // If not previously counted
					{
						count++;
						usedTypeFlag |= (int)fishes[i].Type; // Toggle counted flag
					}
				}
				return count;
			case CompetitionType.Three_Biggest:
				// Only the three fish that GetWeight adds up count here, so a catch of 5 reports 3
				// and a catch of 2 reports 2.
				count = Mathf.Clamp(fishes.Length, 0, 3);
				return count;
			case CompetitionType.Only_Pike_Quantity:
			case CompetitionType.Only_Pike:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Pike) { count++; } }
				return count;
			case CompetitionType.Only_Ruffe_Quantity:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Ruffe) { count++; } }
				return count;
			case CompetitionType.Only_Smelt:
			case CompetitionType.Total_Amount_Smelt:
				for(int i = 0; i < fishes.Length; i ++) { if(fishes[i].Type == Fishes.Smelt){ count ++; } }
				return count;
			case CompetitionType.Only_Perch_Bass:
				for(int i = 0;i < fishes.Length; i ++) { if(fishes[i].Type == Fishes.Perch
						|| fishes[i].Type == Fishes.Largemouth_Bass
						|| fishes[i].Type == Fishes.Smallmouth_Bass) { count ++; } }
				return count;
			}

			// Any type without a case falls through to here and counts every fish, so a new
			// competition type still gets a number.
			Debug.LogWarning("Missing GetAmount() for type:" + compType);
			return fishes.Length;
		}

		/// <summary>
		/// Totals the sizes of the qualifying fish for the rule. Biggest_Fish and Three_Biggest use
		/// their own selection. GetScore uses this for weight-based competitions.
		/// </summary>
		public float GetWeight(CompetitionType compType)
		{
			float weight = 0.0f;

			switch (compType)
			{
			case CompetitionType.Biggest_Fish:
				// Keeps the largest size seen. With no fish the result stays 0.
				for (int i = 0; i < fishes.Length; i++)
				{
					if (weight < fishes[i].Size)
						weight = fishes[i].Size;
				}
				return weight;
			case CompetitionType.Only_Perch_Quantity:
			case CompetitionType.Only_Perch:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Perch) { weight += fishes[i].Size; } }
				return weight;
			case CompetitionType.Only_Trout:
				for (int i = 0; i < fishes.Length; i++)
				{
					Fishes type = fishes[i].Type;
					if (type == Fishes.Brown_Trout || type == Fishes.Brook_Trout || type == Fishes.Rainbow_Trout || type == Fishes.Salmon)
						weight += fishes[i].Size;
				}
				return weight;
			case CompetitionType.Total_Weight:
			case CompetitionType.Total_Amount:
			case CompetitionType.Most_Species:
			case CompetitionType.Only_Mormushka:
			case CompetitionType.Only_Balanced:
				for (int i = 0; i < fishes.Length; i++)
					weight += fishes[i].Size;
				return weight;
			case CompetitionType.Three_Biggest:
				// Keeps three slots that start at 0 and replaces the smallest slot whenever a
				// bigger fish appears. Example: sizes 2, 5, 1, 4 give {2,0,0}, then {2,5,0}, then
				// {2,5,1}, then 4 replaces the 1 for {2,5,4}, a sum of 11. With fewer than three
				// fish the unused slots add 0.
				float[] weights = new float[3];
				int lowestIndex = 0;

				for (int i = 0; i < fishes.Length; i++)
				{
					if (fishes[i].Size > weights[lowestIndex])
					{
						weights[lowestIndex] = fishes[i].Size;

						lowestIndex = 0;
						for (int j = 0; j < weights.Length; j++)
						{
							if (weights[j] < weights[lowestIndex])
								lowestIndex = j;
						}
					}
				}

				for (int i = 0; i < weights.Length; i++)
					weight += weights[i];
				return weight;
			case CompetitionType.Only_Pike_Quantity:
			case CompetitionType.Only_Pike:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Pike) { weight += fishes[i].Size; } }
				return weight;
			case CompetitionType.Only_Ruffe_Quantity:
				for (int i = 0; i < fishes.Length; i++) { if (fishes[i].Type == Fishes.Ruffe) { weight += fishes[i].Size; } }
				return weight;
			case CompetitionType.Only_Smelt:
			case CompetitionType.Total_Amount_Smelt:
				for(int i = 0; i < fishes.Length; i ++) { if(fishes[i].Type == Fishes.Smelt) { weight += fishes[i].Size; } }
				return weight;
			case CompetitionType.Only_Perch_Bass:
				for(int i = 0;i < fishes.Length; i ++) { if(fishes[i].Type == Fishes.Perch
						|| fishes[i].Type == Fishes.Largemouth_Bass
						|| fishes[i].Type == Fishes.Smallmouth_Bass) { weight += fishes[i].Size; } }
				return weight;
			}

			Debug.LogWarning("Missing GetWeight() for type:" + compType);
			for (int i = 0; i < fishes.Length; i++)
				weight += fishes[i].Size;
			return weight;
		}

		/// <summary>
		/// Builds the localized label and score shown in results. Weight-style scores use two
		/// decimals, most count-style scores use none. A type without a case returns an empty
		/// string.
		/// </summary>
		public string GetScoreString(CompetitionType compType)
		{
			string score = string.Empty;

			float s = GetScore(compType);
			switch (compType)
			{
			case CompetitionType.Biggest_Fish:
				score = string.Format("{0}: {1:F2}", Translate.String("#COMPETITION_BIGGEST_FISH"), s);
				break;
			case CompetitionType.Total_Weight:
				score = string.Format("{0}: {1:F2}", Translate.String("#COMPETITION_TOTAL_WEIGHT"), s);
				break;
			case CompetitionType.Most_Species:
				score = string.Format("{0}: {1:F0}", Translate.String("#SPECIES_AMOUNT"), s);
				break;
			case CompetitionType.Only_Perch:
				score = string.Format("{0}: {1:F2}", Translate.String("#WEIGHT"), s);
				break;
			case CompetitionType.Only_Perch_Quantity:
				score = string.Format("{0}: {1:F2}", Translate.String("#PERCH_QUANTITY"), s);
				break;
			case CompetitionType.Only_Trout:
				score = string.Format("{0}: {1:F2}", Translate.String("#WEIGHT"), s);
				break;
			case CompetitionType.Total_Amount:
				score = string.Format("{0}: {1:F0}", Translate.String("#TOTAL_AMOUNT"), s);
				break;
			case CompetitionType.Only_Mormushka:
				score = string.Format("{0}: {1:F0}", Translate.String("#ONLY_MORMUSHKA"), s);
				break;
			case CompetitionType.Only_Balanced:
				score = string.Format("{0}: {1:F0}", Translate.String("#ONLY_BALANCED"), s);
				break;
			case CompetitionType.Three_Biggest:
				score = string.Format("{0}: {1:F0}", Translate.String("#WEIGHT"), s);
				break;
			case CompetitionType.Only_Pike:
				score = string.Format("{0}: {1:F0}", Translate.String("#WEIGHT"), s);
				break;
			case CompetitionType.Only_Pike_Quantity:
				score = string.Format("{0}: {1:F0}", Translate.String("#PIKE_QUANTITY"), s);
				break;
			case CompetitionType.Only_Ruffe_Quantity:
				score = string.Format("{0}: {1:F0}", Translate.String("#RUFFE_QUANTITY"), s);
				break;
			case CompetitionType.Only_Smelt:
			case CompetitionType.Total_Amount_Smelt:
				score = string.Format("{0}: {1:F0}", Translate.String("#SMELT_QUANTITY"), s);
				break;
			case CompetitionType.Only_Perch_Bass:
				score = string.Format("{0}: {1:F0}", Translate.String("#PERCH_BASS_QUANTITY"), s);
				break;
			}
			return score;
		}

		public float GetScore(CompetitionType compType)
		{
			// A player who did not finish gets float.MinValue, so CompareTo always sorts them
			// after every finisher.
			if (didNotFinish)
				return float.MinValue;
			switch (compType)
			{
			case CompetitionType.Total_Weight:
			case CompetitionType.Biggest_Fish:
			case CompetitionType.Three_Biggest:
			case CompetitionType.Only_Perch:
			case CompetitionType.Only_Trout:
			case CompetitionType.Only_Pike:
			case CompetitionType.Only_Mormushka: 
			case CompetitionType.Only_Balanced:
				return GetWeight(compType);
			case CompetitionType.Total_Amount:
			case CompetitionType.Only_Perch_Quantity:
			case CompetitionType.Only_Ruffe_Quantity:
			case CompetitionType.Only_Pike_Quantity:
			case CompetitionType.Most_Species:
			case CompetitionType.Only_Smelt:
			case CompetitionType.Total_Amount_Smelt:
			case CompetitionType.Only_Perch_Bass:
				return GetAmount(compType);
			}

			Debug.LogError("No score for competition " + compType);
			return 0.0f;
		}

		public int CompareTo(PlayerResults other)
		{			
			// The rule comes from the static current competition rather than from a parameter, so
			// every comparison during one sort uses the same type only while that value stays
			// unchanged.
			CompetitionType compType = Game.CurrentCompetition.competitionType;
			float thisScore = GetScore(compType);
			float otherScore = other.GetScore(compType);			

			// The comparison is reversed so that List.Sort puts the highest score first. Equal
			// scores return 0, and List.Sort does not keep the insertion order of such ties.
			if (thisScore > otherScore)
				return -1;
			else if (otherScore > thisScore)
				return 1;
			else
				return 0;
		}

	}

	/// <summary>
	/// The constructor is private, so the only instance comes from Instance.
	/// </summary>
	private CompetitionStats()
	{
		players = new List<PlayerResults>();
	}

	/// <summary>
	/// Must be called between competitions, because AddPlayer only appends and results would
	/// otherwise mix.
	/// </summary>
	public void Clear()
	{
		players.Clear();
	}

	/// <summary>
	/// Stores the caller's fish array by reference, so later changes to that array change this
	/// player's score. Adding the same name twice creates two entries.
	/// </summary>
	public void AddPlayer(string name, CaughtFish[] fishes, bool didNotFinish)
	{
		string caughtFishesStr = string.Empty;

		for (int i = 0; i < fishes.Length; i ++)
		{
			caughtFishesStr = caughtFishesStr + "\n" + fishes[i].Type + " " + fishes[i].Size ;
		}

		players.Add(new PlayerResults(name, fishes, didNotFinish));
	}

	public PlayerResults[] GetPlayerResults()
	{
		// Sorts the stored list in place with CompareTo, then returns a copy of it. The list
		// therefore stays in ranked order afterwards.
		players.Sort();
		return players.ToArray();
	}

	protected List<PlayerResults> players;

	public static CompetitionStats Instance
	{
		get
		{
			// Creates the instance on first access. Its player list starts empty.
			if(instance == null)
			{
				instance = new CompetitionStats();
			}
			return instance;
		}
	}
}
