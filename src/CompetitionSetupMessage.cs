/*
 * Carries the competition setup (level, time of day, type, season, duration, started flag, player
 * cap, fish fights) over UNET; Deserialize must read the fields in exactly the order Serialize
 * writes them, or every later field is misread.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CompetitionSetupMessage : MessageBase
{
    public string level;
    public TimeOfDay timeOfDay;
    public CompetitionType competitionType;
    public Season season;
    public int competitionTime;
    public bool hasStarted;
    public int maxPlayers;
    public bool fishFights;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(level);
        writer.Write((int)timeOfDay);
        writer.Write((int)competitionType);
        writer.Write((int)season);
        // Durations and counts go out as packed uints, so small values take few bytes; the int to
        // uint and back casts still return a negative value unchanged.
        writer.WritePackedUInt32((uint)competitionTime);
        writer.Write(hasStarted);
        writer.WritePackedUInt32((uint)maxPlayers);
        writer.Write(fishFights);
    }

    public override void Deserialize(NetworkReader reader)
    {
        level = reader.ReadString();
        timeOfDay = (TimeOfDay)reader.ReadInt32();
        competitionType = (CompetitionType)reader.ReadInt32();
        season = (Season)reader.ReadInt32();
        competitionTime = (int)reader.ReadPackedUInt32();
        hasStarted = reader.ReadBoolean();
        maxPlayers = (int)reader.ReadPackedUInt32();
        fishFights = reader.ReadBoolean();
    }
}
