// The menus through the game's own screens: statistics, player profile, achievements, leaderboards,
// settings, key rebinding, help and the demo menu.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();
    static string Log => GameFixture.Log.ToString();
    static void NoException() => Assert.DoesNotContain("Exception:", Log);
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();
    static IEnumerable<Transform> Children(Transform t) => t.Cast<Transform>();

    static MainMenuScene Boot(string folder = null)
    {
        GameFixture.Boot(folder);
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active), Log);
        return (MainMenuScene)Top();
    }

    static T Open<T>(Action open) where T : GameScreen
    {
        open();
        Assert.True(GameFixture.RunUntil(() => Top() is T s && s.active, 20), typeof(T).Name + " is not on top\n" + Log);
        GameFixture.Frames(1);                                               // a popup starts in the next frame
        return (T)Top();
    }

    static void BackTo(GameScreen screen)
    {
        ScreenManager.Instance.Back();
        Assert.True(GameFixture.RunUntil(() => Top() == screen && screen.active, 20), Log);
    }

    static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        GameFixture.Frames(1);
        Input.SetKey(key, false);
        GameFixture.Frames(1);
    }

    // A catch as UserPlayer.Rpc_AddCaughtFish records it.
    static FishStatistic Catch(Fishes fish, float weight, string map, float x, float y) => new FishStatistic
    {
        FishID = (int)fish, Season = (int)Season.Winter, DayTime = (int)TimeOfDay.Noon, Sky = (int)WeatherType.Snowing, Temperature = -5,
        WindSpeed = 3f, WindRotation = 90f, Weight = weight, CoordX = x, CoordY = y, Depth = 4f, Map = map,
        DateTime = "2024-01-15T10:30:00", Rod = "#ROD_1", Jig = "#JIG_MOR_1", Bait = "#BAIT_1", Hook = "#HOOK_1"
    };

    [Fact]
    public void StatisticsListMapsSpeciesDetailsAndHeatMapAndTheSettingsResetEmptiesThem()
    {
        var menu = Boot();
        // What UserPlayer.OnCompetitionQuit stores after two competitions.
        DatabaseConnection.GetConnection(DatabaseConnection.DEFAULT_DATABASE).AddStats(new[] {
            Catch(Fishes.Perch, 300f, "Level_Forest_Lake", 0.5f, 0.5f), Catch(Fishes.Perch, 450f, "Level_Forest_Lake", 0.52f, 0.5f),
            Catch(Fishes.Perch, 200f, "Level_Forest_Lake", 0.2f, 0.7f), Catch(Fishes.Pike, 2500f, "Level_Forest_Lake", 0.3f, 0.4f),
            Catch(Fishes.Tench, 800f, "Level_Duck_Pond", 0.6f, 0.4f) });

        // The first map opens with its species ("all" first) and the heat map of all its catches.
        var stats = Open<StatisticsScreen>(menu.OnStatistics);
        GameFixture.Frames(3);
        string[] species = Children(stats.fishesList.transform).Select(t => t.GetComponent<ListItemButton>().Label).ToArray();
        Assert.Equal(3, species.Length);
        Assert.Contains(FishStats.GetFishName(Fishes.Perch) + "\n3", species[1] + species[2]);
        Assert.Contains(stats.specieLocationImage.sprite.texture.GetPixels(), c => c.r > 0f);

        // A species' details: its catches, the heaviest first and shown, with date, weather, place and gear.
        string pikeName = FishStats.GetFishName(Fishes.Pike);
        Transform pike = Children(stats.fishesList.transform).First(t => t.GetComponent<ListItemButton>().Label.StartsWith(pikeName));
        Click(pike.GetComponent<ListItemDualButtons>().secondaryButton);
        GameFixture.Frames(2);
        Assert.Single(Children(stats.fishList.transform));
        Assert.Equal(pikeName, stats.fishDetailsTitle.text);
        Assert.Equal(4, stats.fishStatList.transform.childCount);
        Assert.Contains(stats.fishStatList.GetComponentsInChildren<LabelWithDetails>(), l => l.Label == string.Format("{0:F2},{1:F2}", 0.3f, 0.4f));
        Assert.Contains(stats.fishStatList.GetComponentsInChildren<LabelWithDetails>(), l => l.Label == Translate.String("#JIG_MOR_1"));
        ScreenManager.Instance.Back();                                   // closes the details, the screen stays
        Assert.Same(stats, Top());

        Click(stats.mapList.transform.GetChild(1));                      // Level_Duck_Pond: "all" and the tench
        GameFixture.Frames(3);
        Assert.Equal(2, stats.fishesList.transform.childCount);
        BackTo(menu);

        var settings = Open<SettingsScene>(menu.OnSettings);
        settings.OnResetStatistics();
        Assert.Equal(Translate.String("#POPUP_TITLE_STATS_RESET"), ((PopupScreen)Top()).title.text);
        ((PopupScreen)Top()).ClosePopup(true);
        Assert.Equal(0, DatabaseConnection.GetConnection(DatabaseConnection.DEFAULT_DATABASE).LoadAll().Count());
        NoException();
    }

    [Fact]
    public void PlayerProfileIsConfirmedAnnouncedAndSaved()
    {
        string folder = GameFixture.NewDataFolder();
        var menu = Boot(folder);
        var profile = Open<PlayerSettingsScene>(menu.OnPlayerSettings);
        Assert.NotEmpty(Children(profile.recordListContent));              // play records shown on opening
        string oldName = UserPlayerConfigure.UserName;

        profile.input.text = "Ice Angler";
        profile.SelectCharacter(5);
        profile.SelectColor(1);
        profile.SelectHat(1);
        profile.ToggleHandedness();
        Assert.Equal(Translate.String("#LEFT_HANDED"), profile.mobileHandedness.text);
        Assert.True(profile.modelChanger.leftHandRod.activeSelf);
        Assert.Equal(Translate.String("#NONE"), profile.mobileHat.text);  // the only hat entry is "none"

        profile.ToggleRecords();
        profile.PopulateCompetitionResults();
        GameFixture.Frames(1);
        Assert.Equal(2, profile.recordListContent.childCount);             // competitions and tournament ranks
        profile.OnBackButton();                                            // back first leaves the records
        Assert.Same(profile, Top());

        string announced = null;
        PlayerSettingsScene.PlayerNameChange heard = (from, to) => announced = from + ">" + to;
        PlayerSettingsScene.onPlayerNameChange += heard;                   // beside the game's own listeners (tournaments)
        try
        {
            profile.OnBackButton();
            var confirm = (PopupScreen)Top();
            Assert.Equal(Translate.String("#POPUP_TITLE_CONFIRM_CHANGES"), confirm.title.text);
            confirm.ClosePopup(true);
        }
        finally { PlayerSettingsScene.onPlayerNameChange -= heard; }
        Assert.Equal(oldName + ">Ice Angler", announced);
        Assert.True(GameFixture.RunUntil(() => Top() == menu && menu.active, 20), Log);
        NoException();

        Boot(folder);
        Assert.Equal("Ice Angler", UserPlayerConfigure.UserName);
        Assert.Equal(5, Configure.Instance.ActiveCharacterIndex);
        Assert.Equal(CharacterSetup.Instance.GetColor(1).ToHex(), Configure.Instance.CharacterColorHex);
        Assert.True(UserPlayerConfigure.Instance.LeftHanded);
    }

    [Fact]
    public void AchievementCountersMoveWithPlayAndComeBackFromTrivialData()
    {
        string folder = GameFixture.NewDataFolder();
        Boot(folder);
        AchievementManager am = AchievementManager.Instance;
        Assert.IsType<NullAchievementManager>(am);
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Night, CompetitionType.Total_Weight, Season.Winter, 5, false);

        // What a night competition reports: catches and a lost fish (UserPlayerFishingLogic), a bait used, the prize and a
        // purchase (PlayerInventory), holes and distance at the quit (UserPlayer), the win (CompetitionResults).
        am.GotFish(new CaughtFish(Fishes.Perch, 300f, 1f));
        am.GotFish(new CaughtFish(Fishes.Perch, 250f, 1f));
        am.GotFish(new CaughtFish(Fishes.Pike, 2500f, 1.2f));
        am.FishLost();
        inventory.UseConsumable("#BAIT_1");
        inventory.AddMoney(250);
        inventory.RemoveMoney(100);
        am.HolesDrilled += 3;
        am.DistanceWalked += 42.5f;
        am.CompetitionsWon++;
        am.CompetitionsWon_Night++;
        am.CompetitionCompleted(false);
        Assert.False(am.Achieved(Achievements.ACH_CATCH_FIRST));              // the null manager unlocks and reports nothing
        GameFixture.Frames(30);
        DataManager.Instance.Save();

        var s = new BinaryStorage("IceLakesData.bytes");
        Assert.True(s.Load());
        s.Seek("trivial_data", false);
        Assert.Equal(42.5f, s.ReadFloat(0f));
        Assert.Equal(new[] { 1, 1, 3, 100, 250 }, Enumerable.Range(0, 5).Select(_ => s.ReadInt(0)).ToArray());
        int playTime = s.ReadInt(0);
        Assert.True(playTime >= 3, "play time " + playTime);
        // baits, lost fish, then the per-species counts and the night wins
        Assert.Equal(new[] { 1, 1, 2, (int)Fishes.Perch, 2, (int)Fishes.Pike, 1, 1 }, Enumerable.Range(0, 8).Select(_ => s.ReadInt(0)).ToArray());
        s.Close();

        Boot(folder);
        am = AchievementManager.Instance;
        Assert.Equal((250, 100, 3, 42.5f, 1, 1), (am.MoneyEarned, am.MoneyUsed, am.HolesDrilled, am.DistanceWalked, am.CompetitionsCompleted, am.CompetitionsWon_Night));
        Assert.True(am.TotalPlayTime >= playTime);
    }

    [Fact]
    public void LeaderboardOpensAndPagesItsEmptyBoards()
    {
        var menu = Boot();
        var board = Open<Leaderboard>(menu.OnLeaderboards);
        Transform buttons = Field<Transform>(board, "fishList"), entries = Field<Transform>(board, "itemList");
        GameObject loading = Field<GameObject>(board, "loading");
        Assert.Equal(FishStats.FISH_TYPE_COUNT + 1, buttons.childCount);     // "all" and every species

        board.SetLeaderboardType((int)LeaderboardType.GLOBAL);
        Assert.False(loading.activeSelf);
        Click(buttons.GetChild(3));
        board.ChangePage(1);
        board.ChangePage(-1);
        board.SetLeaderboardType((int)LeaderboardType.FRIENDS);
        board.ToggleSelectedGroup();                                         // the maps' boards
        GameFixture.Frames(2);
        Assert.Equal(CompetitionSetup.Instance.GetMaps().Length, buttons.childCount);
        Click(buttons.GetChild(1));
        board.SetLeaderboardType((int)LeaderboardType.AROUND);
        board.ChangePage(-1);
        GameFixture.Frames(2);

        Assert.False(loading.activeSelf);
        Assert.Equal(0, entries.childCount);
        Assert.False(Field<Button>(board, "nextPageButton").interactable || Field<Button>(board, "prevPageButton").interactable);
        BackTo(menu);
        NoException();
    }

    [Fact]
    public void SettingsTabsSaveToConfigureAndPlayerPrefsAndResetRestoresDefaults()
    {
        var menu = Boot();
        var settings = Open<SettingsScene>(menu.OnSettings);
        var mobile = settings.GetComponent<SettingsMobile>();
        Assert.Equal(Configure.Instance.AudioVolume, mobile.audioVolume.value);

        mobile.OnAudioVolume(1);
        mobile.OnQuality(-1);                                                // a quality change needs a restart
        mobile.ToggleAccelerometer();
        mobile.OnDistanceUnitToggle();
        mobile.ToggleFpsLimit();
        mobile.OnLanguage(1);
        settings.OnSave();
        Assert.Equal(Translate.String("#POPUP_RESET_GAME_APPLY_CHANGES"), ((PopupScreen)Top()).content.text);
        ((PopupScreen)Top()).ClosePopup(true);
        Configure c = Configure.Instance;
        Assert.Equal((0.6f, 0, false, true, false), ((float)Math.Round(c.AudioVolume, 3), c.MobileQuality, c.Accelerometer, c.DistanceInFeet, c.Limit30fps));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("Volume"), 3);
        Assert.Equal((0, 0, 1, 0), (PlayerPrefs.GetInt("MobileQuality"), PlayerPrefs.GetInt("Accelerometer"), PlayerPrefs.GetInt("DistanceInFeet"), PlayerPrefs.GetInt("Limit30fps")));
        Assert.Equal("zh-cn", c.Language);                                   // the language stays as the code pins it
        Assert.Equal("zh-cn", PlayerPrefs.GetString("Language"));

        settings.OnReset();
        ((PopupScreen)Top()).ClosePopup(true);
        Assert.Equal((1f, 2, true, false), (c.AudioVolume, c.MobileQuality, c.Accelerometer, c.DistanceInFeet));

        // The desktop panels sit under pcOptions, which this build's SettingsScene hides (its layout is forced mobile).
        settings.pcOptions.SetActive(true);
        var graphics = settings.GetComponentInChildren<SettingsGraphics>();
        var audio = settings.GetComponentInChildren<SettingsAudio>();
        var misc = settings.GetComponentInChildren<SettingsMisc>();
        settings.DisplaySettingsTab(graphics.gameObject);
        GameFixture.Frames(1);
        graphics.Load();
        graphics.OnShadowQuality(-1);
        graphics.ToggleVSync();
        graphics.OnAntiAlias(-1);
        graphics.Save();
        Assert.Equal((2, true, 2, 1, 4), (c.ShadowQuality, c.VSync, c.AntiAlias, QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing));
        settings.DisplaySettingsTab(audio.gameObject);
        audio.Load();
        audio.OnMusicVolume(-1);
        audio.ToggleMusicIngame();
        audio.Save();
        Assert.Equal((0.9f, true), ((float)Math.Round(c.MusicVolume, 3), c.MusicIngame));
        settings.DisplaySettingsTab(misc.gameObject);
        misc.Load();
        misc.ToggleTemperatureUnits();
        misc.ToggleChatTimeout(-1);
        misc.ToggleCameraMode();
        misc.Save();
        Assert.Equal((true, 15, false, "zh-cn"), (c.TemperatureInFahrenheit, c.ChatTimeout, c.RTSCamera, c.Language));
        DataManager.Instance.Save();
        Assert.Equal((2, 1, 1, 15, 0), (PlayerPrefs.GetInt("ShadowQuality"), PlayerPrefs.GetInt("MusicIngame"), PlayerPrefs.GetInt("TemperatureInFahrenheit"), PlayerPrefs.GetInt("ChatTimeout"), PlayerPrefs.GetInt("RTSCamera")));

        Screen.SetResolution(1600, 900, true);                               // the reset keeps the screen's own resolution
        graphics.Reset();
        audio.Reset();
        misc.Reset();
        Assert.Equal((3, true, 0, 0.25f, 20, false), (c.ShadowQuality, c.VSync, c.AntiAlias, c.MusicVolume, c.ChatTimeout, c.WeightInLBs));
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        graphics.OnAspectRatio(1);                                           // 16:10, for which the screen has no resolution
        Assert.Equal(string.Empty, graphics.labelResolution.text);
        NoException();
    }

    [Fact]
    public void KeyRebindingCapturesAKeyAsksWhenItIsInUseSavesAndResets()
    {
        var menu = Boot();
        var settings = Open<SettingsScene>(menu.OnSettings);
        settings.pcOptions.SetActive(true);                                  // the desktop panels (see the settings test)
        var keys = settings.GetComponentInChildren<SettingsKeyBinding>();
        settings.DisplaySettingsTab(keys.gameObject);
        GameFixture.Frames(2);
        KeyBindButton Row(string id) => keys.listContent.GetComponentsInChildren<KeyBindButton>().Single(b => b.ID == id);
        Assert.Equal(20, keys.listContent.transform.childCount);             // every rebindable action
        try
        {
            keys.ChangeKey(Row("up"));
            Assert.IsType<PopupKeyBind>(Top());
            Tap(KeyCode.K);                                                  // a free key is bound at once
            Assert.Same(settings, Top());
            Assert.Equal(KeyCode.K, KeyBindings.Instance.GetKeyCode("up"));
            Assert.Equal("K", Row("up").keyLabel.text);

            foreach (bool ok in new[] { false, true })
            {
                keys.ChangeKey(Row("down"));
                Tap(KeyCode.E);                                              // the drill's key: asked first
                var ask = (PopupScreen)Top();
                Assert.Equal(Translate.String("#POPUP_TITLE_KEY_IN_USE"), ask.title.text);
                ask.ClosePopup(ok);
                GameFixture.Frames(2);
                Assert.Same(settings, Top());
                Assert.Equal(ok ? (KeyCode.E, KeyCode.None) : (KeyCode.S, KeyCode.E), (KeyBindings.Instance.GetKeyCode("down"), KeyBindings.Instance.GetKeyCode("drill")));
            }
            keys.Save();
            Assert.Equal(((int)KeyCode.K, (int)KeyCode.E, 0), (PlayerPrefs.GetInt("KEY_up"), PlayerPrefs.GetInt("KEY_down"), PlayerPrefs.GetInt("KEY_drill")));

            keys.Reset();
            Assert.Equal((KeyCode.W, KeyCode.S, KeyCode.E), (KeyBindings.Instance.GetKeyCode("up"), KeyBindings.Instance.GetKeyCode("down"), KeyBindings.Instance.GetKeyCode("drill")));
            Assert.Equal((int)KeyCode.W, PlayerPrefs.GetInt("KEY_up"));
        }
        finally { KeyBindings.Instance.Reset(); }
        NoException();
    }

    [Fact]
    public void HelpCategoriesAndPagesTurnAndTheFishPagesCoverEverySpecies()
    {
        var menu = Boot();
        var help = Open<PopupHelp>(menu.OnHelp);
        GameObject game = Field<GameObject>(help, "gameGuide");
        help.ShowCategoryPage(1);
        Assert.True(game.activeSelf && game.transform.GetChild(1).gameObject.activeSelf);
        help.TurnPage(1);
        Assert.Equal(2, Field<int>(help, "activePage"));
        GameFixture.Frames(5);
        Input.SetMousePosition(new Vector3(1200f, 500f, 0f));              // a swipe to the left turns forward (and wraps)
        Input.SetMouseButton(0, true);
        GameFixture.Frames(1);
        Input.SetMousePosition(new Vector3(600f, 500f, 0f));
        GameFixture.Frames(1);
        Input.SetMouseButton(0, false);
        Assert.Equal(1, Field<int>(help, "activePage"));

        help.OnBackButton();                                                 // back to the categories
        Assert.Same(help, Top());
        help.ShowCategoryPage(3);
        var pages = new[] { Field<FishHelpPage>(help, "fishPage3"), Field<FishHelpPage>(help, "fishPage4") };
        var shown = new HashSet<string>();
        for (int i = 0; i < 2 + FishStats.FISH_TYPE_COUNT; i++)
        {
            help.TurnPage(1);
            int page = Field<int>(help, "activePage");
            if (page >= 3) shown.Add(Field<Text>(pages[page - 3], "fishTitle").text);
        }
        Assert.Equal(1, Field<int>(help, "activePage"));                     // wrapped to the first page
        Assert.Equal(Enumerable.Range(0, FishStats.FISH_TYPE_COUNT).Select(i => FishStats.GetFishName((Fishes)(1 << i))).ToHashSet(), shown);

        help.OnBackButton();
        BackTo(menu);
        NoException();
    }

    [Fact]
    public void DemoMenuOpensHelpAndADoubleClickGoesToTheMainMenu()
    {
        var menu = Boot();
        var demo = Open<DemoMenu>(menu.OpenDemoScene);
        demo.OnBackButton();                                                 // the demo has no back
        GameFixture.Frames(2);
        Assert.Same(demo, Top());
        Open<PopupHelp>(demo.OnHelp);
        BackTo(demo);

        demo.GoToMain();
        GameFixture.Frames(15);
        demo.GoToMain();                                                     // too late for a double click
        GameFixture.Frames(2);
        Assert.Same(demo, Top());
        demo.GoToMain();
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active, 20), Log);
        NoException();
    }

    // The demo menu's competition button starts its competition: a short bout on the forest lake.
    [Fact]
    public void TheDemoMenusCompetitionButtonStartsItsLevel()
    {
        var demo = Open<DemoMenu>(Boot().OpenDemoScene);
        UnityEngine.Networking.NetworkServer.dontListen = true;
        Click(demo.GetComponentInChildren<DemoCompetitionButton>());
        Competition c = Game.CurrentCompetition;
        Assert.Equal(("Level_Forest_Lake", CompetitionType.Total_Weight, Season.Winter, TimeOfDay.Noon, 5), (c.mapInfo.mapId, c.competitionType, c.season, c.timeOfDay, c.competitionTime));
        Assert.True(GameFixture.RunUntil(() => Top() is LevelScene l && l.active && c.hasStarted, 200), Log);
        NoException();
    }
}
