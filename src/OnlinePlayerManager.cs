using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class OnlinePlayerManager : NetworkBehaviour
{
    public Text chatWindow;

    private MyNetworkManager networkManager;

    public UserPlayer localPlayer;

    [SyncVar]
    public ulong myID;

    [SyncVar(hook = "Hook_NameChange")]
    public string Name;

    [SyncVar]
    bool lobbyReady;

    [SyncVar]
    public bool dedicated = false;

    [SyncVar]
    public bool fishFights = false;

    [SyncVar]
    bool isReady = false;

    public bool IsAdmin
    {
        get;
        set;
    }

    public bool LobbyReady
    {
        get
        {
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
        set
        {
            if (gameObject)
                CallCmd_SetReadyState(value);
        }
    }

    void OnDestroy()
    {
        if (NetworkServer.active)
        {
            networkManager.RemoveFromPlayerList(this);
            Debug.LogWarning("OnlinePlayerManager " + Name + " destroyed!");
        }
    }

    [Command]
    void Cmd_SetReadyState(bool value)
    {
        if (gameObject)
            NetworkisReady = value;
    }

    public void SetLobbyReady(bool ready)
    {
        if (networkManager.client != null && networkManager.client.isConnected)
        {

            CallCmd_SetLobbyReady(ready);
            LobbyReadyMessage message = new LobbyReadyMessage { playerNetID = this.netId.Value, ready = ready };
            networkManager.client.Send(211, message);
        }
    }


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

        transform.parent = ScreenManager.Instance.transform;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        gameObject.name = Name;
        networkManager.AddToPlayerList(this);

        if (Configure.Instance.IsOnline && isServer)
        {
            NetworkfishFights = Configure.Instance.FishFights;
        }
    }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        Networkdedicated = Configure.Instance.Dedicated;

        if (Configure.Instance.Dedicated)
            NetworkName = "SERVER";
        else
            NetworkName = UserPlayerConfigure.UserName;

        networkManager.playerManager = this;
        networkManager.AddGameManager(GetComponent<OnlineGameManager>());

        networkManager.SendChatMessage(Name + " " + Translate.String("#JOINED_GAME"), ChatMessageType.Info_PlayerJoin);

        CallCmd_MyNameChanged(Name);

        if (networkManager.client != null)
            networkManager.client.RegisterHandler(202, MessageHandler_ReplaceScene);
    }

    public void MessageHandler_ReplaceScene(NetworkMessage msg)
    {
        NetworkSystem.StringMessage message = msg.ReadMessage<NetworkSystem.StringMessage>();
        Debug.Log("OnlineReplaceScene to " + message.value + ", !isServer:" + !isServer + ", NetworkManager.singleton.client.isConnected:" + NetworkManager.singleton.client.isConnected);
        ScreenManager.Instance.PushScene(message.value, false, false);
    }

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
        if (Configure.Instance.Dedicated && ClientScene.localPlayers.Count >= 2)
            ClientScene.RemovePlayer(1);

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
