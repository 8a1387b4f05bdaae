/*
 * Sends a player's prefab name, start position, display name, colour hex string and hat index;
 * Deserialize reads them in the same order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerPrefabMessage : MessageBase
{
    public string playerPrefab;
    public Vector3 startPos;
    public string name;
    public string colorHex;
    public byte hatIndex;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(playerPrefab);
        writer.Write(startPos);
        writer.Write(name);
        writer.Write(colorHex);
        // The byte hat index travels as a packed uint and is cast back to byte, so every value
        // from 0 to 255 round-trips.
        writer.WritePackedUInt32(hatIndex);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playerPrefab = reader.ReadString();
        startPos = reader.ReadVector3();
        name = reader.ReadString();
        colorHex = reader.ReadString();
        hatIndex = (byte)reader.ReadPackedUInt32();
    }
}
