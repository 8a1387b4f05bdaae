// The start: boot to the main menu, open every main-menu screen and come back, and reload saved data.
using System;
using NorvaDex;
using UnityEngine;
using Xunit;

public class BootTests
{
    static MainMenuScene BootToMainMenu(string dataFolder = null)
    {
        GameFixture.Boot(dataFolder);
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active), GameFixture.Log.ToString());
        return (MainMenuScene)Top();
    }

    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();

    static void NoException() => Assert.DoesNotContain("Exception:", GameFixture.Log.ToString());

    [Fact]
    public void BootReachesTheMainMenu()
    {
        BootToMainMenu();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Game>());
        Assert.NotNull(SoundTable.Instance);
        Assert.NotNull(Game.characterSetup);
        Assert.IsType<MyNetworkManager>(UnityEngine.Networking.NetworkManager.singleton);
        Assert.False(Cursor.visible);
        Assert.Equal(-40f, Physics.gravity.y);
        string log = GameFixture.Log.ToString();
        Assert.Contains("Game version", log);
        Assert.Contains("Scene loaded: SplashScreen", log);
        Assert.Contains("Scene loaded: MainMenuScene", log);
        NoException();
    }

    [Fact]
    public void EveryMainMenuScreenOpensAndBackReturns()
    {
        var menu = BootToMainMenu();
        var screens = new (Action<MainMenuScene> open, Type screen)[]
        {
            (m => m.OnSingleGame(), typeof(SingleGameSetupScene)),
            (m => m.OnOnline(), typeof(OnlineMenu)),
            (m => m.OnStore(), typeof(ShopScene)),
            (m => m.OnTournaments(), typeof(TournamentsScene)),
            (m => m.OnStatistics(), typeof(StatisticsScreen)),
            (m => m.OnPlayerSettings(), typeof(PlayerSettingsScene)),
            (m => m.OnLeaderboards(), typeof(Leaderboard)),
            (m => m.OnSettings(), typeof(SettingsScene)),
            (m => m.OnHelp(), typeof(PopupHelp)),
            (m => m.OnExit(), typeof(PopupScreen)),
        };
        foreach (var (open, screen) in screens)
        {
            open(menu);
            Assert.True(GameFixture.RunUntil(() => Top() is GameScreen s && s.GetType() == screen && s.active, 20), screen.Name + " did not open\n" + GameFixture.Log);
            GameFixture.Frames(3);
            ScreenManager.Instance.Back();
            if (screen == typeof(SettingsScene))
            {
                // This build's Configure.Language is always zh-cn, which the settings' language table lacks, so leaving
                // the settings always asks whether to save them; cancelling leaves without saving.
                GameFixture.Frames(1);
                Assert.Equal("PopupOkCancel", Top()?.name);
                ScreenManager.Instance.Back();
            }
            Assert.True(GameFixture.RunUntil(() => Top() == menu && menu.active, 20), "back from " + screen.Name + ", top: " + Top() + "\n" + GameFixture.Log);
        }
        GameFixture.Frames(3);
        Assert.False(Engine.HasQuit);
        NoException();
    }

    [Fact]
    public void ASecondBootLoadsWhatTheFirstSaved()
    {
        string folder = GameFixture.NewDataFolder();
        BootToMainMenu(folder);
        Assert.Equal(0, Configure.Instance.GameStartedCount);
        UserPlayerConfigure.Instance.UserInventory.Money = 12345;
        DataManager.Instance.Save();
        UserPlayerConfigure.Instance.UserInventory.Money = 0;

        BootToMainMenu(folder);
        Assert.Equal(12345, UserPlayerConfigure.Instance.UserInventory.Money);
        Assert.Equal(1, Configure.Instance.GameStartedCount);
        NoException();
    }
}
