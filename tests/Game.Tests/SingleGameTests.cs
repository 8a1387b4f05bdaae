// The single game (issue 5) through the game's own classes: the setup screen builds the competition, the level starts with
// the user and the AI rivals, a hole is drilled, fish are hooked, landed and lost, and the results pay the prize money.
using System;
using System.Linq;
using System.Reflection;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class SingleGameTests
{
    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();
    static LevelScene Level => Configure.Instance.CurrentLevel;
    static string Log => GameFixture.Log.ToString();

    // A new process starts without the game's static state: the level's static events, the fishing scene flag and the
    // user's configuration singleton outlive Engine.Reset, so they are dropped here.
    static void ForgetStaticState()
    {
        foreach (var f in typeof(LevelScene).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.FieldType == typeof(CompetitionEvent)) f.SetValue(null, null);
        LevelScene.HasStarted = false;
        FishingScene.Initialized = false;
        typeof(UserPlayerConfigure).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    // Boot → main menu → Single game: the setup screen.
    static SingleGameSetupScene OpenSetup()
    {
        ForgetStaticState();
        GameFixture.Boot();
        NetworkServer.dontListen = true;
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active), Log);
        ((MainMenuScene)Top()).OnSingleGame();
        Assert.True(GameFixture.RunUntil(() => Top() is SingleGameSetupScene s && s.active), Log);
        return (SingleGameSetupScene)Top();
    }

    static void Click(Transform list, int index) => list.GetChild(index).GetComponent<Button>().onClick.Invoke();

    // Start on the setup screen, then the countdown until the competition has started.
    static LevelScene StartLevel(SingleGameSetupScene setup)
    {
        setup.OnStart();
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.hasStarted, 200), Log);
        return Level;
    }

    [Fact]
    public void SetupBuildsTheCompetitionAndLoadsTheLake()
    {
        var setup = OpenSetup();
        Click(setup.transform.Find("mapList"), 1);                         // Level_Duck_Pond
        Click(setup.transform.Find("competitionTypesList"), (int)CompetitionType.Total_Amount);
        setup.OnBoutSeasonChange(1);                                        // Winter → Spring
        setup.OnBoutDaytimeChange(-1);                                      // Evening → Noon
        setup.OnBoutTimeChange(1);                                          // 10 minutes
        setup.ToggleFishFights(true);

        setup.OnStart();

        Competition c = Game.CurrentCompetition;
        Assert.Equal("Level_Duck_Pond", c.mapInfo.mapId);
        Assert.Equal(4, c.mapInfo.maxDepth);
        Assert.Equal(CompetitionType.Total_Amount, c.competitionType);
        Assert.Equal((Season)2, c.season);
        Assert.Equal((TimeOfDay)1, c.timeOfDay);
        Assert.Equal(10, c.competitionTime);
        Assert.Equal(600f, c.timeLeft);
        Assert.True(Configure.Instance.FishFights);
        Assert.Equal("Level_Duck_Pond", Configure.Instance.ActiveLevel);
        Assert.True(LoadingScene.IsLoading);

        Assert.True(GameFixture.RunUntil(() => Top() is LevelScene l && l.active), Log);
        Assert.Equal("Level_Duck_Pond", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(GameFixture.RunUntil(() => !LoadingScene.IsLoading), Log);
    }

    [Fact]
    public void TheLevelStartsWithTheUserAndAIRivalsAndTheClockRunsDown()
    {
        var setup = OpenSetup();
        int sixty = 0, fifteen = 0;
        LevelScene.On60SecondsLeft += () => sixty++;
        LevelScene.On15SecondsLeft += () => fifteen++;
        setup.OnStart();
        Assert.True(GameFixture.RunUntil(() => Level && Level.Players.Length == 8, 100), Log);

        // Everybody stands in the start area while the countdown runs.
        StartEndArea area = Level.GetComponent<StartEndArea>();
        Assert.Single(Level.Players.OfType<UserPlayer>());
        Assert.Same(Level.LocalPlayer, Level.Players.OfType<UserPlayer>().Single());
        Assert.Equal(7, Level.Players.OfType<AIPlayer>().Count());
        Assert.All(Level.Players, p => Assert.True(area.EndAreaContains(p.transform.position), p.playerName));
        Assert.False(Game.CurrentCompetition.hasStarted);
        Assert.Equal("05:00", Level.Timer.text);

        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.hasStarted, 100), Log);
        Assert.Equal(Player.PlayerState.Idle, Level.LocalPlayer.CurrentState);
        GameFixture.Frames(20);
        Assert.Equal("04:58", Level.Timer.text);
        Assert.All(Level.Players.OfType<AIPlayer>(), p => Assert.True(p.initialized));

        // The clock runs down with its warnings: back to the start at 120 s, then 60 and 15 s left.
        Time.timeScale = 10f;
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.timeLeft <= 100f, 300), Log);
        Assert.Equal("#GET_BACK_TO_STARTING_ZONE", UnityEngine.Object.FindObjectOfType<InfoPopupHandler>().text.text);
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.timeLeft <= 10f, 300), Log);
        Assert.Equal(1, sixty);
        Assert.Equal(1, fifteen);
    }
}
