/*
 * Networked player record that survives scene loads under the screen manager and adds itself to
 * the network manager's player list on Start and removes itself on destroy. Its name, ID, ready
 * flags, dedicated flag and fish-fights setting are synced from server to clients; clients change
 * them through commands, and each CallCmd_ wrapper sends the command or runs it locally when
 * SendCommand returns false. When the local player starts, it publishes its name, announces itself
 * in chat and listens for scene-replacement messages from the server. On a dedicated server the
 * local player reports itself ready in both ready getters.
 */
using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using NetworkSystem = UnityEngine.Networking.NetworkSystem;

public class OnlinePlayerManager : NetworkBehaviour
{
    public Text chatWindow;

    private MyNetworkManager networkManager;

    public UserPlayer localPlayer;

    [SyncVar]
    public ulong myID;
    public ulong NetworkmyID { get { return myID; } set { myID = value; } }

    [SyncVar(hook = "Hook_NameChange")]
    public string Name;
    private bool nameHookGuard;
    /// <summary>
    /// The guard stops the hook, which sets NetworkName again, from recursing; the hook runs once
    /// before the field is assigned.
    /// </summary>
    public string NetworkName { get { return Name; } set { if (!nameHookGuard) { nameHookGuard = true; Hook_NameChange(value); nameHookGuard = false; } Name = value; } }

    [SyncVar]
    bool lobbyReady;
    public bool NetworklobbyReady { get { return lobbyReady; } set { lobbyReady = value; } }

    [SyncVar]
    public bool dedicated = false;
    public bool Networkdedicated { get { return dedicated; } set { dedicated = value; } }

    [SyncVar]
    public bool fishFights = false;
    public bool NetworkfishFights { get { return fishFights; } set { fishFights = value; } }

    [SyncVar]
    bool isReady = false;
    public bool NetworkisReady { get { return isReady; } set { isReady = value; } }

    public bool IsAdmin
    {
        get;
        set;
    }

    public bool LobbyReady
    {
        get
        {
            // On a dedicated server the local player is always reported lobby-ready, and the
            // getter writes that into the synced field.
            if (isLocalPlayer && Configure.Instance.Dedicated)
                NetworklobbyReady = true;
            return lobbyReady;
        }
    }

    public bool IsReady
    {
        get
        {
            if (isLocalPlayer && Configure.Instance.Dedicated)
                NetworkisReady = true;
            return isReady;
        }
        // Setting doesn't change the value directly; it goes through the command, so the getter
        // shows the new value once the synced field is updated.
        set
        {
            if (gameObject)
                CallCmd_SetReadyState(value);
        }
    }

    void OnDestroy()
    {
        networkManager.RemoveFromPlayerList(this); // on a client too, where the server destroyed the copy of a player who left
        if (NetworkServer.active)
        {
            Debug.LogWarning("OnlinePlayerManager " + Name + " destroyed!");
        }
    }

    public void CallCmd_SetReadyState(bool value) { if (!SendCommand("Cmd_SetReadyState", value)) Cmd_SetReadyState(value); }

    [Command]
    void Cmd_SetReadyState(bool value)
    {
        if (gameObject)
            NetworkisReady = value;
    }

    public void SetLobbyReady(bool ready)
    {
        // Only while connected: sets the synced flag by command and also sends a
        // LOBBY_PLAYER_READY message carrying this object's network ID, e.g. netId 7 with ready
        // true.
        if (networkManager.client != null && networkManager.client.isConnected)
        {

            CallCmd_SetLobbyReady(ready);
            LobbyReadyMessage message = new LobbyReadyMessage { playerNetID = this.netId.Value, ready = ready };
            networkManager.client.Send(NetMessageType.LOBBY_PLAYER_READY, message);
        }
    }


    public void CallCmd_SetLobbyReady(bool ready) { if (!SendCommand("Cmd_SetLobbyReady", ready)) Cmd_SetLobbyReady(ready); }

    [Command]
    void Cmd_SetLobbyReady(bool ready)
    {
        try
        {
            NetworklobbyReady = ready;
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to set lobbyready for player " + Name + "\n" + ex.StackTrace);
        }
    }

    void Awake()
    {
        IsAdmin = false;
        networkManager = (MyNetworkManager)NetworkManager.singleton;

        // Parenting under the screen manager together with DontDestroyOnLoad keeps the record
        // alive through scene changes.
        transform.parent = ScreenManager.Instance.transform;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        gameObject.name = Name;
        networkManager.AddToPlayerList(this);

        // Only the server copies the fish-fights setting into the synced field, and only in online
        // mode.
        if (Configure.Instance.IsOnline && isServer)
        {
            NetworkfishFights = Configure.Instance.FishFights;
        }
    }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        // Dedicated servers name their player SERVER and others use the user's name; the name is
        // sent to the server by command after the join chat message.
        Networkdedicated = Configure.Instance.Dedicated;

        if (Configure.Instance.Dedicated)
            NetworkName = "SERVER";
        else
            NetworkName = UserPlayerConfigure.UserName;

        networkManager.playerManager = this;
        networkManager.AddGameManager(GetComponent<OnlineGameManager>());

        networkManager.SendChatMessage(Name + " " + Translate.String("#JOINED_GAME"), ChatMessageType.Info_PlayerJoin);

        CallCmd_MyNameChanged(Name);

        // Registers the handler that pushes the scene named in a REPLACE_SCENE string message.
        if (networkManager.client != null)
            networkManager.client.RegisterHandler(NetMessageType.REPLACE_SCENE, MessageHandler_ReplaceScene);
    }

    public void MessageHandler_ReplaceScene(NetworkMessage msg)
    {
        NetworkSystem.StringMessage message = msg.ReadMessage<NetworkSystem.StringMessage>();
        Debug.Log("OnlineReplaceScene to " + message.value + ", !isServer:" + !isServer + ", NetworkManager.singleton.client.isConnected:" + NetworkManager.singleton.client.isConnected);
        ScreenManager.Instance.PushScene(message.value, false, false);
    }

    public void CallCmd_MyNameChanged(string newName) { if (!SendCommand("Cmd_MyNameChanged", newName)) Cmd_MyNameChanged(newName); }

    [Command]
    void Cmd_MyNameChanged(string newName)
    {
        NetworkName = newName;
    }

    [Command]
    void Cmd_SetID(ulong id)
    {
        NetworkmyID = id;
    }

    void Hook_NameChange(string newName)
    {
        NetworkName = newName;
        gameObject.name = Name;
    }

    public void SpawnPlayer(Vector3[] startPosArray)
    {
        // On a dedicated server a second local player is removed first, so player controller ID 1
        // is free for the new one.
        if (Configure.Instance.Dedicated && ClientScene.localPlayers.Count >= 2)
            ClientScene.RemovePlayer(1);

        // Only the first start position is used, so startPosArray needs at least one element; the
        // prefab path ends in the active character index, e.g. index 2 gives
        // Prefabs/Characters/OnlinePlayer2.
        ClientScene.AddPlayer(
            NetworkManager.singleton.client.connection,
            1,
            new PlayerPrefabMessage()
            {
                playerPrefab = "Prefabs/Characters/OnlinePlayer" + Configure.Instance.ActiveCharacterIndex,
                startPos = startPosArray[0],
                name = Name,
                colorHex = Configure.Instance.CharacterColorHex,
                hatIndex = (byte)Configure.Instance.CharacterHatIndex
            });
    }

    private void UNetVersion()
    { }
}
