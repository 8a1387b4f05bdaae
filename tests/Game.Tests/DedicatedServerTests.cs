using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class DedicatedServerTests
{
    static void Fresh()
    {
        Engine.Reset();
        Engine.DataPath = GameFixture.NewDataFolder();
        NetworkServer.dontListen = true;
    }

    // The -configure file and server.cfg go through the same lines (Path.Combine with the working folder, then
    // INIParser.Open); the test host's command line cannot be changed, so server.cfg in the working folder stands for both.
    [Fact]
    public void ServerConfigReadsServerCfgInTheWorkingFolderElseTheBundledResource()
    {
        Fresh();
        NetworkManager.singleton = new GameObject("MyNetworkManager").AddComponent<MyNetworkManager>();
        string cwd = Directory.GetCurrentDirectory();
        int port = LobbyManager.DEFAULT_PORT, outPort = LobbyManager.OUT_PORT;
        bool fights = Configure.Instance.FishFights;
        try
        {
            Directory.SetCurrentDirectory(GameFixture.NewDataFolder());
            var bundled = new ServerConfig();
            bundled.Load();
            Assert.Equal("admin", bundled.AdminPassword); // null until a [Server] section is read
            Assert.Equal("Icelakes Server", bundled.Name);
            Assert.Equal("Level_Forest_Lake", Assert.Single(bundled.Maps).Level);

            string dir = GameFixture.NewDataFolder();
            File.WriteAllText(Path.Combine(dir, "server.cfg"),
                "[Server]\nName=Test Lake\nMaxPlayers=8\nPort=7790\nOutPort=7791\nAdminPassword=secret\nFishNotifications=true\nFishFight=false\n" +
                "[Map1]\nLevel=Level_Duck_Pond\nGameMode=Biggest_Fish\nTimeLimit=10\nSeason=Spring\nDayTime=Night\n" +
                "[Map2]\nLevel=No_Such_Lake\n[Map4]\nLevel=Level_Duck_Pond\n");
            Directory.SetCurrentDirectory(dir);
            var config = new ServerConfig();
            config.Load();
            Assert.Equal("Test Lake", config.Name);
            Assert.Equal(8, config.MaxPlayers);
            Assert.Equal(7790, config.Port);
            Assert.Equal("secret", config.AdminPassword);
            Assert.Equal(7790, LobbyManager.DEFAULT_PORT);
            Assert.Equal(7791, LobbyManager.OUT_PORT);
            Assert.True(((MyNetworkManager)NetworkManager.singleton).ShowNotifications);
            Assert.False(Configure.Instance.FishFights);
            Assert.Equal(2, config.Maps.Length); // Map4 is past the gap
            Assert.Equal(new ServerConfig.ServerMapConfig { Level = "Level_Duck_Pond", GameMode = CompetitionType.Biggest_Fish, TimeLimit = 10, Season = Season.Spring, DayTime = TimeOfDay.Night }, config.Maps[0]);
            Assert.Equal(new ServerConfig.ServerMapConfig { Level = "Level_Forest_Lake", GameMode = CompetitionType.Total_Weight, TimeLimit = 30, Season = Season.Winter, DayTime = TimeOfDay.Evening }, config.Maps[1]);
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            LobbyManager.DEFAULT_PORT = port;
            LobbyManager.OUT_PORT = outPort;
            Configure.Instance.FishFights = fights;
        }
    }

    [Fact]
    public void GetNextMapCyclesThroughTheMaps()
    {
        Fresh();
        var config = new ServerConfig();
        config.Maps = new ServerConfig.ServerMapConfig[3];
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, new[] { config.GetNextMap(), config.GetNextMap(), config.GetNextMap(), config.GetNextMap(), config.GetNextMap() });
    }

    // Two maps of a minute each: the lobby's countdown (5 s once a player is in, here /start) starts round 1, its end goes
    // straight to the results (no ad popup waits on a server), which load map 2 into the lobby; round 2 brings back map 1.
    [Fact]
    public void TheServerPlaysARoundAndRotatesThroughItsMaps()
    {
        try
        {
            GameFixture.Boot(null, "-batchmode");
            NetworkServer.dontListen = true;
            Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<ServerConsole>() != null, 10), GameFixture.Log.ToString());
            // DedicatedServer.Start stops without -batchmode on the test host's command line: set up as it does.
            Configure.Instance.Dedicated = Configure.Instance.IsOnline = true;
            ServerConfig.Instance.Maps = new[]
            {
                new ServerConfig.ServerMapConfig { Level = "Level_Forest_Lake", GameMode = CompetitionType.Total_Weight, TimeLimit = 1, Season = Season.Winter, DayTime = TimeOfDay.Evening },
                new ServerConfig.ServerMapConfig { Level = "Level_Duck_Pond", GameMode = CompetitionType.Biggest_Fish, TimeLimit = 1, Season = Season.Spring, DayTime = TimeOfDay.Morning },
            };
            typeof(DedicatedServer).GetField("networkManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, NetworkManager.singleton);
            DedicatedServer.NextMap();
            void InLobbyWith(string map)
            {
                Assert.True(GameFixture.RunUntil(() => OnlineLobby.InLobby && OnlineLobby.Instance.isActiveAndEnabled, 100), GameFixture.Log.ToString());
                Assert.Equal(map, Game.CurrentCompetition.mapInfo.mapId);
                Assert.Equal(map, Configure.Instance.ActiveLevel);
            }
            foreach (string map in new[] { "Level_Forest_Lake", "Level_Duck_Pond" })
            {
                InLobbyWith(map);
                OnlineLobby.Instance.ForceStart();
                Assert.True(GameFixture.RunUntil(() => Configure.Instance.CurrentLevel && Game.CurrentCompetition.hasStarted, 300), GameFixture.Log.ToString());
                Time.timeScale = 10f;
                Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<CompetitionResults>() != null, 500), GameFixture.Log.ToString());
            }
            InLobbyWith("Level_Forest_Lake");
            Assert.DoesNotContain("Exception:", GameFixture.Log.ToString());
        }
        finally
        {
            Engine.Reset();
            GameFixture.ForgetStaticState();
        }
    }

    [Fact]
    public void AnOperatorLineReachesTheChatOfTheHostedServer()
    {
        TextReader stdin = Console.In;
        var seen = new List<ChatMessage>();
        MyNetworkManager.ChatEvent onChat = m => seen.Add(m);
        var typed = new AnonymousPipeServerStream(PipeDirection.Out);
        try
        {
            // Standard input is a pipe the test types into once the server is up, as an operator would.
            Console.SetIn(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, typed.ClientSafePipeHandle)));
            // -batchmode builds DedicatedServerScreen, whose Start adds DedicatedServer, whose Awake adds the ServerConsole.
            GameFixture.Boot(null, "-batchmode");
            NetworkServer.dontListen = true;
            Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<ServerConsole>() != null, 10), GameFixture.Log.ToString());
            MyNetworkManager.onChatReceive += onChat;

            // DedicatedServer.Start stops without -batchmode on the test host's command line: host as it and NextMap do.
            Configure.Instance.Dedicated = Configure.Instance.IsOnline = true;
            MyNetworkManager manager = (MyNetworkManager)NetworkManager.singleton;
            Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Evening, CompetitionType.Total_Weight, Season.Winter, 30, false);
            manager.CreateHost(new HostData { name = "Test Lake", maxPlayers = 4, map = "Level_Forest_Lake", season = "Winter", dayTime = "Evening", time = "30" });
            Assert.True(GameFixture.RunUntil(() => manager.playerManager != null), GameFixture.Log.ToString());

            var operatorInput = new StreamWriter(typed) { AutoFlush = true };
            operatorInput.Write("\nhello from the operator\n");
            for (int i = 0; i < 200 && !seen.Exists(m => m.message == "hello from the operator"); i++)
            {
                Engine.Step(0.02f);
                Thread.Sleep(5);
            }
            ChatMessage got = seen.Find(m => m.message == "hello from the operator");
            Assert.True(got != null, GameFixture.Log.ToString());
            Assert.Equal(ChatMessageType.Chat, got.type);
            Assert.Equal("SERVER", got.sender);
            Assert.DoesNotContain(seen, m => m.type == ChatMessageType.Chat && string.IsNullOrEmpty(m.message));
        }
        finally
        {
            typed.Dispose();
            Console.SetIn(stdin);
            MyNetworkManager.onChatReceive -= onChat;
            Engine.Reset();
            GameFixture.ForgetStaticState();
        }
    }
}
