// Shared test setup: boots the game through the start's own setup (UnityPlayer.Player.Boot) on a fresh engine and a
// temporary data folder, captures the log, and steps frames. Tests share the engine's static state, so none run in parallel.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameFixture
{
    public static StringWriter Log;

    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "icefishing-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Resets the engine and boots as `ICEFISHING_DATA=<dataFolder> dotnet run --project stubs/UnityPlayer -- args` would.
    public static string Boot(string dataFolder = null, params string[] args)
    {
        // No test synchronization context: xunit would wait at the end of the test for the async work the game leaves
        // running (the NAT router search that MyNetworkManager starts), as a player process would not.
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        Engine.Reset();
        ForgetStaticState();
        dataFolder ??= NewDataFolder();
        Log = new StringWriter();
        Console.SetError(Log);
        Environment.SetEnvironmentVariable("ICEFISHING_DATA", dataFolder);
        try { UnityPlayer.Player.Boot(args); }
        finally { Environment.SetEnvironmentVariable("ICEFISHING_DATA", null); }
        return dataFolder;
    }

    // A new process starts without the game's static state, which outlives Engine.Reset (it runs no OnDisable or
    // OnDestroy): the lazy singletons (settings, user configuration, key bindings with the hotkey handlers of earlier
    // players, the running tournament, the server's settings), the fish data (read under the process's culture), the open
    // database connections, the level's static events and flags and the equipment panels' shared flags and events.
    public static void ForgetStaticState()
    {
        const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(Configure).GetField("instance", S).SetValue(null, null);
        typeof(UserPlayerConfigure).GetField("initialized", S).SetValue(null, false);
        typeof(KeyBindings).GetField("instance", S).SetValue(null, null);
        typeof(TournamentSetup).GetField("instance", S).SetValue(null, null);
        typeof(ServerConfig).GetField("instance", S).SetValue(null, null);
        typeof(FishStats).GetField("initialized", S).SetValue(null, false);
        Game.CurrentTournament = null;
        ((IDictionary)typeof(DatabaseConnection).GetField("databases", S).GetValue(null)).Clear();
        foreach (var f in typeof(LevelScene).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.FieldType == typeof(CompetitionEvent)) f.SetValue(null, null);
        LevelScene.HasStarted = false;
        FishingScene.Initialized = false;
        typeof(OnlineLobby).GetProperty("InLobby").SetValue(null, false);
        typeof(EquipmentPanel).GetField("panelInTransition", S).SetValue(null, false);
        typeof(EquipmentPanel).GetProperty("PanelDisplaying").SetValue(null, false);
        EquipmentPanel.PanelOpen = null;
        EquipmentButton.OnItemSelect = null;
    }

    public static void Frames(int count, float deltaTime = 0.1f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }

    public static bool RunUntil(Func<bool> done, int maxFrames = 200, float deltaTime = 0.1f)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done()) return true;
            Engine.Step(deltaTime);
        }
        return done();
    }
}
