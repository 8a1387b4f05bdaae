/*
 * One competition: its map, time of day, season, rules, length in minutes (competitionTime) and the
 * seconds left (timeLeft). A Free competition has no time limit, so its clock never runs out.
 * Without arguments it takes the rules and length last chosen in CompetitionSetup. The all-string
 * constructor reads a row of the tournament data, where the enums are given by name or number.
 */
using System;
using UnityEngine;

public class Competition
{
	public MapInformation mapInfo;
	public TimeOfDay timeOfDay;
	public CompetitionType competitionType;
	public Season season;
	public int competitionTime;
	public float timeLeft;
	public bool isTournament;
	public bool hasStarted;
	public bool interrupted;

	public Competition()
	{
		competitionType = CompetitionSetup.Instance.competitionType;
		competitionTime = CompetitionSetup.Instance.competitionTime;
		Restart();
	}

	public Competition(string mapId, TimeOfDay timeOfDay, CompetitionType competitionType, Season season, int competitionTime, bool isTournament)
	{
		mapInfo = CompetitionSetup.Instance.GetMapByID(mapId);
		this.timeOfDay = timeOfDay;
		this.competitionType = competitionType;
		this.season = season;
		this.competitionTime = competitionTime;
		this.isTournament = isTournament;
		Restart();
	}

	public Competition(string mapId, string timeOfDay, string competitionType, string season, string competitionTime, string isTournament)
		: this(mapId, Parse<TimeOfDay>(timeOfDay), Parse<CompetitionType>(competitionType), Parse<Season>(season), int.Parse(competitionTime), bool.Parse(isTournament))
	{
	}

	static T Parse<T>(string value)
	{
		int number;
		if (int.TryParse(value, out number))
			return (T)Enum.ToObject(typeof(T), number);
		return (T)Enum.Parse(typeof(T), value.Trim(), true);
	}

	/// <summary>
	/// Minutes and seconds left, such as "04:59"; "-" when there is no time limit.
	/// </summary>
	public string TimeLeftString
	{
		get
		{
			if (competitionType == CompetitionType.Free)
				return "-";
			int seconds = Mathf.CeilToInt(timeLeft);
			return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		}
	}

	public string TypeString
	{
		get { return CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)competitionType]; }
	}

	/// <summary>
	/// Sets the clock back to the full length before the level is played again.
	/// </summary>
	public void Restart()
	{
		timeLeft = competitionType == CompetitionType.Free ? float.MaxValue : competitionTime * 60f;
		hasStarted = false;
		interrupted = false;
	}
}
