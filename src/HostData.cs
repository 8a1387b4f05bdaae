using System;
using UnityEngine;

[System.Serializable]
public struct HostData
{
    public string ip;
    public string name;
    public string map;
    public int gameMode;
    public string season;
    public string dayTime;
    public int players;
    public int maxPlayers;
    public string time;
    public string password;
    public int port;
    public int ping;
    public int version;
    public ulong id;


    /// <summary>
    /// Both arguments are stored, text fields become empty rather than null, and numeric fields
    /// become zero.
    /// </summary>
    public HostData(string ip, int port)
    {
        this.port = port;
        this.ip = ip;
        name = map = season = dayTime = time = password = string.Empty;
        gameMode = players = maxPlayers = ping = version = 0;
        id = 0;
    }

    public override string ToString()
    {
        // A non-empty password is written only as the result of Extensions.ToHash, so FromString
        // reads that value back into password.
        string hash = string.IsNullOrEmpty(password) ? string.Empty : Extensions.ToHash(password);

        string timeText;

        if (gameMode == 1)
        {
            timeText = "-";
        }
        else
        {
            // The cast to int comes before dividing by 60, so a timeLeft of 125.7 gives 2 and the
            // text "2/" plus time.
            timeText = LevelScene.HasStarted ? ((int)Game.CurrentCompetition.timeLeft / 60) + "/" + time : time;
        }

        // The fields are joined by colons in the same order as the indexes FromString reads, 0 to
        // 12. The trailing colon makes Split return one more, empty, part, which is ignored.
        return string.Format("{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}:{9}:{10}:{11}:{12}:",
            ip, name, map, gameMode, season, dayTime, players, maxPlayers, timeText, port, id, hash, version);
    }

    public string ToStringExtended()
    {
        // Unlike ToString, this leaves out password and ping, and shows time without the
        // remaining-minutes prefix.
        return string.Format("ip:{0}\nname:{1}\nmap:{2}\ngameMode:{3}\nseason:{4}\ndayTime:{5}\nplayers:{6}\nmaxPlayers:{7}\ntime:{8}\nport:{9}\nid:{10}\nversion:{11}",
            ip, name, map, gameMode, season, dayTime, players, maxPlayers, time, port, id, version);
    }

    public static HostData FromString(string host)
    {
        // The default struct is used, so fields missing from a short string stay null or 0 instead
        // of empty.
        HostData ret = new HostData();
        string[] parts = host.Split(':');

        if (parts.Length > 0)
        {
            ret.ip = parts[0];
        }

        if (parts.Length > 1)
        {
            ret.name = parts[1];
        }

        if (parts.Length > 2)
        {
            ret.map = parts[2];
        }

        if (parts.Length > 3)
        {
            // Convert.ToInt32 throws on non-numeric text here, and for players, maxPlayers and
            // port.
            ret.gameMode = Convert.ToInt32(parts[3]);
        }

        if (parts.Length > 4)
        {
            ret.season = parts[4];
        }

        if (parts.Length > 5)
        {
            ret.dayTime = parts[5];
        }

        if (parts.Length > 6)
        {
            ret.players = Convert.ToInt32(parts[6]);
        }

        if (parts.Length > 7)
        {
            ret.maxPlayers = Convert.ToInt32(parts[7]);
        }

        if (parts.Length > 8)
        {
            ret.time = parts[8];
        }

        if (parts.Length > 9)
        {
            ret.port = Convert.ToInt32(parts[9]);
        }

        if (parts.Length > 10)
        {
            ret.id = (ulong)Convert.ToInt64(parts[10]);
        }

        if (parts.Length > 11)
        {
            // This part can end a line of text, so carriage returns and newlines are trimmed off
            // it.
            ret.password = parts[11].Trim('\n', '\r');
        }

        if (parts.Length > 12)
        {
            int version = -1;
            // TryParse leaves version at 0 when the text is not a number, so this part never
            // throws.
            if (int.TryParse(parts[12], out version))
            {
                ret.version = version;
            }
        }

        return ret;
    }
}
