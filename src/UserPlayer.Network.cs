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

    // The weaver's senders of the commands and client RPCs: each hands its call to the networking, which sends it to the
    // server (a command from a remote client's own player) or to the clients' copies (an RPC on the server), and runs it
    // here where UNet would (host or server).
    public void CallCmd_ChangeMyName(string newName) { if (!SendCommand("Cmd_ChangeMyName", newName)) Cmd_ChangeMyName(newName); }
    public void CallRpc_ChangeMyname(string newName) { if (SendRpc("Rpc_ChangeMyname", newName)) Rpc_ChangeMyname(newName); }
    public void CallCmd_SyncDrill(int drillIndex) { if (!SendCommand("Cmd_SyncDrill", drillIndex)) Cmd_SyncDrill(drillIndex); }
    public void CallCmd_SyncPosition(Vector3 pos) { if (!SendCommand("Cmd_SyncPosition", pos)) Cmd_SyncPosition(pos); }
    public void CallRpc_SyncPosition(Vector3 pos) { if (SendRpc("Rpc_SyncPosition", pos)) Rpc_SyncPosition(pos); }
    public void CallCmd_SyncDestination(Vector3 newPos) { if (!SendCommand("Cmd_SyncDestination", newPos)) Cmd_SyncDestination(newPos); }
    public void CallRpc_SyncDestination(Vector3 newPos) { if (SendRpc("Rpc_SyncDestination", newPos)) Rpc_SyncDestination(newPos); }
    public void CallCmd_Jump() { if (!SendCommand("Cmd_Jump")) Cmd_Jump(); }
    public void CallRpc_Jump() { if (SendRpc("Rpc_Jump")) Rpc_Jump(); }
    public void CallCmd_Drill() { if (!SendCommand("Cmd_Drill")) Cmd_Drill(); }
    public void CallRpc_Drill() { if (SendRpc("Rpc_Drill")) Rpc_Drill(); }
    public void CallCmd_ExitFishing() { if (!SendCommand("Cmd_ExitFishing")) Cmd_ExitFishing(); }
    public void CallRpc_ExitFishing() { if (SendRpc("Rpc_ExitFishing")) Rpc_ExitFishing(); }
    public void CallCmd_ClearFishList() { if (!SendCommand("Cmd_ClearFishList")) Cmd_ClearFishList(); }
}
