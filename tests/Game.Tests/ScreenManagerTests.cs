using System;
using System.IO;
using NorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ScreenManagerTests
{
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Step(0.02f);
    }

    [Fact]
    public void PushesAScreenAndAPopupThatReportsItsCloseAndGoesBack()
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "icefishing-tests", Guid.NewGuid().ToString("N"));
        // The first scene's roots, as the start builds them.
        ScreenManager manager = new GameObject("ScreenManager", typeof(EventSystem), typeof(StandaloneInputModule), typeof(AudioListener),
            typeof(SoundManager), typeof(ScreenManager)).GetComponent<ScreenManager>();
        GameObject game = new GameObject("Game");
        game.AddComponent<Game>();
        UnityEngine.Object.DontDestroyOnLoad(game);

        manager.ReplaceScene("MainMenuScene");
        Frames(3);
        GameObject menu = manager.PeekScene();
        Assert.NotNull(menu.GetComponent<MainMenuScene>());

        manager.PushScene("Leaderboard");
        Frames(3);
        GameObject board = manager.PeekScene();
        Assert.NotNull(board.GetComponent<Leaderboard>());
        Assert.False(menu.activeSelf);

        PopupScreen popup = manager.PushPopup("PopupOkCancel", "#POPUP_TITLE_QUIT_GAME", "#POPUP_QUIT_GAME");
        bool? closedWith = null;
        popup.OnClose += ok => closedWith = ok;
        Assert.Same(popup.gameObject, manager.PeekScene());
        popup.ClosePopup(true);
        Frames(1);
        Assert.Equal(true, closedWith);
        Assert.Same(board, manager.PeekScene());

        manager.Back();
        Frames(2);
        Assert.Same(menu, manager.PeekScene());
        Assert.True(menu.activeSelf);
        Assert.True(menu.GetComponent<MainMenuScene>().active);
    }
}
