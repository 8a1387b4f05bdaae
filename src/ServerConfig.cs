/*
 * Holds the dedicated-server settings and a rotation of map entries behind one lazily created
 * shared instance. The constructor seeds defaults with a single map. Load then overwrites them
 * from one of three sources, in order: a file named after -configure on the command line,
 * server.cfg in the working directory, or a bundled resource. GetNextMap advances a cyclic index
 * into Maps. SetNextMap writes an entry at that index or at the one after it, depending on whether
 * the current competition has started.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;

public class ServerConfig
{
	public ServerConfig ()
	{
		Name = "Icelakes Server";
		MaxPlayers = 32;
		Port = LobbyManager.DEFAULT_PORT;
		var map = new ServerMapConfig ();
		map.Level = DEFAULT_LEVEL;
		map.GameMode = CompetitionType.Total_Weight;
		map.TimeLimit = 30;
		map.Season = Season.Winter;
		map.DayTime = TimeOfDay.Evening;
		Maps = new ServerMapConfig[]{ map };
	}

	private static ServerConfig instance = null;

	/// <summary>
	/// Created on first read and reused afterwards, so settings loaded into it are seen by every
	/// caller.
	/// </summary>
	public static ServerConfig Instance {
		get {
			if (instance == null) {
				instance = new ServerConfig ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Field initializers run before the constructor body, so the constructor can already use this
	/// value; Load also falls back to it for levels that cannot be loaded.
	/// </summary>
	private string DEFAULT_LEVEL = "Level_Forest_Lake";

	public string Name { get; set; }

	public int MaxPlayers { get; set; }

	public int Port { get; set; }

	public string Password { get; set; }

	public string AdminPassword { get; set; }

	/// <summary>
	/// Starts at -1 so that the first GetNextMap call returns 0; SetNextMap treats it as the slot
	/// currently being played.
	/// </summary>
	private int currentMapIndex = -1;

	public ServerMapConfig[] Maps { get; set; }

	/// <summary>
	/// Returns an index into Maps, not the map itself, wrapping at the end: with three maps,
	/// successive calls give 0, 1, 2, 0.
	/// </summary>
	public int GetNextMap ()
	{
		currentMapIndex++;
		if (currentMapIndex >= Maps.Length) {
			currentMapIndex = 0;
		}

		return currentMapIndex;
	}

	public void SetNextMap (ServerMapConfig map, NetworkConnection sender)
	{
		// The confirmation goes only to the requesting connection, on message type 205, and is
		// sent before either branch runs.
		NetworkServer.SendToClient (sender.connectionId, 205, new ChatMessage () { message = "Changed next map settings", type = ChatMessageType.Announcement });

		// Before the start, the change takes effect at once: network settings, active level and a
		// fresh Competition are replaced, and the current slot is overwritten to match.
		if (!Game.CurrentCompetition.hasStarted) {
			var networkManager = (MyNetworkManager)NetworkManager.singleton;
			networkManager.ChangeCompetitionSettings (map.Level, (int)map.DayTime, (int)map.GameMode, (int)map.Season, map.TimeLimit, MaxPlayers, Password);
			Configure.Instance.ActiveLevel = map.Level;
			Game.CurrentCompetition = new Competition (map.Level, map.DayTime, map.GameMode, map.Season, map.TimeLimit, false);

			Maps [currentMapIndex] = map;
		} else {
			// Once started, only the following slot is replaced, wrapping like GetNextMap; with
			// three maps and current index 2, slot 0 is written.
			var nextMapIndex = currentMapIndex + 1;
			if (nextMapIndex >= Maps.Length) {
				nextMapIndex = 0;
			}

			Maps [nextMapIndex] = map;
		}
	}

	public struct ServerMapConfig
	{
		public string Level;
		public CompetitionType GameMode;
		public int TimeLimit;
		public Season Season;
		public TimeOfDay DayTime;
	}

	public void Load ()
	{
        INIParser config = new INIParser();

		var configFile = "server.cfg";

		// If any exception occurs, configFile stays server.cfg; only the first -configure that has a value
		// after it is used.
		try {
            var arguments = System.Environment.GetCommandLineArgs();
            Debug.Log(String.Join(" ", arguments));
			for (var i = 0; i < arguments.Length; i++) {
				if (arguments[i] == "-configure" && i + 1 < arguments.Length) {
					configFile = arguments[i + 1];
					break;
				}
			}
		} catch (Exception) {
		}

		var currentDir = Directory.GetCurrentDirectory ();
		var configPath = Path.Combine (currentDir, configFile);
		if (File.Exists (configPath)) {
			config.Open (configPath);
		} else {
			// With neither a file nor a resource, the method returns early, leaving the current
			// values, normally the constructor defaults.
			var configRes = Resources.Load<TextAsset> ("server");
			if (!configRes) {
				return;
			}
		    config.Open(configRes);
		}
		// Keys missing from the section keep the defaults passed to ReadValue. Port is read both
		// here and into LobbyManager.DEFAULT_PORT, so both get the same value.
		if (config.IsSectionExists ("Server")) {
			Name = config.ReadValue ("Server", "Name", "Icelakes Server");
			MaxPlayers = config.ReadValue ("Server", "MaxPlayers", 32);
			Port = config.ReadValue ("Server", "Port", LobbyManager.DEFAULT_PORT);
			Password = config.ReadValue ("Server", "Password", string.Empty);
			AdminPassword = config.ReadValue ("Server", "AdminPassword", "admin");

			LobbyManager.DEFAULT_PORT = config.ReadValue ("Server", "Port", LobbyManager.DEFAULT_PORT);
			LobbyManager.OUT_PORT = config.ReadValue ("Server", "OutPort", LobbyManager.OUT_PORT);

			((MyNetworkManager)NetworkManager.singleton).ShowNotifications = config.ReadValue ("Server", "FishNotifications", false);
			Configure.Instance.FishFights = config.ReadValue ("Server", "FishFight", true);
		}

		// Sections must be numbered without gaps from Map1; the loop stops at the first missing
		// one, so Map1, Map2 and Map4 load two maps.
		var mapSection = "Map1";
		var mapNumber = 1;
		var mapsList = new System.Collections.Generic.List<ServerMapConfig> ();
		while (config.IsSectionExists (mapSection)) {
			var map = new ServerMapConfig ();
			map.Level = config.ReadValue (mapSection, "Level", DEFAULT_LEVEL);
			// A level that is not in the build is replaced with DEFAULT_LEVEL instead of being
			// dropped.
			if (!Application.CanStreamedLevelBeLoaded (map.Level)) {
				map.Level = DEFAULT_LEVEL;
			}
			map.GameMode = config.ReadValue (mapSection, "GameMode", CompetitionType.Total_Weight);
			map.TimeLimit = config.ReadValue (mapSection, "TimeLimit", 30);
			map.Season = config.ReadValue (mapSection, "Season", Season.Winter);
			map.DayTime = config.ReadValue (mapSection, "DayTime", TimeOfDay.Evening);
			mapsList.Add (map);
			mapNumber++;
			mapSection = "Map" + mapNumber;
		}
		// With no map sections, Maps keeps its previous array.
		if (mapsList.Count > 0) {
			ClearMaps ();
			Maps = mapsList.ToArray ();
		}
	}

	public void ClearMaps ()
	{
		Maps = null;
	}
}
