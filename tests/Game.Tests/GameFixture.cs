// Shared test setup: boots the game through the start's own setup (UnityPlayer.Player.Boot) on a fresh engine and a
// temporary data folder, captures the log, and steps frames. Tests share the engine's static state, so none run in parallel.
using System;
using System.IO;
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
        // The key bindings singleton outlives Engine.Reset with the hotkey handlers of earlier players; a new process
        // starts without it.
        typeof(KeyBindings).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        dataFolder ??= NewDataFolder();
        Log = new StringWriter();
        Console.SetError(Log);
        Environment.SetEnvironmentVariable("ICEFISHING_DATA", dataFolder);
        try { UnityPlayer.Player.Boot(args); }
        finally { Environment.SetEnvironmentVariable("ICEFISHING_DATA", null); }
        return dataFolder;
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
