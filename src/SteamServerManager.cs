/*
 * Runs the Steam side of hosting and joining: as host it starts a Steam game server, advertises
 * currentHost as game tags and server details, and authenticates joining players over Steam P2P;
 * as client it lists servers and trades an auth ticket for the host's address. Update takes the
 * host path while NetworkServer.active and the client path otherwise. A client gets a ticket in
 * StartConnecting, sends it in ClientAuthTicketResponse and connects in ClientUpdate once the pass
 * message arrives. The host hands a new sender's packet to BeginAuthSession and admits or refuses
 * the player in OnValidateAuthTicketResponse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Steamworks;
using UnityEngine.Networking;

public class SteamServerManager : LobbyManager
{
    private const ushort AUTHENTICATION_PORT = 8766;

    protected Callback<SteamServersConnected_t> m_CallbackServerConnected;

    protected Callback<SteamServerConnectFailure_t> m_CallbackServerConnectFailure;

    protected Callback<SteamServersDisconnected_t> m_CallbackServerDisconnected;

    protected Callback<GSPolicyResponse_t> m_CallbackPolicyResponse;

    // Assigned after the user's SteamID has been validated.
    protected Callback<ValidateAuthTicketResponse_t> m_CallbackGSAuthTicketResponse;

    protected Callback<P2PSessionRequest_t> m_CallbackP2PSessionRequest;

    protected Callback<P2PSessionConnectFail_t> m_CallbackP2PSessionConnectFail;

    protected Callback<GetAuthSessionTicketResponse_t> m_CallbackAuthSessionTicket;

    /// <summary>
    /// True only between a successful GameServer.Init in CreateLobby and ShutDown; it gates
    /// HostUpdate, RefreshGameTags and a second CreateLobby.
    /// </summary>
    private bool m_bInitialized;

    /// <summary>
    /// Set by the three Steam connect callbacks; while false, HostUpdate does not push server
    /// details.
    /// </summary>
    private bool m_bConnectedToSteam;

    private MyNetworkManager networkManager;

    private HServerListRequest m_ServerListRequest;

    private HServerListRequest m_LanServerListRequest;

    /// <summary>
    /// The response objects are kept in fields so they stay referenced while Steam calls back into
    /// them during a running query.
    /// </summary>
    private ISteamMatchmakingServerListResponse m_ServerListResponse;
    private ISteamMatchmakingServerListResponse m_LANServerListResponse;

    /// <summary>
    /// ticketSize, ticket and pticket are filled by StartConnecting and read when the ticket
    /// response arrives; ticket is reset to Invalid after most cancels so later cancels are
    /// skipped.
    /// </summary>
    private uint ticketSize = 0;
    HAuthTicket ticket = HAuthTicket.Invalid;
    byte[] pticket;
    /// <summary>
    /// The host that ClientAuthTicketResponse sends the ticket to; set by StartConnecting or
    /// SetGameServer.
    /// </summary>
    private CSteamID hostSteamID;

    /// <summary>
    /// Owner Steam IDs whose tickets Steam reported OK; a later packet from one of these IDs gets
    /// the pass message again without a new auth session.
    /// </summary>
    private List<CSteamID> acceptedPlayers = new List<CSteamID>();

    public override bool Initiated
    {
        get
        {
            // Reports true while this game server runs or the player is in an online lobby; the
            // empty setter means the value is always derived.
            return m_bInitialized || OnlineLobby.InLobby;
        }
        protected set { }
    }

    // Use this for initialization
    void OnEnable()
    {
        // Callbacks made with CreateGameServer are dispatched only by GameServer.RunCallbacks in
        // HostUpdate, so none of them fire before CreateLobby succeeds.
        m_CallbackServerConnected = Callback<SteamServersConnected_t>.CreateGameServer(OnSteamServersConnected);
        m_CallbackServerConnectFailure = Callback<SteamServerConnectFailure_t>.CreateGameServer(OnSteamServersConnectFailure);
        m_CallbackServerDisconnected = Callback<SteamServersDisconnected_t>.CreateGameServer(OnSteamServersDisconnected);

        m_CallbackPolicyResponse = Callback<GSPolicyResponse_t>.CreateGameServer(OnPolicyResponse);
        m_CallbackGSAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.CreateGameServer(OnValidateAuthTicketResponse);
        m_CallbackP2PSessionRequest = Callback<P2PSessionRequest_t>.CreateGameServer(OnP2PSessionRequest);
        m_CallbackP2PSessionConnectFail = Callback<P2PSessionConnectFail_t>.CreateGameServer(OnP2PSessionConnectFail);

        // Made with Create rather than CreateGameServer because the ticket is requested through
        // the client SteamUser API in StartConnecting.
        m_CallbackAuthSessionTicket = Callback<GetAuthSessionTicketResponse_t>.Create(ClientAuthTicketResponse);

        // Both flags start false on every enable; CreateLobby and the connect callbacks set them.
        m_bInitialized = false;
        m_bConnectedToSteam = false;
    }

    // Use this for initialization
    void Start()
    {
        networkManager = (MyNetworkManager)MyNetworkManager.singleton;
    }

    public void PlayerJoined(OnlinePlayerManager player)
    {
        // Player count changes re-push the tags; before the game server is initialized this does
        // nothing.
        RefreshGameTags();
    }

    public void PlayerLeft(OnlinePlayerManager player)
    {
        RefreshGameTags();
    }

    public override void RefreshGameTags()
    {
        if (!m_bInitialized) { return; }

        // The tags are currentHost's ToString output; ServerResponded rebuilds a HostData from
        // them with HostData.FromString, so the two formats must match.
        SteamGameServer.SetGameTags(currentHost.ToString());
    }

    public override void CreateLobby(HostData hostData)
    {
        Debug.Log("Creating lobby[" + hostData + "]");
        // A running game server is kept as is: currentHost is not replaced and Init is not called
        // again.
        if (m_bInitialized)
        {
            Debug.Log("Creating lobby: Already initialized");
            return;
        }
        this.currentHost = hostData;

        // Authentication and secure mode go to Init together with AUTHENTICATION_PORT,
        // DEFAULT_PORT and OUT_PORT.
        EServerMode eMode = EServerMode.eServerModeAuthenticationAndSecure;

        // Initialize the SteamGameServer interface, we tell it some info about us, and we request support
        // for both Authentication (making sure users own games) and secure mode, VAC running in our game
        // and kicking users who are VAC banned
        m_bInitialized = GameServer.Init((uint)0, AUTHENTICATION_PORT, (ushort)DEFAULT_PORT, (ushort)OUT_PORT, eMode, "1.8.5");

        // On failure the flag stays false, so a later CreateLobby call can try again.
        if (!m_bInitialized)
        {
            Debug.Log("SteamGameServer_Init call failed");
            return;
        }
        // The same mod directory string is the gamedir filter in FetchLobbies, so servers started
        // here match that query.
        SteamGameServer.SetModDir("IceLakes");
        SteamGameServer.SetProduct("IceLakes");
        SteamGameServer.SetGameDescription("IceLakes");
        SteamGameServer.SetGameTags(currentHost.ToString());

        // We want to actively update the master server with our presence so players can
        // find us via the steam matchmaking/server browser interfaces
        SteamGameServer.LogOnAnonymous();

        // Heartbeats keep the server listed; ShutDown turns them off before logging off.
        SteamGameServer.EnableHeartbeats(true);

        Debug.Log("Steam server started.");
    }

    private void OnDisable()
    {
        // Disabling the component stops the game server and releases any client ticket.
        ShutDown();
    }

    public override void ShutDown()
    {
        // The client ticket is released before the initialized check, so an instance that only
        // joined also frees it.
        if (ticket != HAuthTicket.Invalid)
        {
            SteamUser.CancelAuthTicket(ticket);
            ticket = HAuthTicket.Invalid;
        }

        if (!this.m_bInitialized)
        {
            return;
        }

        // Notify Steam master server we are going offline
        SteamGameServer.EnableHeartbeats(false);
        SteamGameServer.LogOff();

        // This function must be called when finished with SteamAPI
        GameServer.Shutdown();

        Debug.Log("Steam server shutdown.");
        this.m_bInitialized = false;
    }

    private void Update()
    {
        // Exactly one of the two paths runs each frame, chosen by whether this process is the UNET
        // server.
        if (NetworkServer.active)
        {
            HostUpdate();
        }
        else
        {
            ClientUpdate();
        }
    }

    protected void HostUpdate()
    {
        if (!m_bInitialized) return;
        // Pumps the game-server callbacks from OnEnable; without it the logon result, auth
        // responses and P2P session requests never arrive.
        GameServer.RunCallbacks();

        // If we're not connected yet then we just end here, there is no point in doing anything.
        // Once Steam finishes trying to reconnect, this will be true again
        if (m_bConnectedToSteam)
        {
            // Runs every frame while connected, resending name, map, player cap and password flag
            // from currentHost.
            SendUpdatedServerDetailsToSteam();
        }

        uint msgSize = 0;
        // Drains every waiting packet on channel 0; each buffer is sized exactly from msgSize.
        while (SteamGameServerNetworking.IsP2PPacketAvailable(out msgSize, 0))
        {
            var buffer = new byte[msgSize];
            uint bytesRead;
            CSteamID remoteId;
            if (!SteamGameServerNetworking.ReadP2PPacket(buffer, msgSize, out bytesRead, out remoteId, 0))
            {
                Debug.Log("Failed to read packet");
                // A failed read ends the loop for this frame; the remaining packets are tried on
                // the next Update.
                break;
            }
            else
            {
                // A sender not yet in acceptedPlayers is treated as sending its auth ticket; the
                // outcome arrives later in OnValidateAuthTicketResponse.
                if (!acceptedPlayers.Contains(remoteId))
                {
                    // Authentication
                    EBeginAuthSessionResult result = SteamGameServer.BeginAuthSession(buffer, (int)bytesRead, remoteId);
                    Debug.Log("Trying to begin auth session, result:" + result);
                }
                else
                {
                    // Allow player to connect
                    AllowPlayerToServer(remoteId);
                }
            }
        }
    }

    private void ClientUpdate()
    {
        uint msgSize = 0;
        // Reads the host's replies on channel 0; only a MsgServerPassAuthentication message leads
        // to a connection.
        while (SteamNetworking.IsP2PPacketAvailable(out msgSize, 0))
        {
            Debug.Log("Reading P2P message!! size:" + msgSize);
            var buffer = new byte[msgSize];

            uint bytesRead;
            CSteamID remoteId;
            if (SteamNetworking.ReadP2PPacket(buffer, msgSize, out bytesRead, out remoteId, 0))
            {
                Debug.Log("Start reading ConnectionMessage");
                ConnectionMessage message;
                try
                {
                    message = ConnectionMessage.FromBytes(buffer);
                    Debug.Log("Received a message: " + message.msgType);
                    if (message.msgType == ConnectionMessageType.MsgServerPassAuthentication)
                    {
                        // Successfully authenticated
                        if (cancelJoin)
                        {
                            // When the user has canceled, the ticket is released and break stops
                            // reading packets this frame instead of connecting.
                            SteamUser.CancelAuthTicket(ticket);
                            ticket = HAuthTicket.Invalid;
                            break;
                        }
                        Debug.Log("Server passed authentication, connecting!");
                        string ipaddress = new IPAddress(BitConverter.GetBytes(message.ip)).ToString();

                        Debug.Log("NetworkManager host:" + networkManager.host.ToStringExtended() + "\n Parsed IP string "
                               + ipaddress + " from " + message.ip);

                        HostData hostData = new HostData();
                        hostData = new HostData()
                        {
                            id = message.id,
                            ip = ipaddress,
                            port = (int)message.port
                        };
                        // CreateClient starts the UNET connection to the address and port the host
                        // sent.
                        networkManager.CreateClient(hostData);
                    }
                    else
                    {
                        Debug.Log("Server didn't pass authentication");
                    }
                }
                catch (Exception ex)
                {
                    // Packets that FromBytes cannot parse are logged and skipped, and the loop
                    // moves on to the next packet.
                    Debug.Log("Failed to read ConnectionMessage!\n"
                              + "Message size:" + msgSize + ", buffer len:" + buffer.Length + "\n"
                              + ex.GetType() + "," + ex.StackTrace);
                }
            }
        }
    }

    void OnSteamServersConnected(SteamServersConnected_t pLogonSuccess)
    {
        Debug.Log("connected to Steam successfully");
        m_bConnectedToSteam = true;

        SendUpdatedServerDetailsToSteam();
        // Lists the host's own Steam ID with the user name and a score of 1 in the server's player
        // data.
        SteamGameServer.BUpdateUserData(SteamUser.GetSteamID(), UserPlayerConfigure.UserName, 1);
    }

    void OnSteamServersConnectFailure(SteamServerConnectFailure_t pConnectFailure)
    {
        m_bConnectedToSteam = false;
        Debug.Log("failed to connect to Steam");
    }

    void OnSteamServersDisconnected(SteamServersDisconnected_t pLoggedOff)
    {
        m_bConnectedToSteam = false;
        Debug.Log("got logged out of Steam");
    }

    void OnPolicyResponse(GSPolicyResponse_t pPolicyResponse)
    {
    }

    void OnValidateAuthTicketResponse(ValidateAuthTicketResponse_t pResponse)
    {
        Debug.Log(" - Received validateAuthTicketResponse:"
            + pResponse.m_OwnerSteamID + ", "
            + pResponse.m_eAuthSessionResponse);
        CSteamID id = pResponse.m_OwnerSteamID;
        // The capacity check comes first, so even an OK ticket is refused when the list is full:
        // with maxConnections 4 and 4 entries in PlayerList, the fifth player's session is ended
        // and, if accepted earlier, removed.
        if (networkManager.PlayerList.Length >= networkManager.maxConnections)
        {
            SteamGameServer.EndAuthSession(id);
            if (acceptedPlayers.Contains(id))
            {
                acceptedPlayers.Remove(id);
                networkManager.RemoveFromPlayerList((ulong)id);
            }
            return;
        }
        else if (pResponse.m_eAuthSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK)
        {
            // The owner ID is stored before the pass message goes out, so the sender's later
            // packets skip authentication.
            acceptedPlayers.Add(pResponse.m_OwnerSteamID);
            SendAuthResponse(pResponse);
        }
        else
        {
            // Any non-OK response, including the one Steam sends when an accepted player's ticket
            // is canceled, ends the session and drops that player from acceptedPlayers and the
            // player list.
            SteamGameServer.EndAuthSession(pResponse.m_OwnerSteamID);
            if (acceptedPlayers.Contains(id))
            {
                acceptedPlayers.Remove(id);
                networkManager.RemoveFromPlayerList((ulong)id);
            }
        }
    }

    private void SendAuthResponse(ValidateAuthTicketResponse_t pResponse)
    {
        Debug.Log("OnValidateAuthTicketResponse Called steamID: " + pResponse.m_SteamID);
        if (pResponse.m_eAuthSessionResponse == EAuthSessionResponse.k_EAuthSessionResponseOK
            || acceptedPlayers.Contains(pResponse.m_OwnerSteamID))
        {
            // The pass message goes to m_SteamID, the account whose ticket was checked.
            AllowPlayerToServer(pResponse.m_SteamID);
        }
    }

    void AllowPlayerToServer(CSteamID remoteID)
    {
        uint ip;
        if (networkManager.IP == "-")
        {
            ip = (uint)IPAddress.HostToNetworkOrder((int)SteamGameServer.GetPublicIP());
        }
        else
        {
            ip = IPAddressStringToUint(networkManager.IP);
        }

        // The client connects to exactly this Steam ID, IP and DEFAULT_PORT.
        ConnectionMessage message = new ConnectionMessage(
            ConnectionMessageType.MsgServerPassAuthentication,
            (ulong)SteamGameServer.GetSteamID(),
            ip,
            (ushort)DEFAULT_PORT,
            "jeejee");
        byte[] messageBytes = new byte[1];
        try
        {
            messageBytes = ConnectionMessage.ToBytes(message);
        }
        catch (Exception ex)
        {
            Debug.Log(" - Couldn't parse array from connection message\n"
                      + ex.StackTrace);
            // If serialization fails nothing is sent and the client keeps waiting.
            return;
        }

        uint sendSize = (uint)(messageBytes.Length * 1);
        Debug.Log("Sending P2P auth success message["
                  + sendSize + "," + messageBytes.Length + "]");
        // Sent reliably on channel 0, the channel ClientUpdate reads.
        SteamGameServerNetworking.SendP2PPacket(remoteID,
                                                ConnectionMessage.ToBytes(message),
                                                sendSize, EP2PSend.k_EP2PSendReliable, 0);
    }

    private void ClientAuthTicketResponse(GetAuthSessionTicketResponse_t pResponse)
    {
        // A canceled join drops the ticket response without sending anything.
        if (cancelJoin)
        {
            return;
        }
        else
        {
            // StartConnecting already wrote the ticket bytes into pticket; sending waits for this
            // callback, which Steam raises once the ticket is ready to be validated.
            ticket = pResponse.m_hAuthTicket;
            SteamNetworking.SendP2PPacket(hostSteamID, pticket,
                                          ticketSize, EP2PSend.k_EP2PSendReliable, 0);
        }
    }

    private void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
    {
        Debug.Log("OnP2PSesssionRequest Called steamIDRemote: " +
                          pCallback.m_steamIDRemote);
        // Accepting lets the ticket packet reach HostUpdate, where a sender not yet accepted goes
        // to BeginAuthSession.
        SteamGameServerNetworking.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote);
    }

    private void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
    {
        Debug.Log("OnP2PSessionConnectFail Called steamIDRemote: " +
                          pCallback.m_steamIDRemote);
        // A broken P2P session ends that user's auth session on the host.
        SteamGameServer.EndAuthSession(pCallback.m_steamIDRemote);
    }

    /// <summary>
    /// Updates the Steam Server list.
    /// </summary>
    private void SendUpdatedServerDetailsToSteam()
    {
        // Called on logon and then every HostUpdate frame while connected; the dedicated flag is
        // set here and never cleared.
        if (Configure.Instance.Dedicated)
        {
            SteamGameServer.SetDedicatedServer(true);
        }
        SteamGameServer.SetMaxPlayerCount(currentHost.maxPlayers);
        // A null or empty password advertises the server as open.
        SteamGameServer.SetPasswordProtected(!string.IsNullOrEmpty(currentHost.password));
        SteamGameServer.SetServerName(currentHost.name);
        SteamGameServer.SetBotPlayerCount(0);
        SteamGameServer.SetMapName(currentHost.map);
    }

    public override void FetchLobbies(Action<List<HostData>> hosts)
    {
        // Earlier queries are canceled and released before new ones start, so their callbacks
        // stop.
        SteamMatchmakingServers.CancelQuery((HServerListRequest)m_ServerListRequest);
        SteamMatchmakingServers.CancelQuery((HServerListRequest)m_LanServerListRequest);
        SteamMatchmakingServers.ReleaseRequest((HServerListRequest)m_ServerListRequest);
        SteamMatchmakingServers.ReleaseRequest((HServerListRequest)m_LanServerListRequest);
        m_ServerListResponse = new ISteamMatchmakingServerListResponse(ServerResponded,
                                                                       ServerFailedToRespond, RefreshComplete);
        // The internet list is filtered to this app ID and the mod directory set in CreateLobby;
        // the LAN query takes no filter.
        MatchMakingKeyValuePair_t[] filter = new MatchMakingKeyValuePair_t[]
        {
            new MatchMakingKeyValuePair_t()
            {
                m_szKey = "appid",
                m_szValue = SteamUtils.GetAppID().ToString()
            },
            new MatchMakingKeyValuePair_t()
            {
                m_szKey = "gamedir",
                m_szValue = "IceLakes"
            }
        };

        m_LANServerListResponse = new ISteamMatchmakingServerListResponse(LANServerResponded,
                                                                           LANServerFailedToRespond, LANRefreshComplete);
        m_LanServerListRequest = SteamMatchmakingServers.RequestLANServerList(SteamUtils.GetAppID(), m_LANServerListResponse);
        // Results reach listeners one HostData per server through LobbyManager.onHostDataReceived,
        // raised from the responded callbacks.
        m_ServerListRequest = SteamMatchmakingServers.RequestInternetServerList(SteamUtils.GetAppID(),
                                                                  filter, 0, m_ServerListResponse);
    }

    public override void CancelConnecting()
    {
        // ClientAuthTicketResponse and ClientUpdate read cancelJoin and stop before sending the
        // ticket or connecting.
        cancelJoin = true;
        Debug.Log("Canceled connecting");
        if (ticket != HAuthTicket.Invalid)
        {
            SteamUser.CancelAuthTicket(ticket);
        }
        networkManager.StopHost();
        networkManager.StopClient();
    }

    public void StartConnecting(HostData hosti)
    {
        OpenConnectingPopup();
        Debug.Log("trying to send p2p packet to " + (CSteamID)hosti.id);
        // The ticket is written into a 2048-byte buffer; ticketSize receives its real length,
        // which ClientAuthTicketResponse uses as the send size.
        pticket = new byte[1024 * 2];
        ticket = SteamUser.GetAuthSessionTicket(pticket, 1 * pticket.Length, out ticketSize);
        Debug.Log("Ticket: " + ticket + ", int:" + ticket.m_HAuthTicket);
        // The ticket response comes through a later callback, which sends to hostSteamID, so it is
        // set here first.
        hostSteamID = (CSteamID)hosti.id;
    }

    public void ServerResponded(HServerListRequest hRequest, int iServer)
    {
        gameserveritem_t gameServer = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string ipAddress = new IPAddress(BitConverter.GetBytes(gameServer.m_NetAdr.GetIP())).ToString();

        string[] splits = ipAddress.Split(new char[] { '.' });

        ipAddress = string.Empty;
        for (int i = 0; i < splits.Length; i++)
        {
            if (i > 0)
            {
                ipAddress += ".";
            }
            ipAddress += splits[splits.Length - 1 - i];
        }

        string gameTags = gameServer.GetGameTags();
        // The tags from RefreshGameTags are parsed first; fields from the server item then
        // overwrite them.
        HostData hostData = HostData.FromString(gameTags);

        hostData.name = gameServer.GetServerName();
        hostData.ip = ipAddress;
        // The port is DEFAULT_PORT, not one taken from the server item.
        hostData.port = DEFAULT_PORT;
        hostData.map = gameServer.GetMap();
        hostData.maxPlayers = gameServer.m_nMaxPlayers;
        hostData.ping = gameServer.m_nPing;
        hostData.version = gameServer.m_nServerVersion;
        hostData.id = (ulong)gameServer.m_steamID;

        LobbyManager.onHostDataReceived.Invoke(hostData);

        Debug.Log("ServerResponded:" + gameServer.GetServerName() + "(" + gameServer.m_steamID +
                  "," + gameServer.GetMap() + "), desc:" +
                  gameServer.GetGameDescription() + ", ip:" + ipAddress + ", ping:" + gameServer.m_nPing);
    }

    public void ServerFailedToRespond(HServerListRequest hRequest, int iServer)
    {
        // Only logs the server; no HostData is raised for it.
        gameserveritem_t gameServer = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string ipAddress = new IPAddress(BitConverter.GetBytes(gameServer.m_NetAdr.GetIP())).ToString();

        string[] splits = ipAddress.Split(new char[] { '.' });

        ipAddress = string.Empty;
        for (int i = 0; i < splits.Length; i++)
        {
            if (i > 0)
            {
                ipAddress += ".";
            }
            ipAddress += splits[splits.Length - 1 - i];
        }

        Debug.Log("Server failed to respond: name:" + gameServer.GetServerName() +
                  ", desc:" + gameServer.GetGameDescription() + ", ip:" + ipAddress + ", ping:" + gameServer.m_nPing);
    }

    public void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
        Debug.Log("OnRefreshComplete: " + hRequest + " - " + response);
    }

    public void LANServerResponded(HServerListRequest hRequest, int iServer)
    {
        gameserveritem_t gameServer = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string ipAddress = new IPAddress(BitConverter.GetBytes(gameServer.m_NetAdr.GetIP())).ToString();

        string[] splits = ipAddress.Split(new char[] { '.' });

        ipAddress = string.Empty;
        for (int i = 0; i < splits.Length; i++)
        {
            if (i > 0)
            {
                ipAddress += ".";
            }
            ipAddress += splits[splits.Length - 1 - i];
        }

        string gameTags = gameServer.GetGameTags();
        HostData hostData = HostData.FromString(gameTags);

        // JoinLobby checks this "(LAN)" prefix to treat a host as local.
        hostData.name = "(LAN)" + gameServer.GetServerName();
        hostData.ip = ipAddress;
        hostData.port = DEFAULT_PORT;
        hostData.map = gameServer.GetMap();
        hostData.maxPlayers = gameServer.m_nMaxPlayers;
        hostData.ping = gameServer.m_nPing;
        hostData.version = gameServer.m_nServerVersion;
        hostData.id = (ulong)gameServer.m_steamID;
        LobbyManager.onHostDataReceived.Invoke(hostData);

        Debug.Log("LAN ServerResponded:" + gameServer.GetServerName() + "(" + gameServer.m_steamID +
                  "," + gameServer.GetMap() + "), desc:" +
                  gameServer.GetGameDescription() + ", ip:" + ipAddress + ", ping:" + gameServer.m_nPing);
    }

    public void LANServerFailedToRespond(HServerListRequest hRequest, int iServer)
    {
        // Logs the LAN server with its octets reversed as in LANServerResponded; no HostData is
        // raised.
        gameserveritem_t gameServer = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        string ipAddress = new IPAddress(BitConverter.GetBytes(gameServer.m_NetAdr.GetIP())).ToString();

        string[] splits = ipAddress.Split(new char[] { '.' });

        ipAddress = string.Empty;
        for (int i = 0; i < splits.Length; i++)
        {
            if (i > 0)
            {
                ipAddress += ".";
            }
            ipAddress += splits[splits.Length - 1 - i];
        }

        Debug.Log("LAN Server failed to respond: name:" + gameServer.GetServerName() +
                  ", desc:" + gameServer.GetGameDescription() + ", ip:" + ipAddress + ", ping:" + gameServer.m_nPing);
    }

    public void LANRefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
        Debug.Log("LAN RefreshComplete: " + hRequest + " - " + response);
    }

    void DisconnectTicket()
    {
        // The handler removes itself before StopClient, so it runs once per JoinLobby subscription
        // and is not run again if StopClient raises onStopClient.
        MyNetworkManager.onStopClient -= DisconnectTicket;
        MyNetworkManager.singleton.StopClient();
        Debug.Log("Disconnecting Steam Ticket");
        SteamUser.CancelAuthTicket(ticket);
        ticket = HAuthTicket.Invalid;
    }

    public override void JoinLobby(HostData host)
    {
        Debug.Log("JoinLobby, host:" + host);
        if (networkManager == null)
        {
            networkManager = (MyNetworkManager)MyNetworkManager.singleton;
        }
        // An IP set earlier by SetGameServer replaces the chosen host's IP.
        if (!string.IsNullOrEmpty(currentHost.ip))
        {
            host.ip = currentHost.ip;
        }
        // Any previous client is stopped and cleared before the new one starts.
        networkManager.StopClient();
        networkManager.client = null;
        Debug.Log("host:" + host.ToStringExtended() + ", IP:" + networkManager.IP);
        // DisconnectTicket runs when this client stops and releases the auth ticket.
        MyNetworkManager.onStopClient += DisconnectTicket;
        // A host at this machine's IP or with the "(LAN)" prefix is logged as local; both branches
        // then set address and port and call StartClient.
        if (host.ip == networkManager.IP ||
            (!string.IsNullOrEmpty(host.name) && host.name.StartsWith("(LAN)")))
        {
            Debug.Log("OnJoin local game[" + host + "], ip:" + host.ip + ", port:" + host.port);
            networkManager.networkAddress = host.ip;
            networkManager.networkPort = host.port;
            networkManager.StartClient();
        }
        else
        {
            Debug.Log("Joining lobby, ip:" + host.ip + ", port:" + host.port);
            networkManager.networkAddress = host.ip;
            networkManager.networkPort = host.port;
            networkManager.StartClient();
        }
    }

    /// <summary>
    /// The lobby values are the fields of the hosted game's HostData, published to Steam as its game tags.
    /// </summary>
    public override void SetValue(string key, string val)
    {
        // GAME_MODE uses int.Parse, which throws on non-numeric text before the tags are
        // refreshed; unknown keys change nothing but still refresh.
        if (key == HOST_NAME) currentHost.name = val;
        else if (key == MAP) currentHost.map = val;
        else if (key == GAME_MODE) currentHost.gameMode = int.Parse(val);
        else if (key == SEASON) currentHost.season = val;
        else if (key == DAY_TIME) currentHost.dayTime = val;
        else if (key == COMPETITION_TIME) currentHost.time = val;
        RefreshGameTags();
    }

    public override string GetValue(string key)
    {
        if (key == HOST_NAME) return currentHost.name;
        if (key == MAP) return currentHost.map;
        if (key == GAME_MODE) return currentHost.gameMode.ToString();
        if (key == SEASON) return currentHost.season;
        if (key == DAY_TIME) return currentHost.dayTime;
        if (key == COMPETITION_TIME) return currentHost.time;
        // Unknown keys return an empty string.
        return string.Empty;
    }

    public override bool Connected
    {
        // Mirrors the logon state set by the connect, failure and disconnect callbacks.
        get { return m_bConnectedToSteam; }
    }

    /// <summary>
    /// The game server to join: its address and port, and its Steam ID as the end point.
    /// </summary>
    public override void SetGameServer(string ip, int port, object endPoint)
    {
        currentHost.ip = ip;
        currentHost.port = port;
        // A end point that is not a CSteamID leaves hostSteamID unchanged.
        if (endPoint is CSteamID)
            hostSteamID = (CSteamID)endPoint;
    }

    public override bool GetGameServer(out string ip, out int port, out object endPoint)
    {
        ip = currentHost.ip;
        port = currentHost.port;
        endPoint = hostSteamID;
        // Reports a server only when an IP is set; hostSteamID is returned whatever its value.
        return !string.IsNullOrEmpty(ip);
    }
}
