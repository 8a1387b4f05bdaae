/*
 * Drives the multiplayer lobby screen: it shows the competition settings and the player list,
 * tracks readiness, and starts the match. It subscribes to the network manager's events in Start
 * and removes them in OnDestroy. Player joins and leaves rebuild the list, and ready changes
 * update the rows. When the host's local player sees every row checked, a five-second countdown
 * runs and then calls OnStartButton. ForceStart then sends the competition setup, as message 201,
 * to every server connection. On a dedicated server, a five-minute countdown begins as soon as
 * anyone is present. A dedicated server can cut it short when all players are ready.
 */
using UnityEngine;
using UnityEngine.Networking;
using NetworkSystem = UnityEngine.Networking.NetworkSystem;
using System.Collections;
using NorvaDex;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class OnlineLobby : GameScreen
{
    public static OnlineLobby Instance { get; private set; }
    /// <summary>
    /// True from Awake until OnDestroy; ForceStart does nothing while it is false.
    /// </summary>
    public static bool InLobby { get; private set; }

    [SerializeField]
    GameObject playerListPrefab;

    [SerializeField]
    Transform playerListContent;
    [SerializeField]
    Text playersListCounter;

    [Space(10)]
    [SerializeField]
    Button btnStart;

    [SerializeField]
    Button changeMapButton;

    [SerializeField]
    LoadLevelMap mapLoader;

    [SerializeField]
    Text label_MapName;

    [SerializeField]
    Text label_GameMode;

    [SerializeField]
    Text label_BoutTime;

    [SerializeField]
    Text label_TimeOfDay, label_Season;

    [SerializeField]
    Text label_FishFights;

    MyNetworkManager networkManager;

    OnlinePlayerManager localPlayer;
    /// <summary>
    /// Found lazily by searching all OnlinePlayerManager objects for the one with isLocalPlayer,
    /// then cached. It returns null if none exists yet, and the search is retried on the next
    /// access.
    /// </summary>
    public OnlinePlayerManager LocalPlayer
    {
        get
        {
            if (localPlayer == null)
            {
                foreach (var player in FindObjectsOfType<OnlinePlayerManager>())
                {
                    if (player.isLocalPlayer)
                    {
                        localPlayer = player;
                        break;
                    }
                }
            }

            return localPlayer;
        }
        private set
        {
            localPlayer = value;
        }
    }

    /// <summary>
    /// Counts down in Update; each time it reaches zero on a client, it resets to 5 s and message
    /// type 203 is sent.
    /// </summary>
    float checkIfRoundStartedTimer = 5.0f;

    public void Awake()
    {
        InLobby = true;
        Instance = this;
        networkManager = (MyNetworkManager)NetworkManager.singleton;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Rebuilds the list on every enable, because changes made while the object was inactive
        // were ignored by RefreshPlayersList.
        RefreshPlayersList(null);
    }

    public override void Start()
    {
        RefreshCompetition();

        base.Start();

        StartCoroutine(WaitForClient());

        btnStart.transform.GetComponentInChildren<Text>().text = Translate.String("#READY");

        // Only the server may change the map; Update shows the button again if this instance
        // becomes the server.
        if (!NetworkServer.active)
        {
            changeMapButton.gameObject.SetActive(false);
        }

        // Each subscription has a matching removal in OnDestroy; without it, the network manager
        // would keep calling into a destroyed lobby.
        networkManager.onCompetitionSetup += CompetitionChanged;
        networkManager.onPlayerJoined += RefreshPlayersList;
        networkManager.onPlayerLeft += RefreshPlayersList;
        networkManager.onLobbyStateChange += PlayerStateChanged;
    }

    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    public override void Update()
    {
        base.Update();
        // Reveals the start and map buttons as soon as a server is active and the start button is
        // hidden.
        if (!btnStart.gameObject.activeSelf && NetworkServer.active)
        {
            btnStart.gameObject.SetActive(true);
            changeMapButton.gameObject.SetActive(true);
        }

        if (!NetworkServer.active && checkIfRoundStartedTimer <= 0)
        {
            checkIfRoundStartedTimer = 5.0f;
            NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();

            if (NetworkManager.singleton.client != null && NetworkManager.singleton.client.isConnected)
            {
                NetworkManager.singleton.client.Send(203, msg);
            }
        }

        checkIfRoundStartedTimer -= Time.deltaTime;
    }

    void OnDestroy()
    {
        InLobby = false;
        Instance = null;
        networkManager.onCompetitionSetup -= CompetitionChanged;
        networkManager.onPlayerJoined -= RefreshPlayersList;
        networkManager.onPlayerLeft -= RefreshPlayersList;
        networkManager.onLobbyStateChange -= PlayerStateChanged;
    }

    public void ShowMapDetails()
    {
        var mapId = Configure.Instance.ActiveLevel;

        if (string.IsNullOrEmpty(mapId))
        {
            return;
        }

        int competitionType = (int)Game.CurrentCompetition.competitionType;
        int time = Game.CurrentCompetition.competitionTime;

        PopupMapInfo popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo",
                                                                    string.Empty,
                                                                    string.Empty,
                                                                    string.Empty);

        // The bout time is passed as 0 when the competition type's integer value is 1.
        popup.Initialize(mapId, (competitionType != 1) ? time : 0);
    }

    void CompetitionChanged(CompetitionSetupMessage msg)
    {
        Configure.Instance.ActiveLevel = msg.level;

        RefreshCompetition(msg.competitionTime, msg.competitionType, msg.level, msg.season, msg.timeOfDay, msg.maxPlayers, msg.fishFights);
        networkManager.RefreshBroadcast();

        var playerlist = networkManager.PlayerList;

        // Shows the current count against the host's capacity, for example "3/8".
        playersListCounter.text = playerlist.Length + "/" + networkManager.host.maxPlayers;
    }

    void RefreshCompetition()
    {
        // Runs only on the host and only once its own client is connected; pure clients get their
        // labels from CompetitionChanged instead.
        if (!NetworkServer.active || !networkManager.client.isConnected)
            return;

        HostData host = networkManager.host;

        if (host.gameMode == (int)CompetitionType.Free)
            label_BoutTime.text = "-";
        else
            label_BoutTime.text = host.time + " " + Translate.String("#MINUTES");

        label_GameMode.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[host.gameMode];
        label_MapName.text = CompetitionSetup.Instance.GetMapByID(host.map).mapName;

        int idValue = -1;
        // Season and time of day are stored as strings. A numeric value such as "2" is looked up
        // in the table, here SEASONS[2]; any other text is shown as it is.
        if (int.TryParse(host.season, out idValue))
        {
            label_Season.text = CompetitionSetup.Instance.SEASONS[idValue];
        }
        else
        {
            label_Season.text = host.season;
        }

        if (int.TryParse(host.dayTime, out idValue))
        {
            label_TimeOfDay.text = CompetitionSetup.Instance.DAY_TIME[idValue];
        }
        else
        {
            label_TimeOfDay.text = host.dayTime;
        }

        label_FishFights.text = Translate.String(networkManager.playerManager.fishFights ? "#ON_PROPER" : "#OFF_PROPER");

        mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);
    }

    /// <summary>
    /// Besides the labels, this writes the bout time and type into Game.CurrentCompetition, sets
    /// the host's player limit, and makes the map the active level. The lobby state then matches
    /// what the message described.
    /// </summary>
    void RefreshCompetition(int boutTime, CompetitionType gameMode, string mapID, Season season, TimeOfDay timeOfDay, int maxPlayers, bool fishFights)
    {
        if (gameMode == CompetitionType.Free)
            label_BoutTime.text = "-";
        else
            label_BoutTime.text = boutTime + " " + Translate.String("#MINUTES");

        label_GameMode.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)gameMode];
        label_MapName.text = CompetitionSetup.Instance.GetMapByID(mapID).mapName;
        label_Season.text = CompetitionSetup.Instance.SEASONS[(int)season];
        label_TimeOfDay.text = CompetitionSetup.Instance.DAY_TIME[(int)timeOfDay].ToString();
        label_FishFights.text = Translate.String(fishFights ? "#ON_PROPER" : "#OFF_PROPER");

        Game.CurrentCompetition.competitionTime = boutTime;
        Game.CurrentCompetition.competitionType = gameMode;
        networkManager.host.maxPlayers = maxPlayers;

        var playerlist = networkManager.PlayerList;

        playersListCounter.text = playerlist.Length + "/" + networkManager.host.maxPlayers;

        Configure.Instance.ActiveLevel = mapID;
        mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);
    }

    Coroutine refreshPlayers;

    void RefreshPlayersList(OnlinePlayerManager player)
    {
        // While inactive, the list is not touched; OnEnable rebuilds it later.
        if (!gameObject.activeInHierarchy)
            return;

        var len = playerListContent.childCount;
        // Destroy only takes effect at the end of the frame, so childCount and GetChild(i) stay
        // valid for the whole loop.
        for (int i = 0; i < len; i++)
        {
            var chld = playerListContent.GetChild(i);
            Destroy(chld.gameObject);
        }

        // Any earlier rebuild is stopped first, so two coroutines never add rows for the same
        // players.
        if (refreshPlayers != null)
            StopCoroutine(refreshPlayers);
        refreshPlayers = StartCoroutine(RefreshPlayersCoroutine());
    }

    IEnumerator RefreshPlayersCoroutine()
    {
        var playerlist = networkManager.PlayerList;

        for (int i = 0; i < playerlist.Length; i++)
        {
            if (playerlist[i] == null)
            {
                Debug.Log("playerlist[" + i + "] is null, length:" + playerlist.Length);
                continue;
            }

            var go = Instantiate(playerListPrefab);
            go.transform.SetParent(playerListContent, false);

            // The row is created before the player's name arrives, and this loop waits one frame
            // at a time until the name is set.
            while (string.IsNullOrEmpty(playerlist[i].Name))
            {
                yield return null;
            }

            LobbyPlayerLabel label = go.GetComponent<LobbyPlayerLabel>();

            if (!label)
                label = go.AddComponent<LobbyPlayerLabel>();

            label.playerNetID = playerlist[i].netId.Value;

            label.Label = playerlist[i].Name;
            label.Checked = playerlist[i].LobbyReady;

            // A player who is not ready cancels a running countdown on a non-dedicated host.
            if (LocalPlayer && LocalPlayer.isServer && !playerlist[i].LobbyReady && countDown != null && !Configure.Instance.Dedicated)
            {
                StopCoroutine(countDown);
                countDown = null;
            }
        }

        playersListCounter.text = playerlist.Length + "/" + networkManager.host.maxPlayers;

        // A dedicated server stops its countdown when the list empties and starts the five-minute
        // countdown when the first player appears.
        if (Configure.Instance.Dedicated)
        {
            if (playerlist.Length == 0 && countDown != null)
            {
                StopCoroutine(countDown);
                countDown = null;
            }
            else if (playerlist.Length > 0 && countDown == null)
            {
                countDown = StartCoroutine(DedicatedLongCountDown());
            }
        }

    }

    IEnumerator WaitForClient()
    {
        // Polls every frame until the client exists and is connected, since the lobby can open
        // before the connection completes.
        while (NetworkManager.singleton.client == null || !NetworkManager.singleton.client.isConnected)
        {
            yield return null;
        }

        if (NetworkServer.active)
        {
        }
        else
        {
            btnStart.onClick.RemoveAllListeners();
            // On pure clients, the button only toggles the local player's ready flag; starting the
            // match is left to the server.
            btnStart.onClick.AddListener(() =>
            {
                LocalPlayer.SetLobbyReady(!LocalPlayer.LobbyReady);
            });

            // Request competition settings
            NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();
            // Message type 212 asks the server for the competition settings, which arrive through
            // onCompetitionSetup.
            NetworkManager.singleton.client.Send(212, msg);
        }
    }

    void PlayerStateChanged(uint playerNetID, bool ready)
    {
        // Starts true and is cleared by any unchecked row, so an empty list counts as all ready.
        bool allReady = true;

        for (int i = 0; i < playerListContent.childCount; i++)
        {
            LobbyPlayerLabel label = playerListContent.GetChild(i).GetComponent<LobbyPlayerLabel>();
            if (label.playerNetID == playerNetID)
            {
                label.Checked = ready;
            }

            if (!label.Checked)
                allReady = false;
        }

        if (LocalPlayer && LocalPlayer.isServer)
        {
            if (allReady)
            {
                if (countDown != null)
                {
                    // If the dedicated five-minute countdown is running, it is replaced by the
                    // short one. If a short countdown is already running, it is left alone.
                    if (dedicatedLongCountDown)
                    {
                        dedicatedLongCountDown = false;
                        StopCoroutine(countDown);
                        countDown = StartCoroutine(StartCountDown());
                    }
                }
                else
                {
                    countDown = StartCoroutine(StartCountDown());
                }
            }
            else
            {
                // On a dedicated server, a countdown keeps going even when not everyone is ready.
                if (countDown != null && !Configure.Instance.Dedicated)
                {
                    StopCoroutine(countDown);
                    countDown = null;
                }
            }
        }
    }

    Coroutine countDown;
    WaitForSeconds wait = new WaitForSeconds(1.0f);
    bool dedicatedLongCountDown = false;
    /// <summary>
    /// Announces 5, 4, 3, 2, 1 one second apart, then calls OnStartButton.
    /// </summary>
    IEnumerator StartCountDown()
    {
        var counter = 5;
        while (counter > 0)
        {
            networkManager.SendChatMessage("#STARTING_IN;" + counter, ChatMessageType.Announcement);
            --counter;
            yield return wait;
        }
        OnStartButton();
    }

    /// <summary>
    /// Runs 300 one-second steps and announces whole minutes when the remaining count is a multiple
    /// of 60. That gives 5 at the start and down to 1 at 60 s, before handing over to the
    /// five-second countdown.
    /// </summary>
    IEnumerator DedicatedLongCountDown()
    {
        dedicatedLongCountDown = true;

        var counter = 300;
        while (counter > 0)
        {
            if (counter % 60 == 0)
            {
                networkManager.SendChatMessage((counter / 60) + ";#STARTING_IN_MINUTES", ChatMessageType.Announcement);
            }
            --counter;
            yield return wait;
        }

        dedicatedLongCountDown = false;
        countDown = StartCoroutine(StartCountDown());
    }

    public void ChangeMap()
    {
        var screenName = "Mobile_SingleGameSettings";
        ScreenManager.Instance.PushScene(screenName, false);
    }

    public void OnStartButton()
    {
        if (NetworkServer.active)
        {
            // A dedicated server, or a host that is already ready, starts at once. Otherwise the
            // first press marks the host ready and relabels the button, so the next press starts.
            if (Configure.Instance.Dedicated || LocalPlayer.LobbyReady)
            {
                // Start the game
                ForceStart();
            }
            else
            {
                localPlayer.SetLobbyReady(!localPlayer.LobbyReady);
                btnStart.transform.GetComponentInChildren<Text>().text = Translate.String("#START");
            }
        }
    }

    public void ForceStart()
    {
        // Guards against a second start after the lobby has been destroyed.
        if( ! InLobby )
        {
            return;
        }

        if(Configure.Instance.Dedicated || NetworkServer.active)
        {
            LevelScene.HasStarted = true;

            // Send a message with game settings
            CompetitionSetupMessage setupMsg = new CompetitionSetupMessage()
            {
              level = Game.CurrentCompetition.mapInfo.mapId,
              timeOfDay = Game.CurrentCompetition.timeOfDay,
              competitionType = Game.CurrentCompetition.competitionType,
              season = Game.CurrentCompetition.season,
              competitionTime = Game.CurrentCompetition.competitionTime,
              maxPlayers = networkManager.host.maxPlayers,
              fishFights = Configure.Instance.FishFights
            };

            // Each connection is marked not ready before it receives message 201 with the setup. A
            // failure on one connection is logged and the loop carries on with the rest.
            for (int i = 0; i < NetworkServer.connections.Count; i++)
            {
                try
                {
                    NetworkServer.connections[i].isReady = false;
                    NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, 201, setupMsg);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Failed to send to connection " + NetworkServer.connections[i]);
                    Debug.LogError(" - " + e.StackTrace);
                }
            }
        }
    }

    public override void OnBackButton()
    {
        var popup =
            NorvaDex.ScreenManager.Instance.PushPopup("PopupOkCancel",
                                                       "#POPUP_TITLE_LEAVE_LOBBY",
                                                       "#POPUP_LEAVE_LOBBY",
                                                       String.Empty);

        popup.OnClose += (ok) =>
        {
            if (ok)
            {
                // The host stops both server and client; a pure client disconnects and stops its
                // client. Either way, the main menu is loaded afterwards.
                if (NetworkServer.active)
                {
                    NetworkManager.singleton.StopHost();
                }
                else
                {
                    NetworkManager.singleton.client.Disconnect();
                    NetworkManager.singleton.StopClient();
                }
                ScreenManager.Instance.ReplaceScene("MainMenuScene");
            }
        };
    }
}
