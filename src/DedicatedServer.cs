/*
 * Runs the game as a headless dedicated server. Awake attaches a console whose typed lines go out
 * as chat, and reads the +port and +outport values from the command line into LobbyManager. Start
 * stops unless -batchmode was passed. Otherwise it marks the configuration as dedicated and
 * online, loads ServerConfig, prints received chat to the console, and starts a coroutine that
 * waits for the network manager singleton before hosting. NextMap builds match settings from the
 * next configured map, installs a new Competition, and either creates the host or changes the
 * settings of the running server. The static networkManager field lets NextMap be called without
 * an instance, and NextMap does nothing while that field is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The primary server side script for handling game management.
/// All matchmaking and game ruling communication goes through this.
/// </summary>
public class DedicatedServer : MonoBehaviour
{
    /// <summary>
    /// Static so the static NextMap can reach it; it is null until Start or InitNetworkManager
    /// finds the singleton.
    /// </summary>
    static MyNetworkManager networkManager;
    ServerConsole serverConsole;
    
    void Awake()
    {
        // Each non-empty line typed into the server console is sent through SendChatMessage as a
        // Chat message.
        serverConsole = gameObject.AddComponent<ServerConsole>();
        serverConsole.OnInputText += Input_OnInputText;
        ////Obtain command line arguments here
        try
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // A flag only counts when a value follows it. For example, "+port 7777" sets
                // DEFAULT_PORT to 7777, while "+port abc" fails TryParse and leaves the default
                // unchanged.
                if (arg == "+port" && i + 1 < args.Length)
                {
                    int port = -1;
                    bool success = int.TryParse(args[i + 1], out port);
                    if (success)
                        LobbyManager.DEFAULT_PORT = port;
                }
                if (arg == "+outport" && i + 1 < args.Length)
                {
                    int port = -1;
                    bool success = int.TryParse(args[i + 1], out port);
                    if (success)
                        LobbyManager.OUT_PORT = port;
                }
            }
        }
        catch (Exception)
        {

        }
    }
    
    public void Start()
    {
        //Obtain command line arguments here
        try
        {
            string[] args = Environment.GetCommandLineArgs();

            // Without -batchmode the server prints how to launch and returns, so no configuration,
            // config load or hosting below runs.
            if (Array.IndexOf(args, "-batchmode") < 0)
            {
                Console.WriteLine("Launch the server with command line argument -batchmode");
                return;
            }
        }
        catch (Exception)
        {

        }

        Configure.Instance.Dedicated = true;
        Configure.Instance.IsOnline = true;

        ServerConfig.Instance.Load();

        Console.WriteLine("Ice Lakes - Dedicated Server");
        Console.WriteLine("Version: 1.8.5");
        Console.WriteLine("-----------------------------");
        MyNetworkManager.onChatReceive += ChatReceived;

        // The singleton may still be null at this point; InitNetworkManager assigns the field
        // again once the singleton exists.
        networkManager = (MyNetworkManager)MyNetworkManager.singleton;
        
        StartCoroutine(InitNetworkManager());
    }
    
    void Input_OnInputText(string line)
    {
        if(string.IsNullOrEmpty(line))
        { return; }

        ((MyNetworkManager)MyNetworkManager.singleton).SendChatMessage(line, ChatMessageType.Chat);
    }

    void ChatReceived(ChatMessage msg)
    {
        string message = string.Empty;
        // Plain chat is prefixed with the sender, as in "sender: text". Join and leave notices,
        // like every other type, print only the message text.
        switch (msg.type)
        {
            case ChatMessageType.Chat:
                message = string.Format("{0}: {1}", msg.sender, msg.message);
                break;
            case ChatMessageType.Info_PlayerJoin:
            case ChatMessageType.Info_PlayerLeft:
                message = string.Format("{0}", msg.message);
                break;
            default:
                message = string.Format("{0}", msg.message);
                break;
        }
        Console.WriteLine(message);
    }

    IEnumerator InitNetworkManager()
    {
        //needs to grab variable from server, not its own
        while (MyNetworkManager.singleton == null)
        {
            // Waits one frame at a time until the network manager singleton exists, then hosts.
            yield return null;
        }

        networkManager = (MyNetworkManager)MyNetworkManager.singleton;
        networkManager.discovery.Initialize();
        StartHosting();
    }

    void StartHosting()
    {
        Console.WriteLine("Server Name: " + ServerConfig.Instance.Name);
        Console.WriteLine("-----------------------------");
        NextMap();
    }

    /// <summary>
    /// Each call takes the map index from ServerConfig.GetNextMap, so repeated calls move through
    /// the configured maps.
    /// </summary>
    public static void NextMap()
    {
        if (!networkManager)
        {
            return;
        }

        HostData matchSettings = new HostData();

        matchSettings.name = ServerConfig.Instance.Name;
        matchSettings.maxPlayers = ServerConfig.Instance.MaxPlayers;
        matchSettings.password = ServerConfig.Instance.Password;

        // The same index is used for every read of Maps below, so all settings come from one map
        // entry.
        int nextMap = ServerConfig.Instance.GetNextMap();

        matchSettings.dayTime = ServerConfig.Instance.Maps[nextMap].DayTime.ToString();
        matchSettings.gameMode = (int)ServerConfig.Instance.Maps[nextMap].GameMode;
        matchSettings.map = ServerConfig.Instance.Maps[nextMap].Level;
        matchSettings.season = ServerConfig.Instance.Maps[nextMap].Season.ToString();
        matchSettings.time = ServerConfig.Instance.Maps[nextMap].TimeLimit.ToString();


        Game.CurrentCompetition = new Competition(matchSettings.map
            , ServerConfig.Instance.Maps[nextMap].DayTime
            , ServerConfig.Instance.Maps[nextMap].GameMode
            , ServerConfig.Instance.Maps[nextMap].Season
            , ServerConfig.Instance.Maps[nextMap].TimeLimit
            , false);

        Configure.Instance.ActiveLevel = ServerConfig.Instance.Maps[nextMap].Level;

        // TimeLimit is multiplied by 60; for example, a TimeLimit of 10 gives a timeLeft of 600.
        Game.CurrentCompetition.timeLeft = ServerConfig.Instance.Maps[nextMap].TimeLimit * 60;

        Console.WriteLine("Day Time: " + matchSettings.dayTime);
        Console.WriteLine("Gamemode: " + matchSettings.gameMode);
        Console.WriteLine("Level: " + matchSettings.map);
        Console.WriteLine("Season: " + matchSettings.season);
        Console.WriteLine("Max Players: " + matchSettings.maxPlayers);

        // The first call, before the server is active, creates the host; later calls only push the
        // new settings to the running server.
        if (!NetworkServer.active)
        {
            networkManager.CreateHost(matchSettings);
        }
        else
        {
            networkManager.ChangeCompetitionSettings(matchSettings);
        }
    }

}

public class DedicatedServerScreen : NorvaDex.GameScreen
{
    /// <summary>
    /// Adding the component here is what triggers DedicatedServer's Awake and Start.
    /// </summary>
    public override void Start()
    {
        base.Start();
        NorvaDex.ScreenManager.Instance.gameObject.AddComponent<DedicatedServer>();
    }
}
