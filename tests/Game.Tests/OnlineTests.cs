// Online play through the game's own classes: host a game from the menus, a TCP client joining it on a
// free loopback port with the password and version handshake, chat both ways, admin commands from a client, /kick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();

    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static bool Until(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames; i++)
        {
            if (done()) return true;
            Engine.Step(0.02f);
            Thread.Sleep(2);
        }
        return done();
    }

    // Each test: a fresh engine and data folder, the server on a free loopback port (CreateHost listens on DEFAULT_PORT).
    static void Online(Action<MyNetworkManager, List<ChatMessage>> test, string password = null)
    {
        int port = LobbyManager.DEFAULT_PORT;
        var seen = new List<ChatMessage>();
        MyNetworkManager.ChatEvent onChat = m => seen.Add(m);
        try
        {
            LobbyManager.DEFAULT_PORT = 0;
            MyNetworkManager.onChatReceive += onChat;
            test(HostFromTheMenus(password), seen);
        }
        finally
        {
            MyNetworkManager.onChatReceive -= onChat;
            LobbyManager.DEFAULT_PORT = port;
            Engine.Reset();
            GameFixture.ForgetStaticState();
        }
    }

    // Main menu → Online → Host → the game settings screen in online mode → Create game → the lobby.
    static MyNetworkManager HostFromTheMenus(string password)
    {
        GameFixture.Boot();
        Assert.True(Until(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());
        ((MainMenuScene)Top()).OnOnline();
        Assert.True(Until(() => Top() is OnlineMenu m && m.active), GameFixture.Log.ToString());
        ((OnlineMenu)Top()).OnHost();
        Assert.True(Until(() => Top() is SingleGameSetupScene s && s.active), GameFixture.Log.ToString());
        var setup = (SingleGameSetupScene)Top();
        // The player types the server's name and size (each field's end-edit calls ServerSettingsChanged).
        Field<InputField>(setup, "serverNameInput").text = "Test Lake";
        Field<InputField>(setup, "maxPlayersInput").text = "4";
        if (!string.IsNullOrEmpty(password))
        {
            Field<Toggle>(setup, "hasPassword").isOn = true;
            Field<InputField>(setup, "passwordInput").text = password;
        }
        setup.ServerSettingsChanged("");
        setup.OnStart();
        var manager = (MyNetworkManager)NetworkManager.singleton;
        Assert.True(Until(() => Top() is OnlineLobby l && l.active && manager.playerManager != null), GameFixture.Log.ToString());
        return manager;
    }

    // A client in this process answering the server as the game's MyNetworkManager.OnConnected does (the hashed password,
    // then the version); it keeps the replies and the chat it gets.
    sealed class Joiner
    {
        public readonly NetworkClient client = new NetworkClient();
        public int password = -1, version = -1;
        public bool disconnected;
        public readonly List<ChatMessage> chat = new List<ChatMessage>();
        public readonly List<short> got = new List<short>();
        public readonly List<(short type, uint netId, string rpc)> seen = new List<(short, uint, string)>(); // spawns, destroys, SyncVar updates, RPCs

        public Joiner(string pw)
        {
            client.RegisterHandler(MsgType.Connect, m =>
            {
                client.Send((short)ChatMessageType.Protected_CONFIRM_PASSWORD, new StringMessage(pw.ToHash()));
                client.Send((short)ChatMessageType.Protected_CONFIRM_VERSION, new StringMessage("1.8.5"));
            });
            client.RegisterHandler(MsgType.Disconnect, m => disconnected = true);
            client.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_PASSWORD, m => password = m.ReadMessage<IntegerMessage>().value);
            client.RegisterHandler((short)ChatMessageType.Protected_CONFIRM_VERSION, m => version = m.ReadMessage<IntegerMessage>().value);
            client.RegisterHandler((short)ChatMessageType.Chat, m => chat.Add(m.ReadMessage<ChatMessage>()));
            client.RegisterHandler((short)ChatMessageType.Protected_START_GAME, m => got.Add(m.msgType));
            client.RegisterHandler((short)ChatMessageType.Protected_COMPETITION_SETUP, m => got.Add(m.msgType));
            client.Connect("127.0.0.1", NetworkServer.listenPort);
            foreach (short t in new[] { MsgType.ObjectDestroy, MsgType.Rpc, MsgType.ObjectSpawn, MsgType.UpdateVars })
                client.connection.RegisterHandler(t, m => seen.Add((m.msgType, m.reader.ReadPackedUInt32(), m.msgType == MsgType.Rpc ? m.reader.ReadString() : "")));
            Assert.True(Until(() => password >= 0 && version >= 0), GameFixture.Log.ToString());
        }

        // A command of one of its objects, as the weaver's CallCmd_ members send it: the object, the name, the arguments.
        public void Command(NetworkBehaviour on, string cmd, Action<NetworkWriter> args)
        {
            var w = new NetworkWriter();
            args(w);
            client.Send(MsgType.Command, new CommandMsg { netId = on.netId.Value, cmd = cmd, args = w.ToArray() });
        }

        // As JoinServer: the lobby player.
        public void AddPlayer() => Assert.True(ClientScene.AddPlayer(client.connection, 0));

        public void Say(string text, ChatMessageType type = ChatMessageType.Chat) =>
            client.Send((short)ChatMessageType.Chat, new ChatMessage { sender = "Bob", message = text, type = type });
    }

    sealed class CommandMsg : MessageBase { public uint netId; public string cmd; public byte[] args; }

    // The joined client's player on the server, with the name its own process sends (Cmd_MyNameChanged).
    static OnlinePlayerManager Joined(MyNetworkManager manager, string name)
    {
        Assert.True(Until(() => manager.PlayerList.Length == 2), GameFixture.Log.ToString());
        var player = manager.PlayerList.Single(p => p.connectionToClient.hostId != -1);
        player.NetworkName = name;
        return player;
    }

    [Fact]
    public void HostModeStartsAndAddsTheLocalPlayer() => Online((manager, seen) =>
    {
        Assert.True(NetworkServer.active);
        Assert.Equal(-1, manager.client.connection.hostId);
        var me = manager.playerManager;
        Assert.True(me.isLocalPlayer && me.isServer && me.isClient);
        Assert.Equal(UserPlayerConfigure.UserName, me.Name);
        Assert.Same(me, Assert.Single(manager.PlayerList));
        Assert.Same(me.gameObject, ClientScene.localPlayers[0].gameObject);
        Assert.NotNull(OnlineGameManager.Instance);
        Assert.True(Until(() => seen.Any(m => m.type == ChatMessageType.Info_PlayerJoin)), GameFixture.Log.ToString());
        var lobby = (OnlineLobby)Top();
        Assert.True(Until(() => lobby.GetComponentsInChildren<LobbyPlayerLabel>().Any(l => l.Label == me.Name)), GameFixture.Log.ToString());

        // Leaving: the back button asks, OK stops the host and returns to the main menu.
        lobby.OnBackButton();
        Assert.True(Until(() => Top() is PopupScreen p && p.active), GameFixture.Log.ToString());
        ((PopupScreen)Top()).ClosePopup(true);
        Assert.True(Until(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());
        Assert.False(NetworkServer.active);
        Assert.False(OnlineLobby.InLobby);
    });

    // Players joining one after another before the first name arrives are each listed once in the lobby.
    [Fact]
    public void PlayersJoiningTogetherAreListedOnceInTheLobby() => Online((manager, seen) =>
    {
        var joiners = new[] { new Joiner(""), new Joiner(""), new Joiner("") };
        foreach (var j in joiners) j.AddPlayer();
        Assert.True(Until(() => manager.PlayerList.Length == 4), GameFixture.Log.ToString());
        foreach (var p in manager.PlayerList.Where(p => p.connectionToClient.hostId != -1)) p.NetworkName = "Joiner" + p.connectionToClient.connectionId;
        var lobby = (OnlineLobby)Top();
        Assert.True(Until(() => lobby.GetComponentsInChildren<LobbyPlayerLabel>().Count(l => l.Label.StartsWith("Joiner")) >= 3), GameFixture.Log.ToString());
        Engine.Step(0.02f);
        Assert.Equal(4, lobby.GetComponentsInChildren<LobbyPlayerLabel>().Length);
    });

    // A host on this machine is heard by UDP on loopback and listed; joining it from the list, or by the IP dialog, with
    // nobody listening on its port ends in the connection error popup.
    [Fact]
    public void TheServerListShowsALanHostAndAFailedJoinIsReported()
    {
        try
        {
            GameFixture.Boot();
            Assert.True(Until(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int deadPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var other = new GameObject("OtherHost").AddComponent<NetworkDiscovery>();
            other.broadcastInterval = 100;
            Assert.True(other.StartAsServer(new HostData { ip = "192.0.2.1", name = "Other Lake", map = "Level_Forest_Lake", gameMode = 0, season = "1", dayTime = "2", maxPlayers = 4, time = "30", port = deadPort, version = Game.version_int }.ToString()));

            ((MainMenuScene)Top()).OnOnline();
            Assert.True(Until(() => Top() is OnlineMenu m && m.active), GameFixture.Log.ToString());
            var menu = (OnlineMenu)Top();
            menu.Refresh();                                       // the Refresh button
            Assert.True(Until(() => menu.hostsList.GetComponentsInChildren<HostListObject>().Any(h => h.Name == "Other Lake")), GameFixture.Log.ToString());
            var row = menu.hostsList.GetComponentsInChildren<HostListObject>().First(h => h.Name == "Other Lake");

            row.button.onClick.Invoke();                          // select, then join
            menu.OnJoin();
            Assert.True(Until(() => Top() is PopupScreen p && p.content.text == Translate.String("#POPUP_CONNECTION_ERROR_TIMEOUT"), 600), GameFixture.Log.ToString());
            ((PopupScreen)Top()).ClosePopup(true);
            Assert.True(Until(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());

            ((MainMenuScene)Top()).OnOnline();
            Assert.True(Until(() => Top() is OnlineMenu m && m.active), GameFixture.Log.ToString());
            ((OnlineMenu)Top()).OpenIPConnectDialog();
            var dialog = Assert.IsType<PopupIPConnect>(Top());
            dialog.ipText.text = "127.0.0.1";
            dialog.portText.text = deadPort.ToString();
            dialog.ClosePopup(true);
            Assert.Equal("127.0.0.1", PlayerPrefs.GetString("PreviousHostIP"));
            Assert.True(Until(() => Top() is PopupScreen p && p.content.text == Translate.String("#POPUP_CONNECTION_ERROR_TIMEOUT"), 600), GameFixture.Log.ToString());
        }
        finally { Engine.Reset(); GameFixture.ForgetStaticState(); }
    }

    [Fact]
    public void ATcpClientPassesThePasswordCheckAndAWrongPasswordIsRefused() => Online((manager, seen) =>
    {
        Assert.NotEqual(0, NetworkServer.listenPort);
        var good = new Joiner("secret");
        Assert.Equal(1, good.password);
        Assert.Equal(1, good.version);
        good.AddPlayer();
        Assert.True(Until(() => manager.PlayerList.Length == 2), GameFixture.Log.ToString());
        Assert.Equal(1, manager.PlayerList[1].connectionToClient.connectionId);

        var bad = new Joiner("guess");
        Assert.Equal(0, bad.password);
        bad.AddPlayer();                       // the server refuses a player whose password was not confirmed
        Assert.True(Until(() => bad.disconnected), GameFixture.Log.ToString());
        Assert.Equal(2, manager.PlayerList.Length);
        Assert.False(good.disconnected);
    }, "secret");

    [Fact]
    public void AChatLineReachesTheOtherSide() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        Joined(manager, "Bob");
        bob.Say("hello from Bob");
        Assert.True(Until(() => seen.Any(m => m.message == "hello from Bob" && m.sender == "Bob")), GameFixture.Log.ToString());
        Assert.True(Until(() => bob.chat.Any(m => m.message == "hello from Bob")), GameFixture.Log.ToString());
        manager.SendChatMessage("hello from the host");
        Assert.True(Until(() => bob.chat.Any(m => m.message == "hello from the host" && m.sender == manager.playerManager.Name)), GameFixture.Log.ToString());
        // /help is answered locally and sends nothing.
        manager.SendChatMessage("/help");
        Assert.Contains(seen, m => m.message.StartsWith("______Help______"));
        Engine.Step(0.02f);
        Assert.DoesNotContain(bob.chat, m => m.message.StartsWith("/help"));
    });

    // The lobby's chat field: Enter opens it, the typed line goes out on the next Enter, and the others' lines appear in it.
    [Fact]
    public void ALineTypedIntoTheLobbyChatReachesTheOthersAndTheirsAppearInIt() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        Joined(manager, "Bob");
        var chat = ((OnlineLobby)Top()).GetComponentInChildren<ChatField>();
        void Tap(KeyCode key) { Input.SetKey(key, true); Engine.Step(0.02f); Input.SetKey(key, false); Engine.Step(0.02f); }
        Tap(KeyCode.Return);
        Input.AddInputString("hello from the field");
        Engine.Step(0.02f);
        Tap(KeyCode.Return);
        Assert.True(Until(() => bob.chat.Any(m => m.message == "hello from the field" && m.sender == manager.playerManager.Name)), GameFixture.Log.ToString());
        Assert.Equal("", chat.chatInput.text);
        bob.Say("hello from Bob");
        Assert.True(Until(() => chat.content.GetComponentsInChildren<Text>().Any(t => t.text.Contains("hello from Bob"))), GameFixture.Log.ToString());
        Assert.DoesNotContain("Exception:", GameFixture.Log.ToString());
    });

    [Fact]
    public void KickDisconnectsTheNamedPlayerAndTheLeavingIsAnnounced() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        Joined(manager, "Bob");
        manager.SendChatMessage("/kick Bob");
        Assert.True(Until(() => bob.disconnected), GameFixture.Log.ToString());
        Assert.True(Until(() => manager.PlayerList.Length == 1), GameFixture.Log.ToString());
        Assert.True(Until(() => seen.Any(m => m.type == ChatMessageType.Info_PlayerLeft && m.message == "Bob " + Translate.String("#LEFT_GAME"))), GameFixture.Log.ToString());
    });

    [Fact]
    public void AdminCommandsFromAClient() => Online((manager, seen) =>
    {
        ServerConfig.Instance.AdminPassword = "letmein";
        var bob = new Joiner("");
        bob.AddPlayer();
        var bobPlayer = Joined(manager, "Bob");
        Func<string, bool> reply = text => Until(() => bob.chat.Any(m => m.type == ChatMessageType.Announcement && m.message.Contains(text)));

        bob.Say("/players", ChatMessageType.Command);          // not an admin yet: nothing happens
        bob.Say("/admin " + "wrong".ToHash(), ChatMessageType.Command);
        Assert.True(reply("#POPUP_WRONG_PASSWORD"), GameFixture.Log.ToString());
        Assert.DoesNotContain(bob.chat, m => m.message.Contains(": Bob"));
        bob.Say("/admin " + "letmein".ToHash(), ChatMessageType.Command);
        Assert.True(reply("You have been given admin rights"), GameFixture.Log.ToString());
        Assert.True(bobPlayer.IsAdmin);

        bob.Say("/players", ChatMessageType.Command);
        Assert.True(reply("1: Bob"), GameFixture.Log.ToString());
        Assert.True(reply("0: " + manager.playerManager.Name), GameFixture.Log.ToString());

        bob.Say("/setnextmap Level_Nowhere", ChatMessageType.Command);
        Assert.True(reply("Too few parameters"), GameFixture.Log.ToString());
        bob.Say("/setnextmap Level_Nowhere Free Winter Noon 5", ChatMessageType.Command);
        Assert.True(reply("Failed to find map:Level_Nowhere"), GameFixture.Log.ToString());
        bob.Say("/setnextmap Level_Duck_Pond Biggest_Fish Spring Night 10", ChatMessageType.Command);
        Assert.True(Until(() => Game.CurrentCompetition.mapInfo.mapId == "Level_Duck_Pond" && bob.got.Contains((short)ChatMessageType.Protected_COMPETITION_SETUP)), GameFixture.Log.ToString());
        Assert.Equal(CompetitionType.Biggest_Fish, Game.CurrentCompetition.competitionType);
        Assert.Equal("Level_Duck_Pond", manager.host.map);

        bob.Say("/nextmap", ChatMessageType.Command);          // no competition running: nothing to end
        bob.Say("/start", ChatMessageType.Command);            // the lobby's ForceStart: START_GAME to everyone
        Assert.True(Until(() => bob.got.Contains((short)ChatMessageType.Protected_START_GAME)), GameFixture.Log.ToString());
        Assert.True(Until(() => Configure.Instance.CurrentLevel != null), GameFixture.Log.ToString()); // the host's level loads
    });

    // Bob's command runs on the server's copy of his lobby player and the SyncVar it sets reaches Carl's copy; when Bob
    // leaves, his connection leaves the server's list and his player's object is destroyed on Carl's side.
    [Fact]
    public void ACommandReachesTheServerItsSyncVarTheOtherClientAndALeaverGoesThere() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        var bobPlayer = Joined(manager, "Bob");
        var carl = new Joiner("");
        carl.AddPlayer();
        uint bobId = bobPlayer.netId.Value;
        Assert.True(Until(() => carl.seen.Contains((MsgType.ObjectSpawn, bobId, ""))), GameFixture.Log.ToString());
        carl.seen.Clear();

        bob.Command(bobPlayer, "Cmd_SetLobbyReady", w => w.Write(true));
        Assert.True(Until(() => bobPlayer.LobbyReady), GameFixture.Log.ToString());
        Assert.True(Until(() => carl.seen.Contains((MsgType.UpdateVars, bobId, ""))), GameFixture.Log.ToString());

        bob.client.Disconnect();
        Assert.True(Until(() => carl.seen.Contains((MsgType.ObjectDestroy, bobId, ""))), GameFixture.Log.ToString());
        Assert.Equal(2, NetworkServer.connections.Count);
        OnlineLobby.Instance.ForceStart();
        Assert.True(Until(() => carl.got.Contains((short)ChatMessageType.Protected_START_GAME)), GameFixture.Log.ToString());
        Assert.DoesNotContain("Failed to send", GameFixture.Log.ToString());
    });

    // In the round, Bob's player drills (Cmd_SpawnHole): the server spawns the hole on Bob's side, then runs the client RPC
    // there (Rpc_ImDrilling) and on its own copy. The lake's hut, placed in the scene, reached Bob with its network id when
    // he became ready, and his entering it (Cmd_EnterHut) occupies it on the server and on his side.
    [Fact]
    public void AHoleDrilledForARemotePlayerAppearsOnItsClientWithTheRpcAndTheHutHeEntersIsOccupied() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        Joined(manager, "Bob");
        manager.SendChatMessage("/start");
        Assert.True(Until(() => bob.got.Contains((short)ChatMessageType.Protected_START_GAME) && Configure.Instance.CurrentLevel != null), GameFixture.Log.ToString());
        // Bob's process has loaded the level too and adds his player there, as OnlinePlayerManager.SpawnPlayer does.
        Assert.True(ClientScene.AddPlayer(bob.client.connection, 1, new PlayerPrefabMessage { playerPrefab = "Prefabs/Characters/OnlinePlayer1", startPos = new Vector3(8f, 0f, 9f), name = "Bob", colorHex = "#cc1919ff" }));
        UserPlayer bobs = null;
        Assert.True(Until(() => (bobs = Configure.Instance.CurrentLevel.Players.OfType<UserPlayer>().FirstOrDefault(p => p.connectionToClient?.hostId == 0)) != null), GameFixture.Log.ToString());

        bob.Command(bobs, "Cmd_SpawnHole", w => { w.Write(bobs.transform.position); w.Write(1); w.Write(false); });
        Assert.True(Until(() => bobs.MyHole != null), GameFixture.Log.ToString());
        uint hole = bobs.MyHole.netId.Value;
        Assert.True(Until(() => bob.seen.Contains((MsgType.ObjectSpawn, hole, ""))), GameFixture.Log.ToString());
        Assert.True(Until(() => bob.seen.Contains((MsgType.Rpc, bobs.netId.Value, "Rpc_ImDrilling"))), GameFixture.Log.ToString());
        Assert.True(bob.seen.IndexOf((MsgType.ObjectSpawn, hole, "")) < bob.seen.IndexOf((MsgType.Rpc, bobs.netId.Value, "Rpc_ImDrilling")));

        var hut = UnityEngine.Object.FindObjectOfType<FishingHut>();
        Assert.Contains((MsgType.ObjectSpawn, hut.netId.Value, ""), bob.seen);
        bob.Command(bobs, "Cmd_EnterHut", w => { w.Write(hut.netId); w.Write(true); });
        Assert.True(Until(() => hut.occupied), GameFixture.Log.ToString());
        Assert.True(Until(() => bob.seen.Contains((MsgType.UpdateVars, hut.netId.Value, ""))), GameFixture.Log.ToString());
        Assert.DoesNotContain("Exception:", GameFixture.Log.ToString());
    });

    // Five seconds into a timed round every process asks the server for the time left (message 213), the host's own client
    // too, which has no handler for the answer: its in-process link drops it without a word. A client process gets the
    // server's time left; a type that no handler takes, read from a client's connection, is still reported.
    [Fact]
    public void TheTimeLeftReachesAClientAndOnlyAnUnknownMessageFromTheNetworkIsReported() => Online((manager, seen) =>
    {
        var bob = new Joiner("");
        bob.AddPlayer();
        Joined(manager, "Bob");
        int told = -1;
        bob.client.RegisterHandler(213, m => told = m.ReadMessage<IntegerMessage>().value);
        manager.SendChatMessage("/start");
        Assert.True(Until(() => Configure.Instance.CurrentLevel != null), GameFixture.Log.ToString());
        Assert.NotEqual(CompetitionType.Free, Game.CurrentCompetition.competitionType);
        GameFixture.Frames(40, 0.25f);                      // past the level's five-second wait
        bob.client.Send(213, new EmptyMessage());
        Assert.True(Until(() => told >= 0), GameFixture.Log.ToString());
        Assert.InRange(told / 10000f, Game.CurrentCompetition.timeLeft - 1f, Game.CurrentCompetition.timeLeft + 1f);
        Assert.DoesNotContain("Unknown message ID", GameFixture.Log.ToString());

        bob.client.Send(300, new EmptyMessage());
        Assert.True(Until(() => GameFixture.Log.ToString().Contains("Unknown message ID 300 connId:1")), GameFixture.Log.ToString());
    });
}
