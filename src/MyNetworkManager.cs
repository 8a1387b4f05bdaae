/*
 * Extends Unity's UNet NetworkManager to run an online lobby and competition session for the host
 * and for joining clients. A joining client, once connected, sends the ToHash form of its password
 * and the version string "1.8.5". The server answers each with an IntegerMessage of 1 or 0, and
 * records the connections that passed the password check; OnServerAddPlayer refuses players from
 * unrecorded connections when the host has a password. After both checks pass, JoinServer adds the
 * player and asks whether a competition is running, which leads either to the lobby scene or to
 * OnGameStarting loading the level. Chat, slash commands, competition settings and in-game sync of
 * caught fish and fishing states travel as messages keyed by ChatMessageType values. Their
 * handlers are registered in OnStartClient, OnStartServer and JoinServer, while RefreshBroadcast
 * keeps the player count, the lobby host data and the LAN discovery broadcast in step.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using NorvaDex;


public class MyNetworkManager : NetworkManager
{
	public delegate void OnlinePlayerEvent (OnlinePlayerManager player);
	/// <summary>
	/// Raised only after the player list has actually changed, so a duplicate add or a repeated
	/// remove raises nothing.
	/// </summary>
	public event OnlinePlayerEvent onPlayerJoined;
	public event OnlinePlayerEvent onPlayerLeft;	
	public delegate void ChatEvent (ChatMessage msg);
	/// <summary>
	/// Static, so it is shared by every instance. Client_ReceiveChat drops incoming chat while no
	/// handler is attached.
	/// </summary>
	public static ChatEvent onChatReceive;
	public delegate void CompetitionEvent (CompetitionSetupMessage msg);
	public CompetitionEvent onCompetitionSetup;
	public delegate void LobbyPlayerReady (uint networkID, bool playerReady);
	/// <summary>
	/// Starts as an empty delegate, so OnClient_LobbyStateChanged can invoke it without a null
	/// check.
	/// </summary>
	public event LobbyPlayerReady onLobbyStateChange = delegate(uint a, bool b) {};
	/// <summary>
	/// Can hold entries whose Unity objects were destroyed; AddToPlayerList and
	/// RemoveFromPlayerList(ulong) drop those before searching.
	/// </summary>
	List<OnlinePlayerManager> playerList = new List<OnlinePlayerManager> ();
	public OnlinePlayerManager playerManager;
	/// <summary>
	/// Returns a new array on each read, so callers cannot change the internal list through it.
	/// </summary>
	public OnlinePlayerManager[] PlayerList { get { return playerList.ToArray (); } }
	public OnlineGameManager gameManager;
	Punchthrough punchthrough;
	/* PARAMETERS FOR THE HOST */
	public HostData host;
	/// <summary>
	/// Data sent in the LAN discovery broadcast; CreateHost and RefreshBroadcast(HostData) give it
	/// the local IP and the default port.
	/// </summary>
	HostData localHost;
	/// <summary>
	/// Cached address; "-" marks that no address was known at the last read.
	/// </summary>
	string ip;

	/* PARAMETERS FOR THE CLIENT */
	public NetworkDiscovery discovery { get; private set; }
    public bool ShowNotifications { get; set; }
    public string clientPassword;

    /// <summary>
    /// Connection that JoinServer adds the player on; remote clients store it in OnConnected, and
    /// the host uses its local client connection.
    /// </summary>
    NetworkConnection myConnection;
    /// <summary>
    /// The password and version replies can arrive in either order, so each reply handler sets its
    /// own flag and whichever completes the pair calls JoinServer.
    /// </summary>
    bool passwordConfirmed = false;
    bool versionConfirmed = false;
    /// <summary>
    /// Server-side set of connection ids that sent the right password; OnServerAddPlayer checks it,
    /// and OnServerConnect clears an id so a reused id never inherits an earlier approval.
    /// </summary>
    HashSet<int> passwordConfirmedConnections = new HashSet<int>();

	WeatherController weatherController;


	public override void OnClientConnect (NetworkConnection conn)
	{
		Debug.Log ("OnClientConnect " + conn);
		base.OnClientConnect (conn);
	}

	/// <summary>
	/// Adds a NetworkMatch component the first time it is read while the base matchMaker field is
	/// null.
	/// </summary>
	public NetworkMatch MatchMaker {
		get {
			if (matchMaker == null) {
                Debug.Log("ADDING NETWORKMATCH TO NETWORKMANAGER");
				matchMaker = gameObject.AddComponent<NetworkMatch> ();
			}
			return matchMaker;
		}
	}

	/// <summary>
	/// While the address is unknown or "-", each read asks punchthrough again, so a value found
	/// later is picked up without any extra call.
	/// </summary>
	public string IP {
		get {
			if (string.IsNullOrEmpty (ip) || ip == "-") {
				if (punchthrough != null) {
					ip = punchthrough.IP;
				} else {
					ip = "-";
				}
			}
			return ip;
		}
		private set { ip = value; }
	}

	public static UnityAction onStopClient;

	void Awake ()
	{
        // Created in Awake so that Start, CreateHost and CreateClient can rely on it being
        // present.
        discovery = gameObject.AddComponent<NetworkDiscovery>();
	}

	void Start ()
	{		
		transform.parent = ScreenManager.Instance.transform;
		// After every competition end, the local player's lobby state goes back to not ready.
		LevelScene.OnCompetitionEnd += delegate() {
			playerManager.SetLobbyReady (false);
		};

		if (punchthrough == null) {
			punchthrough = new Punchthrough ();
			// When punchthrough has no address yet, the onIPFound callback fills IP in later;
			// otherwise the address is copied at once.
			if (string.IsNullOrEmpty (punchthrough.IP)) {
				punchthrough.onIPFound += delegate(string ip) {
					IP = ip;
				};
			} else {
				IP = punchthrough.IP;
			}			
		}
	}

	/// <summary>
	/// Registered for MsgType.Connect in OnStartClient. A host's own client skips the handshake and
	/// joins at once, a remote client starts the password and version checks, and offline play just
	/// adds the player.
	/// </summary>
	void OnConnected (NetworkMessage netMsg)
	{
        Debug.Log("ON CONNECTED, IS ONLINE:"+Configure.Instance.IsOnline);
        if (Configure.Instance.IsOnline == true)
        {
            if (NetworkServer.active)
            {
                JoinServer();
            }
            else
            {
                // Resets both flags so that approvals from an earlier connection cannot let this
                // one skip the checks.
                passwordConfirmed = versionConfirmed = false;
                client.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_PASSWORD, Client_ConfirmPassword);
                client.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_VERSION, Client_ConfirmVersion);
                // The password goes out in its ToHash form, and Server_ConfirmPassword compares it
                // with the hash of the host password. The version string must match the literal in
                // Server_ConfirmVersion exactly.
                client.Send((short)ChatMessageType.Protected_CONFIRM_PASSWORD, new StringMessage(clientPassword.ToHash()));
                client.Send((short)ChatMessageType.Protected_CONFIRM_VERSION, new StringMessage("1.8.5"));
                myConnection = netMsg.conn;
            }
        }
        else
        {
            ClientScene.AddPlayer(client.connection, 0);            
        }
	}

    /// <summary>
    /// Handles the server's password reply, where value 1 means accepted. A refusal while the
    /// client has no password opens a password prompt; confirming it resends the hash, and
    /// cancelling leaves the handshake waiting.
    /// </summary>
    void Client_ConfirmPassword(NetworkMessage netMsg)
    {
        IntegerMessage integerMessageResult = netMsg.ReadMessage<IntegerMessage> ();
        bool correctPassword = (integerMessageResult.value == 1) ? true : false;
        // Only an empty client password leads to the prompt; a refusal of a typed password falls
        // through to the error branch below.
        if (string.IsNullOrEmpty(clientPassword) && correctPassword == false)
        {
            PopupInput popup = (PopupInput)ScreenManager.Instance.PushPopup("PopupInput", "#POPUP_TITLE_GIVE_PASSWORD", "#POPUP_GIVE_PASSWORD", string.Empty);
            popup.input.contentType = InputField.ContentType.Password;
            popup.OnClose += delegate(bool ok)
            {
                if (ok == true)
                {
                    string newPassword = popup.input.text;
                    clientPassword = newPassword;
                    client.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_PASSWORD, Client_ConfirmPassword);
                    client.Send((short)ChatMessageType.Protected_CONFIRM_PASSWORD, new StringMessage(clientPassword.ToHash()));
                    myConnection = netMsg.conn;
                }
            };
        }
        else
        {
            if (LobbyManager.Instance.connectingPopup)
            {
                // Passes true when the password was refused.
                LobbyManager.Instance.connectingPopup.ClosePopup(!correctPassword);
            }
            // A null myConnection means OnConnected never stored a connection for this handshake,
            // so the join is refused just as for a wrong password.
            if (myConnection == null || correctPassword == false)
            {
                passwordConfirmed = false;
                StopClient (); // the refused connection closes; a retried join makes a new one
                ScreenManager.Instance.PushPopup ("PopupOk", string.Empty, "#CONNECTION_ERROR_WRONG_PASSWORD", string.Empty);
                return;
            }
            passwordConfirmed = true;
            // The version reply may already have arrived, in which case this reply completes the
            // pair.
            if (passwordConfirmed && versionConfirmed)
            {
                JoinServer();
            }
        }
    }

    void Client_ConfirmVersion(NetworkMessage netMsg)
    {
        IntegerMessage integerMessageResult = netMsg.ReadMessage<IntegerMessage> ();
        versionConfirmed = (integerMessageResult.value == 1) ? true : false;
        // A mismatch returns with versionConfirmed still false, so JoinServer is never reached for
        // this connection.
        if (!versionConfirmed)
        {
            ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_DIFFERENT_VERSION", "#POPUP_DIFFERENT_SERVER_VERSION", string.Empty);
            return;
        }

        if (passwordConfirmed && versionConfirmed)
        {
            JoinServer();
        }
    }

    /// <summary>
    /// Adds the local player and then, for a remote client, asks the server whether a competition
    /// is running. The server answers with START_GAME or COMPETITION_NOT_STARTED, and with
    /// COMPETITION_SETUP.
    /// </summary>
    void JoinServer()
    {
        if (NetworkServer.active) {
            myConnection = client.connection;
        }

        ClientScene.AddPlayer (myConnection, 0);
        // Offline play stops here, with no lobby scene and no game-start handlers.
        if (Configure.Instance.IsOnline == false) {
            return;
        }

        if (NetworkServer.active)
        {
            ScreenManager.Instance.PushScene("OnlineLobby", false, false);
        }
        else
        {		
            IntegerMessage msg = new IntegerMessage ();
            NetworkManager.singleton.client.Send ((short)ChatMessageType.Protected_CHECK_COMPETITION_STARTED, msg);
            NetworkManager.singleton.client.Send ((short)ChatMessageType.Protected_REQUEST_COMPETITION, msg);			
        }
        // These handlers are registered only after a successful join, so start and sync messages
        // are ignored until then.
        client.RegisterHandler ((short)ChatMessageType.Protected_START_GAME, OnGameStarting);
        client.RegisterHandler((short)ChatMessageType.Protected_SYNC_PLAYERANIMATIONS, Client_SyncPlayerAnimations);
        client.RegisterHandler((short)ChatMessageType.Protected_SYNC_CAUGHTFISHES, Client_SyncCaughtFishes);

    }


	void OnApplicationQuit ()
	{
		StopClient ();
	}

	/// <summary>
	/// Removes destroyed entries first, because Unity's == reports destroyed objects as null.
	/// Duplicates and dedicated entries are then ignored, and for a new player the join event, the
	/// broadcast and the lobby player count are updated.
	/// </summary>
	public void AddToPlayerList (OnlinePlayerManager player)
	{
		for (int i=playerList.Count-1; i>=0; i--) {
			if (playerList [i] == null) {
				playerList.RemoveAt (i);
			}
		}
		if (playerList.Contains (player)) {
			return;
		}
		if (player.dedicated) {
			return;
		}
		playerList.Add (player);
		if (onPlayerJoined != null) {
			onPlayerJoined (player);
		}
		RefreshBroadcast ();
		if (LobbyManager.Instance) {
			LobbyManager.Instance.currentHost.players = playerList.Count;
		}
	}

	/// <summary>
	/// Does nothing offline. It finds a player by myID, never the local playerManager, disposes
	/// that player's connection and removes it. The i-- after RemoveAt keeps the loop from skipping
	/// the entry that moved into the freed index.
	/// </summary>
	public void RemoveFromPlayerList (ulong steamID)
	{
		if (Configure.Instance.IsOnline == false) {
			return;
		}
		for (int i=0; i<playerList.Count; i++) {
			if (playerList [i] == null) {
				playerList.RemoveAt (i);
				i--;
				continue;
			}
			if (playerList [i].myID == steamID && playerList [i] != playerManager) {
				// Only the first match is handled, because the method returns straight after the
				// removal.
				playerList[i].connectionToClient.Dispose();
				RemoveFromPlayerList (playerList [i]);
				return;
			}
		}
	}

	/// <summary>
	/// Acts only if the player is in the list, so a second call for the same player raises no
	/// second event and sends no second announcement.
	/// </summary>
	public void RemoveFromPlayerList (OnlinePlayerManager player)
	{
		if (playerList.Contains (player)) {
			playerList.Remove (player);
			if (onPlayerLeft != null) {
				onPlayerLeft (player);
			}
			if (NetworkServer.active) { // the server announces it
				// Sends the player's name as the message text; Client_ReceiveChat appends the
				// translated left-game text to it.
				SendChatMessage(player.Name, ChatMessageType.Info_PlayerLeft);
			}
			RefreshBroadcast ();
			LobbyManager.Instance.currentHost.players = playerList.Count;
		}
	}

	/// <summary>
	/// Runs only on an active online server. It writes the current player count and map into the
	/// discovery broadcast string, then hands host to LobbyManager and refreshes its game tags.
	/// </summary>
	public void RefreshBroadcast ()
	{
		if (!NetworkServer.active || !Configure.Instance.IsOnline) {
			return;
		}
		localHost.players = playerList.Count;
		localHost.map = Game.CurrentCompetition.mapInfo.mapId;
		discovery.ChangeBroadcastMessage (localHost.ToString ());
		host.players = playerList.Count;
		LobbyManager.Instance.currentHost = host;
		LobbyManager.Instance.RefreshGameTags ();
	}

	/// <summary>
	/// Replaces both host and localHost with the given data, keeping the live player count and the
	/// local address and port, and then rebroadcasts.
	/// </summary>
	public void RefreshBroadcast (HostData hostData)
	{
		host = hostData;
		host.players = playerList.Count;
		host.maxPlayers = hostData.maxPlayers;
		localHost = hostData;
		localHost.ip = LobbyManager.LocalIPAddress ();
		localHost.port = LobbyManager.DEFAULT_PORT;
		RefreshBroadcast ();
	}

	/// <summary>
	/// Handlers registered here apply to every client, the host's own client included. The Connect
	/// handler starts the join sequence in OnConnected.
	/// </summary>
	public override void OnStartClient (NetworkClient client)
	{
		base.OnStartClient (client);		
		client.RegisterHandler ((short)ChatMessageType.Protected_COMPETITION_SETUP, OnClient_CompetitionSetupReceived);	
		client.RegisterHandler ((short)ChatMessageType.Chat, Client_ReceiveChat);	
		client.RegisterHandler ((short)ChatMessageType.Protected_COMPETITION_NOT_STARTED, OnClient_CompetitionNotStarted);
		client.RegisterHandler ((short)ChatMessageType.Protected_LOBBYSTATE_CHANGED, OnClient_LobbyStateChanged);

		client.RegisterHandler (MsgType.Connect, OnConnected);
	}

	/// <summary>
	/// Server reply when no competition is running. It adds the player if none exists yet and opens
	/// the lobby unless it is already shown.
	/// </summary>
	void OnClient_CompetitionNotStarted (NetworkMessage netMsg)
	{
		if (playerManager == null) {
			ClientScene.AddPlayer (client.connection, 0);
		}

		if (!OnlineLobby.InLobby) {
			ScreenManager.Instance.PushScene ("OnlineLobby", false, false);
		}

	}

	void OnClient_LobbyStateChanged (NetworkMessage netMsg)
	{
		LobbyReadyMessage msg = netMsg.ReadMessage<LobbyReadyMessage> ();
		onLobbyStateChange (msg.playerNetID, msg.ready);
	}

	/// <summary>
	/// If the level has already started, the joiner gets START_GAME with hasStarted true so it
	/// loads straight into the running competition; otherwise it gets COMPETITION_NOT_STARTED and
	/// goes to the lobby.
	/// </summary>
	void OnServer_CheckCompetitionStarted (NetworkMessage netMsg)
	{
		if (LevelScene.HasStarted) {		
			CompetitionSetupMessage msg = new CompetitionSetupMessage () {
				level = Game.CurrentCompetition.mapInfo.mapId,
				timeOfDay = Game.CurrentCompetition.timeOfDay, 
				competitionType = Game.CurrentCompetition.competitionType,
				season = Game.CurrentCompetition.season,
				competitionTime = Game.CurrentCompetition.competitionTime,
				hasStarted = true,
				maxPlayers = host.maxPlayers,
				fishFights = Configure.Instance.FishFights,
			};

			// Under UNet a connection that is not ready gets no object updates, so the joiner
			// receives none until it becomes ready again after loading the level.
			NetworkServer.SetClientNotReady (netMsg.conn);
			NetworkServer.SendToClient (netMsg.conn.connectionId, (short)ChatMessageType.Protected_START_GAME, msg);
		} else {
			EmptyMessage msg = new EmptyMessage ();
			NetworkServer.SendToClient (netMsg.conn.connectionId, (short)ChatMessageType.Protected_COMPETITION_NOT_STARTED, msg);
		}
	}

	/// <summary>
	/// /help and /h are answered locally and never sent. For /admin the password word is replaced
	/// by its ToHash form, so "/admin secret" goes out as "/admin " followed by that hash. Any text
	/// starting with "/" is sent as a Command; on a dedicated server or the host it is also run
	/// locally, and the server still receives it but never rebroadcasts commands.
	/// </summary>
	public void SendChatMessage (string msg,ChatMessageType type = ChatMessageType.Chat)
	{
        string[] split = msg.Split(' ');
        if(split.Length > 0)
        {
            if(split[0].ToUpper() == "/HELP" || split[0].ToUpper() == "/H")
            {
                string commands = "______Help______\n" +
                             "/help, /h - Help\n" +
                             "/players - Show players\n" +
                             "/kick [name | id] - Kick player using name or id received from /players\n" +
                             "/nextmap End current competition\n" +
                             "______When playing on dedicated server______\n" +
                             "/admin [password] - Get admin rights\n" +
                             "/setnextmap [map] [game mode] [season] [time of day] [competition time]\n" +
                             "/start - Immediately start next competition";
                onChatReceive(new ChatMessage()
                {
                    message = commands,
                    sender = string.Empty,
                    type = ChatMessageType.Announcement
                });
                return;
            }

            if(split[0].ToUpper() == "/ADMIN" && split.Length > 1)
            {
                split[1] = split[1].ToHash();
                msg = string.Join(" ", split);
            }
        }

        if(msg.StartsWith("/"))
        {
            type = ChatMessageType.Command;
            // The local run passes this client's own connection as the sender, so /players and
            // /setnextmap errors come back to this client.
            if(Configure.Instance.Dedicated || playerManager.isServer)
            {
                ProcessAdminCommand(split, client.connection);
            }
        }

        ChatMessage message = new ChatMessage ();
		message.message = msg;
		message.type = type;
		if (playerManager != null) {
			message.sender = playerManager.Name;
		}
		client.Send ((short)ChatMessageType.Chat, message);		
	}

    /// <summary>
    /// p[0] is the command word and each later entry is a name or connection id. A number is
    /// matched against connection ids and anything else against names; this client's own id or name
    /// is skipped. For "/kick 3 3 Bob" the second "3" matches an earlier entry and is skipped, and
    /// admins are never disconnected.
    /// </summary>
    private void KickPlayer(params string[] p)
    {
        if(p == null || p.Length <= 1)
        {
            return;
        }


        for(int i=1; i<p.Length; i++)
        {
            string playerName = p[i];
            int playerId = -1;
            bool isNumber = int.TryParse(p[i],out playerId);
            if(isNumber)
            {
                if(playerId == client.connection.connectionId)
                {
                    continue;
                }
            }
            else
            {
                if(playerName == playerManager.Name)
                {
                    continue;
                }
            }

            //If has multiple, kick only once
            bool hasKicked = false;
            // Compares with every earlier entry, p[0] included, so each distinct target is handled
            // only once.
            for(int c=i; c>=0; c--)
            {
                if(c == i)
                {
                    continue;
                }

                if(playerName == p[c])
                {
                    hasKicked = true;
                    break;
                }
            }
            if(hasKicked)
            {
                continue;
            }

            // Every player whose id or name matches is disconnected, so several players sharing a
            // name are all kicked.
            for(int k=0; k<playerList.Count; k++)
            {
                bool found = false;
                found = isNumber ? playerId == playerList[k].connectionToClient.connectionId : playerName == playerList[k].Name;
                if(found)
                {
                    if(playerList[k].IsAdmin)
                    {
                        Debug.LogWarning("Cannot kick admin");
                    }
                    else
                    {
                        playerList[k].connectionToClient.Disconnect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only /KICK is handled here, and any other command word is ignored. KickPlayer receives the
    /// whole split array and skips its first entry.
    /// </summary>
    public void SendChatCommand(string command)
    {
        string[] split = command.Split(' ');
        if(split.Length == 0)
        {
            return;
        }

        split[0].Trim();
        switch(split[0].ToUpper())
        {
            case "/KICK":
                KickPlayer(split);
                break;
        }

    }

	/// <summary>
	/// A delay of zero or less sends at once; otherwise a coroutine waits first.
	/// </summary>
	public void SendChatMessage (string msg, ChatMessageType type, float delay)
	{
		if(delay <= 0f){
			SendChatMessage (msg, type);
			return;
		}
		StartCoroutine (DelayedChatMessage (msg, type, delay));
	}

	/// <summary>
	/// Counts down by each frame's deltaTime, so at least one frame passes before a positive delay
	/// ends.
	/// </summary>
	IEnumerator DelayedChatMessage (string msg, ChatMessageType type, float delay)
	{		
		while(delay>0f){
			delay -=Time.deltaTime;
			yield return null;
		}
		SendChatMessage (msg, type);
	}

	/// <summary>
	/// Client side: stores the received settings in host, with time, season and time of day turned
	/// into strings, applies fishFights to the local player, then raises onCompetitionSetup.
	/// </summary>
	void OnClient_CompetitionSetupReceived (NetworkMessage netMsg)
	{		
		CompetitionSetupMessage msg = netMsg.ReadMessage<CompetitionSetupMessage> ();
		if (msg == null) {
			return;
		}
		host.map = msg.level;
		host.gameMode = (int)msg.competitionType;
		host.time = msg.competitionTime.ToString ();
		host.season = msg.season.ToString ();
		host.dayTime = msg.timeOfDay.ToString ();
		host.maxPlayers = msg.maxPlayers;
		playerManager.NetworkfishFights = msg.fishFights;
		if (onCompetitionSetup != null) {
			onCompetitionSetup (msg);
		}
	}

	/// <summary>
	/// Formats each message type for display before passing it to onChatReceive. Join uses the
	/// sender name, leave uses the message text as the name, and unknown types pass through
	/// unchanged.
	/// </summary>
	void Client_ReceiveChat (NetworkMessage netMsg)
	{
		if (onChatReceive == null) {
			return;
		}
		ChatMessage msg = netMsg.ReadMessage<ChatMessage> ();
		switch (msg.type) {
		case ChatMessageType.Chat:
			{			
				onChatReceive (msg);			
				break;
			}
		case ChatMessageType.Info_PlayerJoin:
			{
				msg.message = msg.sender + " " + Translate.String ("#JOINED_GAME");
				onChatReceive (msg);
				break;
			}
		case ChatMessageType.Info_PlayerLeft:
			{
				msg.message = msg.message + " " + Translate.String ("#LEFT_GAME");
				onChatReceive (msg);				
				break;
			}
		case ChatMessageType.GotFish:
			{
				// The message text has the form "<fish index>:<weight>". The index is cast to
				// Fishes for the name lookup, and the weight is rounded with FishWeightRounded.
				string[] split = msg.message.Split (':');
				msg.message = string.Format ("{0} {1} {2}({3}).", msg.sender, Translate.String ("#GOT_FISH"), FishStats.GetFishName ((Fishes)int.Parse (split [0])), float.Parse (split [1]).FishWeightRounded ());
				onChatReceive (msg);
				break;
			}
		case ChatMessageType.Announcement:
			{
				// Announcements are ';'-separated translation keys. Each key is translated, and
				// the results are joined with single spaces.
				string[] split = msg.message.Split (';');
				msg.message = string.Empty;
				for (int i=0; i<split.Length; i++) {
					if (i > 0) {
						msg.message += " ";
					}
					msg.message += Translate.String (split [i]);
				}
				onChatReceive (msg);
				break;
			}
		default:
			{
				onChatReceive (msg);
				break;
			}
		}
	}

    /// <summary>
    /// Server side. GotFish messages are dropped while ShowNotifications is false. Commands are
    /// never rebroadcast: an admin sender has them run, and a non-admin can only try /admin, which
    /// grants or denies admin rights. All other messages go to every client.
    /// </summary>
    void Server_ReceiveChat (NetworkMessage netMsg)
    {
        ChatMessage msg = netMsg.ReadMessage<ChatMessage> ();
        if(msg.type == ChatMessageType.GotFish && ShowNotifications == false)
        {
            return;
        }

        if(msg.type == ChatMessageType.Command)
        {
            string[] split = msg.message.Trim().Split(' ');
            //find sender
            for(int i=0; i<playerList.Count; i++)
            {
                // The sender is found by matching its connection; a command from a connection with
                // no list entry is ignored.
                if(playerList[i].connectionToClient == netMsg.conn)
                {
                    if(playerList[i].IsAdmin)
                    {
                        ProcessAdminCommand(split, netMsg.conn);
                    }
                    else
                    {
                        bool correctPassword;
                        bool couldProcess = CheckAdminPassword(out correctPassword, split);
                        if(couldProcess)
                        {
                            string message;
                            if(correctPassword)
                            {
                                playerList[i].IsAdmin = true;
                                message = "You have been given admin rights";
                            }
                            else
                            {
                                message = "#POPUP_WRONG_PASSWORD";
                            }
                            NetworkServer.SendToClient(netMsg.conn.connectionId,(short)ChatMessageType.Chat,new ChatMessage()
                            {
                                message = message,
                                type = ChatMessageType.Announcement,
                            });
                        }
                    }

                    break;
                }
            }

            return;
        }

        NetworkServer.SendToAll ((short)ChatMessageType.Chat, msg);
    }

    /// <summary>
    /// param[0] is the command word, matched without regard to case. Replies go only to the
    /// sender's connection.
    /// </summary>
    private void ProcessAdminCommand(string[] param,NetworkConnection sender)
    {
        switch(param[0].ToUpper())
        {
            case "/NEXTMAP":
                ForceCompetitionEnd();
                break;
            case "/START":
                OnlineLobby.Instance.ForceStart();
                break;
            case "/KICK":
                KickPlayer(param);
                break;
            case "/PLAYERS":
                // Sends one announcement per player in the form "<connectionId>: <name>"; these
                // ids are the ones /kick accepts.
                for(int i=0; i<playerList.Count; i++)
                {
                    NetworkServer.SendToClient(sender.connectionId, (short)ChatMessageType.Chat, new ChatMessage()
                    {
                        message = playerList[i].connectionToClient.connectionId + ": " + playerList[i].Name,
                        type = ChatMessageType.Announcement
                    });
                }

              break;
            // Checks the map id against the known maps and then needs six words, for example
            // "/setnextmap <mapId> Free Winter Noon 10". Each later failure overwrites the
            // previous error text, and too few words replaces a map-not-found message.
            case "/SETNEXTMAP":
                bool invalidParams = true;
                string errorMsg = "usage: /setnextmap [levelname] [competitiontype] [season] [timeofday] [competitiontime]";
                string mapName = string.Empty;
                TimeOfDay timeOfDay = TimeOfDay.Evening;
                CompetitionType competitionType = CompetitionType.Free;
                Season season = Season.Autumn;
                int competitionTime = 1;

                MapInformation[] mapInfo = CompetitionSetup.Instance.GetMaps();
                for(int i=0; param.Length > 1 && i<mapInfo.Length; i++)
                {
                    if(mapInfo[i].mapId == param[1])
                    {
                        mapName = mapInfo[i].mapId;
                        invalidParams = false;
                        break;
                    }
                }
                if(invalidParams && param.Length > 1)
                {
                    errorMsg += "\nFailed to find map:"+param[1];
                }

                if(param.Length < 6)
                {
                    errorMsg = "Too few parameters";
                    invalidParams = true;
                }
                else
                {                    
                    if(!param[2].TryParseEnum<CompetitionType>(out competitionType))
                    {
                        errorMsg = "Failed to parse competition type:" + param[2];
                        invalidParams = true;
                    }
                    if(!param[3].TryParseEnum<Season>(out season))
                    {
                        errorMsg = "Failed to parse season:" + param[3];
                        invalidParams = true;
                    }
                    if(!param[4].TryParseEnum<TimeOfDay>(out timeOfDay))
                    {
                        errorMsg = "Failed to parse time of day:" + param[4];
                        invalidParams = true;
                    }
                    if(!int.TryParse(param[5],out competitionTime))
                    {
                        errorMsg = "Failed to parse competition time:" + param[5];
                        invalidParams = true;
                    }
                }

                if(invalidParams)
                {
                    NetworkServer.SendToClient(sender.connectionId, (short)ChatMessageType.Chat, new ChatMessage()
                    {
                        message = errorMsg,
                        type = ChatMessageType.Announcement
                    });
                }
                else
                {
                    Debug.LogWarning("Changing map settings");
                    // A dedicated server queues the next map in ServerConfig; a listen host sends
                    // the new setup to every client at once and replaces the local competition.
                    if(Configure.Instance.Dedicated)
                    {
                        ServerConfig.Instance.SetNextMap(new ServerConfig.ServerMapConfig()
                        {
                            DayTime = timeOfDay,
                            GameMode = competitionType,
                            Level = mapName,
                            Season = season,
                            TimeLimit = competitionTime
                        },sender);
                    }
                    else
                    {
                        ChangeCompetitionSettings(mapName, (int)timeOfDay, (int)competitionType, (int)season, competitionTime, host.maxPlayers, host.password);
                        Configure.Instance.ActiveLevel = mapName;
                        Game.CurrentCompetition = new Competition (mapName, timeOfDay, competitionType, season, competitionTime, false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns true only for "/admin" followed by a password. correctPassword then tells whether
    /// that word equals the ToHash of the server's admin password, which it does because
    /// SendChatMessage already hashed it. When the method returns false, correctPassword is left
    /// true and has no meaning.
    /// </summary>
    private bool CheckAdminPassword(out bool correctPassword,string[] param)
    {
        correctPassword = true;
        if(param.Length <= 1)
        {
            return false;
        }
        if(param[0].ToUpper() == "/ADMIN")
        {
            correctPassword = param[1] == ServerConfig.Instance.AdminPassword.ToHash();
            return true;
        }
        return false;
    }

	/// <summary>
	/// Weather is set up for the manager only on the server, where OnStartServer created
	/// weatherController.
	/// </summary>
	public void AddGameManager (OnlineGameManager gameManager)
	{
		this.gameManager = gameManager;
		if (NetworkServer.active) {
			weatherController.InitializeManagerWeather (gameManager);
		}
	}

	public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
	{	
        // Passes a null reader, so the default playerPrefab is spawned.
        OnServerAddPlayer (conn, playerControllerId, null);
	}

    public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {

        Debug.Log ("OnServerAddPlayer:" + conn);
        // Refuses the player when online, the host has a password, the connection's hostId is not
        // -1 and its id never passed Server_ConfirmPassword.
        if (Configure.Instance.IsOnline && string.IsNullOrEmpty(host.password) == false && conn.hostId != -1 && passwordConfirmedConnections.Contains(conn.connectionId) == false) {
            Debug.LogWarning ("OnServerAddPlayer: password not confirmed for " + conn);
            conn.Disconnect ();
            return;
        }
        if (extraMessageReader == null) {
            // Without an extra message, the default prefab is spawned and kept across scene loads.
            // With one, the prefab is loaded by resource path at the given start position, and the
            // name, colour and hat are set before spawning.
            GameObject player = Instantiate (playerPrefab) as GameObject;
            DontDestroyOnLoad(player);
            player.transform.parent = this.transform;
            NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
        } else {						
            PlayerPrefabMessage msg = extraMessageReader.ReadMessage<PlayerPrefabMessage> ();
            GameObject player = Instantiate (Resources.Load (msg.playerPrefab), msg.startPos, Quaternion.identity) as GameObject;			
            UserPlayer userPlayer = player.GetComponent<UserPlayer> ();
            userPlayer.NetworkplayerName = msg.name;
            userPlayer.NetworkcolorHex = msg.colorHex;
            userPlayer.NetworkhatIndex = msg.hatIndex;
            player.transform.parent = this.transform;
            NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
        }	
    }

    void Update ()
	{
		// weatherController exists only between OnStartServer and OnStopServer, so weather is
		// ticked only on a server during a started competition.
		if (weatherController != null && Game.CurrentCompetition.hasStarted && OnlineGameManager.Instance != null) {
			weatherController.Update ();
		}
	}

	public override void OnStartServer ()
	{
		base.OnStartServer ();
		// Server-side handlers for the join handshake, chat, sync, equipping, competition requests
		// and lobby ready state. A new weather controller is also built for the current
		// competition's season.
		NetworkServer.RegisterHandler ((short)ChatMessageType.Protected_CHECK_COMPETITION_STARTED, OnServer_CheckCompetitionStarted);
		NetworkServer.RegisterHandler ((short)ChatMessageType.Chat, Server_ReceiveChat);	
		NetworkServer.RegisterHandler ((short)ChatMessageType.Protected_CLIENT_SYNC, Server_SyncClient);
		NetworkServer.RegisterHandler ((short)ChatMessageType.Protected_EQUIP_ITEM, Server_EquipItem);
		NetworkServer.RegisterHandler ((short)ChatMessageType.Protected_REQUEST_COMPETITION, Server_RequestCompetition);
		NetworkServer.RegisterHandler ((short)ChatMessageType.Protected_LOBBYSTATE_CHANGED, Server_LobbyStateChanged);

        NetworkServer.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_PASSWORD, Server_ConfirmPassword);
        NetworkServer.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_VERSION, Server_ConfirmVersion);

		weatherController = new WeatherController ();
		weatherController.InitializeCompetition (Game.CurrentCompetition.season);
	}

    /// <summary>
    /// With no host password every client is accepted without reading the message body. A result of
    /// 1 adds the connection id to the approved set and 0 removes it, and the result is sent back
    /// to the client.
    /// </summary>
    void Server_ConfirmPassword(NetworkMessage netMsg)
    {
        int value = 1;
        if (string.IsNullOrEmpty(host.password) == false)
        {
            StringMessage stringMessage = netMsg.ReadMessage<StringMessage>();
            value = (host.password.ToHash() == stringMessage.value) ? 1 : 0;
        }
        if (value == 1)
        {
            passwordConfirmedConnections.Add(netMsg.conn.connectionId);
        }
        else
        {
            passwordConfirmedConnections.Remove(netMsg.conn.connectionId);
        }
        NetworkServer.SendToClient(netMsg.conn.connectionId, (short)ChatMessageType.Protected_CONFIRM_PASSWORD, new IntegerMessage(value));
    }

    void Server_ConfirmVersion(NetworkMessage netMsg)
    {
        int value = 1;
        StringMessage stringMessage = netMsg.ReadMessage<StringMessage>();
        // Only an exact string match is accepted; any other value returns 0.
        value = (stringMessage.value == "1.8.5") ? 1 : 0;
        NetworkServer.SendToClient(netMsg.conn.connectionId, (short)ChatMessageType.Protected_CONFIRM_VERSION, new IntegerMessage(value));
    }

	public override void OnServerRemovePlayer (NetworkConnection conn, PlayerController player)
	{
		Debug.Log ("OnServerRemovePlayer " + conn + " | " + player);
		base.OnServerRemovePlayer (conn, player);
	}

    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.Log("OnServerConnect:" + conn);
        // Clears any earlier approval for this id before the base connect logic runs.
        passwordConfirmedConnections.Remove(conn.connectionId);
        base.OnServerConnect(conn);
	}

	void Server_Connect (NetworkMessage netmsg)
	{
		Debug.Log ("Server_Connect");
	}

	

	public override void OnStopServer ()
	{
		// Stops the discovery broadcast. Dropping the weather controller then stops Update from
		// ticking weather.
		if (discovery != null) {			
			discovery.Stop ();
		}
		base.OnStopServer ();
		weatherController = null;
	}

	public override void OnStopClient ()
	{		
		// Listeners hear onStopClient before discovery is stopped and the base class shuts the
		// client down.
		if (onStopClient != null) {
			onStopClient ();
		}
		if (discovery != null) {
			discovery.Stop ();        	
		}
		base.OnStopClient ();
	}

	/// <summary>
	/// Team mode has its time shown as "-". Online, it creates the lobby, binds to the local IP and
	/// default port and restarts discovery as the broadcaster. maxConnections follows
	/// host.maxPlayers, and StartHost then starts the server and local client, which runs
	/// OnStartServer and OnStartClient.
	/// </summary>
	public void CreateHost (HostData hostData)
	{
		hostData.version = Game.version_int;
		if (hostData.gameMode == (int)CompetitionType.Team) {	
			hostData.time = "-";
		}
		localHost = hostData;
		localHost.ip = LobbyManager.LocalIPAddress ();
		localHost.port = LobbyManager.DEFAULT_PORT;
		if (Configure.Instance.IsOnline == true) {
			LobbyManager.Instance.CreateLobby (hostData);
			networkAddress = LobbyManager.LocalIPAddress ();
			networkPort = LobbyManager.DEFAULT_PORT;
			discovery.Stop ();
			discovery.StartAsServer (localHost.ToString ());
		}
		networkPort = LobbyManager.DEFAULT_PORT;
		host = hostData;
		maxConnections = host.maxPlayers;
		StartHost ();
	}

	/// <summary>
	/// Does nothing if the user cancelled the join. Otherwise it keeps the chosen host data, stops
	/// discovery and hands the connection to LobbyManager.
	/// </summary>
	public void CreateClient (HostData hostData)
	{
		if (LobbyManager.Instance.cancelJoin) {
			return;
		}
		host = hostData;
		Debug.Log ("Create Client, host:" + hostData);
		discovery.Stop ();
		LobbyManager.Instance.JoinLobby (hostData);
	}

	/// <summary>
	/// Moves any UserPlayer objects under ScreenManager before the level loads. It then builds the
	/// competition from the message, marks whether it has started and sets loadLevel so that
	/// OnClientSceneChanged repeats the scene replace once.
	/// </summary>
	public void OnGameStarting (NetworkMessage netMsg)
	{
		foreach (UserPlayer user in FindObjectsOfType<UserPlayer>()) {			
			Debug.Log ("FOUND USERPLAYER BEFORE INITIALIZING LEVEL! " + user.playerName + " parent: " + user.transform.parent);
			user.transform.parent = ScreenManager.Instance.transform;
		}		
		CompetitionSetupMessage msg = netMsg.ReadMessage<CompetitionSetupMessage> ();
		if (playerManager != null) {
			playerManager.NetworkfishFights = msg.fishFights;
		}
		Configure.Instance.ActiveLevel = msg.level;
		Game.CurrentCompetition = new Competition (msg.level, msg.timeOfDay, msg.competitionType, msg.season, msg.competitionTime, false);
		LevelScene.HasStarted = msg.hasStarted;

		LoadingScene.Load ();
		if (playerManager == null) {
			ClientScene.AddPlayer (client.connection, 0);
		}
		loadLevel = true;
		ScreenManager.Instance.ReplaceScene (msg.level);
	}

	bool loadLevel;

	/// <summary>
	/// Runs the extra scene replace only when OnGameStarting asked for one, and then clears the
	/// flag.
	/// </summary>
	public override void OnClientSceneChanged (NetworkConnection conn)
	{
		if (loadLevel) {
			ScreenManager.Instance.ReplaceScene (Game.CurrentCompetition.mapInfo.mapId);
		}
		loadLevel = false;
	}

	/// <summary>
	/// Only records the scene name; no scene load happens here.
	/// </summary>
	public override void ServerChangeScene (string newSceneName)
	{
		NetworkManager.networkSceneName = newSceneName;
	}

	/// <summary>
	/// Builds three parallel arrays with one entry per caught fish (type, size and owner name) and
	/// a name list with one entry per player in level order. Bit j of the flags marks player j as
	/// drilling or fishing, so with players A fishing, B idle and C drilling the flags are 0b101,
	/// which is 5. Both messages are sent to the requester on channel 2.
	/// </summary>
	void Server_SyncClient (NetworkMessage netMsg)
	{		
		List<int> types = new List<int> ();
		List<float> sizes = new List<float> ();
		Player[] players = Configure.Instance.CurrentLevel.Players;
		List<string> playerNames = new List<string> ();
        List<string> playerFishingTags = new List<string>();
        int playerFlags = 0;
        for (int j=0;j<players.Length;j++) {
			CaughtFish[] cf = players [j].CaughtFishes;
			for (int i=0; i<cf.Length; i++) { 				
				types.Add ((int)cf [i].Type);
				sizes.Add (cf [i].Size);
				playerNames.Add (players [j].playerName);
            }
            playerFishingTags.Add(players[j].playerName);
            if (players [j].CurrentState == Player.PlayerState.Drilling || players [j].CurrentState == Player.PlayerState.Fishing) {
				// The j & 31 mask keeps the shift within an int's 32 bits, so a 33rd player would
				// share bit 0 with the first.
				playerFlags |= 1 << (j & 31);
			}			
		}
		SyncCaughtFishesMessage msg = new SyncCaughtFishesMessage();
		msg.types = types.ToArray ();
		msg.sizes = sizes.ToArray ();
		msg.playerNames = playerNames.ToArray ();
        SyncFishingStateMessage msg2 = new SyncFishingStateMessage();
        msg2.playerNames = playerFishingTags.ToArray();
        msg2.playerFishingFlag = playerFlags;
        netMsg.conn.SendByChannel ((short)ChatMessageType.Protected_SYNC_CAUGHTFISHES, msg, 2);
        netMsg.conn.SendByChannel ((short)ChatMessageType.Protected_SYNC_PLAYERANIMATIONS, msg2, 2);
	}

	/// <summary>
	/// For each fish entry, inserts the fish into the first player with the matching name; fish
	/// whose owner name matches no player are skipped.
	/// </summary>
	void Client_SyncCaughtFishes(NetworkMessage msg){
		SyncCaughtFishesMessage cfish = msg.ReadMessage<SyncCaughtFishesMessage>();
		Player[] players = Configure.Instance.CurrentLevel.Players;
		for(int i=0;i<cfish.playerNames.Length;i++)
        {
            for(int c=0;c<players.Length;c++)
            {
                if(players[c].playerName == cfish.playerNames[i]){
                    players[c].InsertCaughtFish(new CaughtFish((Fishes)cfish.types[i],cfish.sizes[i],0));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Skips the local player and, for each other player, looks up its index in the name list. If
    /// that index's flag bit is set, it jumps straight to the fishing animation and fishing state;
    /// players whose bit is clear are left as they are.
    /// </summary>
    void Client_SyncPlayerAnimations(NetworkMessage msg)
    {
        SyncFishingStateMessage syncPlayerMsg = msg.ReadMessage<SyncFishingStateMessage>();
        Player[] players = Configure.Instance.CurrentLevel.Players;

        for (int p = 0; p < players.Length; p++)
        {
            Player player = players[p];
            if(player == playerManager.localPlayer)
            {
                continue;
            }

            for(int i=0; i<syncPlayerMsg.playerNames.Length; i++)
            {
                if(players[p].playerName == syncPlayerMsg.playerNames[i])
                {
                    if ((syncPlayerMsg.playerFishingFlag & (1 << i)) != 0)
                    {
                        UserPlayer userPlayer = (UserPlayer)player;
                        userPlayer.myAnimator.Play("IdleSitting", 0, 0f);
                        userPlayer.myAnimator.SetBool("Fishing", true);
                        player.drill.SkipToFishingState();
                        player.backbag.SkipToFishingState();
                    }
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Answers REQUEST_COMPETITION with the current settings; hasStarted stays unset, so the client
	/// treats this as setup data only.
	/// </summary>
	void Server_RequestCompetition (NetworkMessage netMsg)
	{
		CompetitionSetupMessage msg = new CompetitionSetupMessage () {
			level = Game.CurrentCompetition.mapInfo.mapId,
			timeOfDay = Game.CurrentCompetition.timeOfDay, 
			competitionType = Game.CurrentCompetition.competitionType,
			season = Game.CurrentCompetition.season,
			competitionTime = Game.CurrentCompetition.competitionTime,
			maxPlayers = host.maxPlayers,
			fishFights = Configure.Instance.FishFights
		};
		
		NetworkServer.SendToClient (netMsg.conn.connectionId, (short)ChatMessageType.Protected_COMPETITION_SETUP, msg);

	}

	/// <summary>
	/// Uses the first player controller on the connection that has a Player component, then equips
	/// the item named by the StringMessage.
	/// </summary>
	void Server_EquipItem (NetworkMessage netMsg)
	{		
		List<PlayerController> controllers = netMsg.conn.playerControllers;
		Player player = null;
		int index = 0;
		for (; player == null && index < controllers.Count; index++) {
			player = controllers [index].gameObject.GetComponent<Player> ();
		}
		if (!player) {
			Debug.LogWarning ("On Server_EquipItem, Player Not Found! index:" + index + ", playerController count:" + controllers.Count);
			return;
		}
		player.Inventory.EquipItem (netMsg.ReadMessage<StringMessage> ().value);
	}

	void Server_LobbyStateChanged (NetworkMessage netMsg)
	{
		// Relays the ready state to every client, sender included, where
		// OnClient_LobbyStateChanged raises onLobbyStateChange.
		NetworkServer.SendToAll ((short)ChatMessageType.Protected_LOBBYSTATE_CHANGED, netMsg.ReadMessage<LobbyReadyMessage> ());
	}

	public override void OnServerError (NetworkConnection conn, int errorCode)
	{
		base.OnServerError (conn, errorCode);
		Debug.Log ("OnServerError: conn:" + conn + ", error:" + (NetworkError)errorCode);
	}

	/// <summary>
	/// Quits the competition if a level is active. In VR the game goes to the main menu first and
	/// the popup shows once the menu has loaded; otherwise the popup shows first and closing it
	/// goes to the menu.
	/// </summary>
	public override void OnClientDisconnect (NetworkConnection conn)
	{
		if (onStopClient != null) {
			onStopClient ();
		}
		base.OnClientDisconnect (conn);
		Debug.Log ("OnClient disconnected: " + conn.address + " | " + conn.connectionId);
		if (LevelScene.OnCompetitionQuit != null && string.IsNullOrEmpty (Configure.Instance.ActiveLevel) == false) {
			LevelScene.OnCompetitionQuit ();
		}
		LoadingScene.Hide ();
		if (Configure.Instance.VR) {
			MainMenuScene.onMainMenuLoaded += ShowDisconnectedPopup;
			GoToMainMenu ();
		} else {
			ShowDisconnectedPopup ();
		}
	}

	void ShowDisconnectedPopup ()
	{	
		PopupScreen popup = ScreenManager.Instance.PushPopup ("PopupOk", "#POPUP_TITLE_CONNECTION_ERROR", "#POPUP_DISCONNECTED_FROM_SERVER", string.Empty);
		if (Configure.Instance.VR) {
			// Unsubscribes so the popup appears only once per disconnect.
			MainMenuScene.onMainMenuLoaded -= ShowDisconnectedPopup;
		} else {
			popup.OnClose += delegate(bool ok) {
				GoToMainMenu ();
			};
		}
	}

	void GoToMainMenu ()
	{
		StopClient ();
		// SoundManager is moved under ScreenManager before the scene is replaced.
		SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
		ScreenManager.Instance.ReplaceScene ("MainMenuScene");		
	}

	public override void OnClientError (NetworkConnection conn, int errorCode)
	{
		base.OnClientError (conn, errorCode);
		string errorMsg = ((NetworkError)errorCode).ToString ().ToUpper ();
		// Code 0 (NetworkError.Ok) returns straight to the menu. Other codes show a popup whose
		// text key ends in the error name, so Timeout gives "#POPUP_CONNECTION_ERROR_TIMEOUT", and
		// closing it returns to the menu.
		if (errorCode == 0) {
			StopClient ();
			discovery.Stop ();
			SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
			ScreenManager.Instance.ReplaceScene ("MainMenuScene");
		} else {
			ScreenManager.Instance.PushPopup ("PopupOk", "#POPUP_TITLE_CONNECTION_ERROR", "#POPUP_CONNECTION_ERROR_" + errorMsg, string.Empty).OnClose += new PopupScreen.CloseEvent (delegate (bool ok) {
                StopClient();
                discovery.Stop();
                SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
                ScreenManager.Instance.ReplaceScene("MainMenuScene");
            });
		}
	}

	/// <summary>
	/// Sends the new setup to every client, resets each listed player to not ready and stores the
	/// values in host as strings. It then rebroadcasts with RefreshBroadcast(host).
	/// </summary>
	public void ChangeCompetitionSettings(string map,int timeOfDay,int competitionType,int seasonIndex,int competitionTime,int maxPlayers,string password)
    {
        CompetitionSetupMessage msg = new CompetitionSetupMessage()
        {
            level = map,
            timeOfDay = (TimeOfDay)timeOfDay,
            competitionType = (CompetitionType)competitionType,
            season = (Season)seasonIndex,
            competitionTime = competitionTime,
            maxPlayers = maxPlayers,
            fishFights = Configure.Instance.FishFights
        };

					
        NetworkServer.SendToAll((short)ChatMessageType.Protected_COMPETITION_SETUP, msg);
        foreach(OnlinePlayerManager player in playerList)
        {
            player.SetLobbyReady(false);
        }
        host.map = map;
        host.dayTime = ((int)timeOfDay).ToString();
        host.gameMode = (int)competitionType;
        host.season = ((int)seasonIndex).ToString();
        host.time = competitionTime.ToString();
        host.maxPlayers = maxPlayers;
        host.password = password;
        RefreshBroadcast(host);
    }

    /// <summary>
    /// season and dayTime may hold numbers or names. A number is used as is, so "2" gives 2, while
    /// a name is prefixed ("#SEASON_" or "#TIMEOFDAY_") and matched against each value's ToHashtag;
    /// a name that matches nothing falls back to 0.
    /// </summary>
    public void ChangeCompetitionSettings(HostData data)
    {
        int season = 0;
        if(int.TryParse(data.season, out season) == false)
        {
            string seasonTag = "#SEASON_" + data.season;
            if(seasonTag == Season.Autumn.ToHashtag())
            {
                season = 0;
            }
            else if(seasonTag == Season.Spring.ToHashtag())
            {
                season = 2;
            }
            else if(seasonTag == Season.Winter.ToHashtag())
            {
                season = 1;
            }
        }

        int day = 0;
        if(int.TryParse(data.dayTime, out day) == false)
        {
            string timeOfDayTag = "#TIMEOFDAY_" + data.dayTime;
            if(timeOfDayTag == TimeOfDay.Evening.ToHashtag())
            {
                day = 2;
            }
            else if(timeOfDayTag == TimeOfDay.Noon.ToHashtag())
            {
                day = 1;
            }
            else if(timeOfDayTag == TimeOfDay.Morning.ToHashtag())
            {
                day = 0;
            }
            else if(timeOfDayTag == TimeOfDay.Night.ToHashtag())
            {
                day = 3;
            }
        }

        CompetitionSetupMessage msg = new CompetitionSetupMessage()
        {
            level = data.map,
            timeOfDay = (TimeOfDay)day,
            competitionType = (CompetitionType)data.gameMode,
            season = (Season)season,
            competitionTime = int.Parse(data.time),
            maxPlayers = data.maxPlayers,
            fishFights = Configure.Instance.FishFights
        };


        NetworkServer.SendToAll((short)ChatMessageType.Protected_COMPETITION_SETUP, msg);
        foreach(OnlinePlayerManager player in playerList)
        {
            player.SetLobbyReady(false);
        }
        host = data;

        RefreshBroadcast(host);

    }

    /// <summary>
    /// Acts only on a server while a competition runs: it marks the level as interrupted, sends the
    /// announcement to every non-null connection and leaves 5 seconds on the clock.
    /// </summary>
    private void ForceCompetitionEnd()
    {
        if(NetworkServer.active && Game.CurrentCompetition.hasStarted)
        {
            Configure.Instance.CurrentLevel.competitionInterrupted = true;
            ChatMessage msg = new ChatMessage()
            {
                message = "#HOST_ENDED_COMPETITION",
                type = ChatMessageType.Announcement
            };
            for(int i=0; i<NetworkServer.connections.Count; i++)
            {
                // A failing send is logged and the loop moves on, so one bad connection does not
                // stop the others from being told.
                try
                {
                    if(NetworkServer.connections[i] != null)
                    {
                        NetworkServer.SendToClient(NetworkServer.connections[i].connectionId, (short)ChatMessageType.Chat, msg);
                    }
                }
                catch(Exception err)
                {
                    Debug.Log("NULL client, failed to soend message - "+err.StackTrace);
                }
            }
            Game.CurrentCompetition.interrupted = true;
            Game.CurrentCompetition.timeLeft = 5f;
        }
    }

}
