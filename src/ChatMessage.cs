/*
 * Carries a chat line's sender, text and type over UNET; Deserialize reads the fields in the same
 * order Serialize writes them, with type sent as an int.
 */
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;

public class ChatMessage : MessageBase
{
    public string sender;
    public string message;
    public ChatMessageType type;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(sender);
        writer.Write(message);
        writer.Write((int)type);
    }

    public override void Deserialize(NetworkReader reader)
    {
        sender = reader.ReadString();
        message = reader.ReadString();
        type = (ChatMessageType)reader.ReadInt32();
    }
}
