/*
 * What a competition can be set up with: the bout lengths in minutes, the translated names of the
 * competition types, seasons and times of day (indexed by the enum values), and the maps listed in
 * the "Maps" text resource. competitionTime (minutes) and competitionType keep the last choice of
 * the game setup screen, as defaults for the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using NorvaDex;

public class CompetitionSetup
{
	/// <summary>
	/// The competition types offered, which are the first values of CompetitionType.
	/// </summary>
	public const int COMPETITION_TYPES_AMOUNT = 17;

	static CompetitionSetup instance;

	public static CompetitionSetup Instance
	{
		get
		{
			if (instance == null)
				instance = new CompetitionSetup();
			return instance;
		}
	}

	public int[] BOUT_TIMES = { 5, 10, 15, 30, 60, 120, 180 };

	public int competitionTime = 5;
	public CompetitionType competitionType = CompetitionType.Total_Weight;

	MapInformation[] maps;

	public string[] SEASONS { get { return Labels(typeof(Season), "#SEASON_"); } }
	public string[] DAY_TIME { get { return Labels(typeof(TimeOfDay), "#TIMEOFDAY_"); } }
	public string[] COMPETITION_TRANSLATIONS { get { return Labels(typeof(CompetitionType), "#COMPETITION_"); } }
	public string[] COMPETITION_INFO_TRANSLATIONS { get { return Labels(typeof(CompetitionType), "#COMPETITION_INFO_"); } }

	static string[] Labels(Type type, string prefix)
	{
		string[] names = Enum.GetNames(type);
		for (int i = 0; i < names.Length; i++)
			names[i] = Translate.String(prefix + names[i].ToUpper());
		return names;
	}

	/// <summary>
	/// Reads the map list again, with the names in the current language. Each line after the header
	/// is: map id (the level scene), name key, deepest point in metres, Fishes names split by ';'.
	/// </summary>
	public MapInformation[] GetMaps()
	{
		List<MapInformation> list = new List<MapInformation>();
		using (StringReader reader = new StringReader(((TextAsset)Resources.Load("Maps")).text))
		{
			string line = reader.ReadLine();
			while ((line = reader.ReadLine()) != null)
			{
				string[] cells = line.Split(',');
				if (cells.Length < 4 || string.IsNullOrEmpty(cells[0]))
					continue;
				string[] fishNames = cells[3].Split(';');
				int[] fishes = new int[fishNames.Length];
				for (int i = 0; i < fishes.Length; i++)
					fishes[i] = (int)Enum.Parse(typeof(Fishes), fishNames[i].Trim());
				list.Add(new MapInformation(cells[0], int.Parse(cells[2]), Translate.String(cells[1]), fishes));
			}
		}
		maps = list.ToArray();
		return maps;
	}

	/// <summary>
	/// An id not in the list gives a map of that name with no depth and no fish.
	/// </summary>
	public MapInformation GetMapByID(string mapId)
	{
		if (maps == null)
			GetMaps();
		for (int i = 0; i < maps.Length; i++)
			if (maps[i].mapId == mapId)
				return maps[i];
		return new MapInformation(mapId, 0, mapId, new int[0]);
	}
}
