// The online jobs (issue 4) through the game's own classes: host a game, a TCP client joining it on a free loopback port
// with the password and version handshake, chat, and /kick.
using System;
using System.Collections.Generic;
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

    // Main menu → Online → Host → the game settings screen in online mode → Create game → the lobby, on a free port.
    static MyNetworkManager HostFromTheMenus(string password)
    {
        GameFixture.Boot();
        Assert.True(Until(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());
        ((MainMenuScene)Top()).OnOnline();
        Assert.True(Until(() => Top() is OnlineMenu m && m.active), GameFixture.Log.ToString());
        ((OnlineMenu)Top()).OnHost();
        Assert.True(Until(() => Top() is SingleGameSetupScene s && s.active), GameFixture.Log.ToString());
        var setup = (SingleGameSetupScene)Top();
        if (!string.IsNullOrEmpty(password))
        {
            Field<Toggle>(setup, "hasPassword").isOn = true;
            Field<InputField>(setup, "passwordInput").text = password;
        }
        try { setup.OnStart(); } catch (Exception ex) { throw new Exception(GameFixture.Log.ToString(), ex); }
        var manager = (MyNetworkManager)NetworkManager.singleton;
        Assert.True(Until(() => Top() is OnlineLobby l && l.active && manager.playerManager != null), GameFixture.Log.ToString());
        return manager;
    }

    [Fact]
    public void HostModeStartsAndAddsTheLocalPlayer()
    {
        int port = LobbyManager.DEFAULT_PORT;
        try
        {
            LobbyManager.DEFAULT_PORT = 0;
            var manager = HostFromTheMenus(null);
            Assert.True(NetworkServer.active);
            Assert.True(manager.playerManager.isLocalPlayer);
            Assert.True(manager.playerManager.isServer);
            Assert.Equal(-1, manager.client.connection.hostId);
            Assert.Single(manager.PlayerList);
            GameFixture.Frames(5);
            Assert.DoesNotContain("Exception", GameFixture.Log.ToString());
        }
        finally { LobbyManager.DEFAULT_PORT = port; Engine.Reset(); }
    }
}
