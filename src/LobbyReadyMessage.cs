/*
 * Tells whether the player with playerNetID is ready, sending the packed ID and then the flag,
 * read back in that order.
 */
using UnityEngine.Networking;

public class LobbyReadyMessage : MessageBase
{
    public uint playerNetID;
    public bool ready;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(playerNetID);
        writer.Write(ready);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playerNetID = reader.ReadPackedUInt32();
        ready = reader.ReadBoolean();
    }
}
