using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using NorvaDex;

/// <summary>
/// Network-synced state of the user player.
/// </summary>
public partial class UserPlayer {

    [SyncVar]
    public byte characterIndex;
    [SyncVar]
    public byte hatIndex;
    [SyncVar]
    public string colorHex;
    [SyncVar]
    public bool dedicated;

    /// <summary>
    /// Used for syncing which drill the player has.
    /// </summary>
    [SyncVar(hook = "SetMultiplayerDrill")]
    private int syncDrillIndex;

    /// <summary>
    /// True, if the player is user's own player.
    /// </summary>
    private bool iAmLocal;
}
