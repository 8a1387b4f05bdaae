/*
 * Holds player names and one integer fishing flag.
 */
using UnityEngine.Networking;

public class SyncFishingStateMessage : MessageBase
{
    public string[] playerNames;
    public int playerFishingFlag;
}
