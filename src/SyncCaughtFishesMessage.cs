/*
 * Holds arrays of caught fish types, sizes and player names.
 */
using UnityEngine.Networking;

public class SyncCaughtFishesMessage : MessageBase
{
    public int[] types;
    public float[] sizes;
    public string[] playerNames;
}
