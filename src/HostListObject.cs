/*
 * Shows one server-list row. SetHost copies received HostData into the row's own host copy through
 * property setters, and each setter also writes its label if one is assigned. Game mode and season
 * arrive as codes and become display text through CompetitionSetup lookups or translation.
 */
using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class HostListObject : MonoBehaviour {

    [SerializeField] private Text hostName;
    [SerializeField] private Text hostMap;
    [SerializeField] private Text gameMode;
    [SerializeField] private Text season;
    [SerializeField] private Text ping;
    [SerializeField] private Text players;
    [SerializeField] private Text time;
    [SerializeField] private Image passwordProtected;

    public Button button;

    /// <summary>
    /// The row's own host copy, which starts with a null name and -1 until SetHost fills it.
    /// </summary>
    public HostData host = new HostData(null, -1);

    public override string ToString() {
        return Name + ", " + Map + ", " + GameMode + ", " + Season + ", " + Ping + ", " + Time + ", " + players.text;
    }

    public void SetHost(HostData host) {
        Name = host.name;
        Map = host.map;
        // A mode code outside the translation table shows an error text instead of throwing.
        if(host.gameMode >= 0 && host.gameMode < CompetitionSetup.Instance.COMPETITION_TRANSLATIONS.Length) {
            this.host.gameMode = host.gameMode;
            GameMode = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[host.gameMode];
        } else {
            GameMode = "ERROR PARSING GAMEMODE";
        }
        int seasonInt;
        // A numeric season indexes SEASONS; any other string becomes a translation key, so
        // "winter" looks up "#SEASON_WINTER".
        if(int.TryParse(host.season, out seasonInt)) {
            Season = CompetitionSetup.Instance.SEASONS[seasonInt];
        } else {
            Season = Translate.String("#SEASON_" + host.season.ToUpper());
        }
        Time = host.time;
        // Ping is copied straight into host, because the Ping setter's label reads host.ping.
        this.host.ping = host.ping;
        Ping = host.ping.ToString();
        players.text = host.players + "/" + host.maxPlayers;
        // The lock icon shows for any non-empty password.
        passwordProtected.enabled = !string.IsNullOrEmpty(host.password);
    }

    public string Name {
        get {
            return host.name;
        }
        set {
            host.name = value;

            if (hostName) {
                hostName.text = host.name;
            }
        }
    }

    public string Map {
        get {
            return host.map;
        }
        set {
            host.map = value;
            if (hostMap) {
                // host.map keeps the ID, while the label shows the map name looked up by that ID.
                hostMap.text = CompetitionSetup.Instance.GetMapByID(host.map).mapName;
            }
        }
    }

    public string GameMode {
        get {
            return CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[host.gameMode];
        }
        set {
            // Only the label is written here; the getter translates host.gameMode on each read.
            if (gameMode) {
                gameMode.text = value;
            }
        }
    }

    public string Season {
        get {
            return host.season;
        }
        set {
            host.season = value;
            if (season) {
                season.text = host.season;
            }
        }
    }

    public string Ping {
        get {
            return host.ping.ToString();
        }
        set {
            host.dayTime = value;
            if (ping) {
                ping.text = host.ping.ToString();
            }
        }
    }

    public string Time {
        get {
            return host.time;
        }
        set {
            host.time = value;
            if (time) {
                time.text = host.time;
            }
        }
    }
}
