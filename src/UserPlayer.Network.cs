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
    public byte NetworkhatIndex { get { return hatIndex; } set { hatIndex = value; } }
    [SyncVar]
    public string colorHex;
    public string NetworkcolorHex { get { return colorHex; } set { colorHex = value; } }
    [SyncVar]
    public bool dedicated;
    public bool Networkdedicated { get { return dedicated; } set { dedicated = value; } }

    /// <summary>
    /// Used for syncing which drill the player has.
    /// </summary>
    [SyncVar(hook = "SetMultiplayerDrill")]
    private int syncDrillIndex;
    public int NetworksyncDrillIndex { get { return syncDrillIndex; } set { SetMultiplayerDrill(value); syncDrillIndex = value; } }

    /// <summary>
    /// True, if the player is user's own player.
    /// </summary>
    private bool iAmLocal;

    // Senders of the commands and client RPCs. Nothing is woven here: each runs its method where it is called.
    public void CallCmd_ChangeMyName(string newName) { Cmd_ChangeMyName(newName); }
    public void CallRpc_ChangeMyname(string newName) { Rpc_ChangeMyname(newName); }
    public void CallCmd_SyncDrill(int drillIndex) { Cmd_SyncDrill(drillIndex); }
    public void CallCmd_SyncPosition(Vector3 pos) { Cmd_SyncPosition(pos); }
    public void CallRpc_SyncPosition(Vector3 pos) { Rpc_SyncPosition(pos); }
    public void CallCmd_SyncDestination(Vector3 newPos) { Cmd_SyncDestination(newPos); }
    public void CallRpc_SyncDestination(Vector3 newPos) { Rpc_SyncDestination(newPos); }
    public void CallCmd_Jump() { Cmd_Jump(); }
    public void CallRpc_Jump() { Rpc_Jump(); }
    public void CallCmd_Drill() { Cmd_Drill(); }
    public void CallRpc_Drill() { Rpc_Drill(); }
    public void CallCmd_ExitFishing() { Cmd_ExitFishing(); }
    public void CallRpc_ExitFishing() { Rpc_ExitFishing(); }
    public void CallCmd_ClearFishList() { Cmd_ClearFishList(); }
}
