// The single game through the game's own classes: the setup screen builds the competition, the level starts with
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

    // Boot (or a forfeit round's way back) → main menu → Single game: the setup screen.
    static SingleGameSetupScene OpenSetup(bool boot = true)
    {
        if (boot) GameFixture.Boot();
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
        // The rivals have picked their gear and head for the lake's fishing areas.
        Assert.All(Level.Players.OfType<AIPlayer>(), p => Assert.False(string.IsNullOrEmpty(p.Inventory.EquippedRod) || string.IsNullOrEmpty(p.Inventory.EquippedJig), p.playerName));
        Assert.All(Level.Players.OfType<AIPlayer>(), p => Assert.Equal(Player.PlayerState.Running, p.CurrentState));

        // The clock runs down with its warnings: back to the start at 120 s, then 60 and 15 s left.
        Time.timeScale = 10f;
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.timeLeft <= 100f, 300), Log);
        Assert.Equal("#GET_BACK_TO_STARTING_ZONE", UnityEngine.Object.FindObjectOfType<InfoPopupHandler>().text.text);
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.timeLeft <= 10f, 300), Log);
        Assert.Equal(1, sixty);
        Assert.Equal(1, fifteen);
    }

    // Walks to a spot on the ice by a touch that ends on the ground (CombinedMovement casts the pointer's ray through the
    // level camera) and drills there with the drill button's handler; the fishing scene plays the drilling, which lasts
    // 1.5 s per step of ice (low counts as two) plus 2 s per step of drill width. In the hole: fresh bait, a lure, leave.
    [Fact]
    public void ThePlayerWalksToATouchedSpotAndDrillsAHole()
    {
        StartLevel(OpenSetup());
        var me = (UserPlayer)Level.LocalPlayer;
        Vector3 spot = new Vector3(8f, 0f, 9f), start = me.transform.position;
        var stats = me.GetComponent<PlayStatsCounter>();
        float walked = stats.DistanceWalked;
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(spot));
        Input.SetTouch(true);
        GameFixture.Frames(2);
        Assert.Equal(Player.PlayerState.Idle, me.CurrentState);             // the player walks when the touch ends
        Input.SetTouch(false);
        Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Running, 5), Log);
        Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Idle, 100), Log);
        Assert.True(Vector3.Distance(new Vector3(me.transform.position.x, 0f, me.transform.position.z), spot) < 1f, me.transform.position.ToString());
        Assert.InRange(stats.DistanceWalked - walked, Vector3.Distance(start, spot) * Player.WORLD_UNIT_SCALE * 0.9f, float.MaxValue);

        Level.OnDrill();                                                    // the host's own RPCs run at the network updates
        Assert.True(GameFixture.RunUntil(() => me.MyHole != null, 3), Log);
        Assert.Equal(Player.PlayerState.Drilling, me.CurrentState);
        DrillHole hole = me.MyHole;
        Assert.Equal(1, hole.Size);                                         // the default drill is the light one
        FishingScene scene = null;
        Assert.True(GameFixture.RunUntil(() => (scene = UnityEngine.Object.FindObjectOfType<FishingScene>()) && scene.InDrillAnimation, 50), Log);
        float started = Time.time;
        Assert.True(GameFixture.RunUntil(() => !scene.InDrillAnimation, 200), Log);
        float drillTime = 1.5f * (2 + (int)LevelScene.IceThickness.High) + 2 * 1;      // winter ice, light drill: 8 s
        Assert.InRange(Time.time - started, drillTime, drillTime + 2f);
        Assert.Equal(Player.PlayerState.Fishing, me.CurrentState);
        Assert.Contains(Level.DrillHoles, p => Vector3.Distance(p, hole.transform.position) < 1f);
        Assert.True(GameFixture.RunUntil(() => me.FishingLogic.MyRodState == PlayerFishingLogic.RodState.Up, 50), Log);

        // Fresh bait and a lure each use one of the player's consumables; then the player leaves the hole for the ice.
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        int baits = inventory.GetConsumableAmount(inventory.EquippedBait);
        scene.RefreshBait();
        Assert.Equal(baits - 1, inventory.GetConsumableAmount(inventory.EquippedBait));
        Assert.Equal(1, me.FishingLogic.BaitState);
        inventory.AddConsumable("#LURE_1", 2);                              // as the shop sells them
        inventory.EquipItem("#LURE_1");
        scene.OnUseLure();
        Assert.Equal(1, inventory.GetConsumableAmount("#LURE_1"));
        Assert.True(GameFixture.RunUntil(() => me.FishingLogic.MyRodState == PlayerFishingLogic.RodState.Up, 100), Log);
        scene.LeaveScene();
        Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Idle, 100), Log);
        Assert.True(Level.levelCamera.activeSelf);
        Assert.False(scene.fishingUI.activeSelf);
        Assert.DoesNotContain("Exception:", Log);
    }

    // The lake's animals wander off the start; a player walking up to one (into its trigger) makes it flee at full speed, and
    // its run leaves footprints.
    [Fact]
    public void AnAnimalFleesFromThePlayerAndLeavesFootprints()
    {
        var setup = OpenSetup();
        UnityEngine.Random.InitState(3);
        StartLevel(setup);
        var me = (UserPlayer)Level.LocalPlayer;
        var animals = UnityEngine.Object.FindObjectsOfType<ScaredAnimal>();
        Assert.Equal(new[] { "Bear", "Stag", "Wolf" }, animals.Select(a => a.GetType().Name).OrderBy(n => n));
        ScaredAnimal bear = animals.OfType<Bear>().Single();
        var agent = bear.GetComponent<NavMeshAgent>();
        int Prints() => UnityEngine.Object.FindObjectsOfType<AnimalFootprints>().Sum(f => f.GetComponent<MeshFilter>().mesh.vertices
            .Count(v => Vector3.Distance(v, bear.transform.position) < 10f));
        Assert.Equal(0, Prints());
        Assert.True(GameFixture.RunUntil(() =>
        {
            if (me.CurrentState == Player.PlayerState.Idle && Physics.Raycast(Camera.main.ScreenPointToRay(
                Camera.main.WorldToScreenPoint(bear.transform.position)), out RaycastHit hit, 200f)) me.MoveToMouse(hit);
            return agent.speed == bear.fullSpeed;
        }, 1500), Log);
        GameFixture.Frames(20);
        Assert.True(Vector3.Distance(bear.transform.position, me.transform.position) > 15f);
        Assert.True(Prints() > 0);
        Assert.DoesNotContain("Exception:", Log);
    }

    // An AI fisherman walking into an animal's trigger makes it flee too; an animal wandering by the terrain's corner stays on
    // the terrain (its navmesh), the destinations it picks off the terrain brought onto it.
    [Fact]
    public void AnimalsFleeFromAIFishermenAndWanderOnTheTerrain()
    {
        var setup = OpenSetup();
        UnityEngine.Random.InitState(3);
        StartLevel(setup);
        ScaredAnimal bear = UnityEngine.Object.FindObjectOfType<Bear>(), stag = UnityEngine.Object.FindObjectOfType<Stag>();
        AIPlayer ai = Level.Players.OfType<AIPlayer>().First();
        Assert.True(GameFixture.RunUntil(() => Vector3.Distance(ai.transform.position, Level.LocalPlayer.transform.position) > 30f, 300), Log);
        bear.transform.position = ai.transform.position + ai.GetComponent<NavMeshAgent>().velocity.normalized * 15f;   // on its way
        Assert.True(GameFixture.RunUntil(() => bear.GetComponent<NavMeshAgent>().speed == bear.fullSpeed, 100), Log);

        Vector3 corner = new Vector3(1f, 0f, 1f);
        stag.transform.position = corner;
        Assert.False(GameFixture.RunUntil(() => stag.transform.position.x < 0f || stag.transform.position.z < 0f, 600), stag.transform.position.ToString());
        Assert.True(Vector3.Distance(stag.transform.position, corner) > 5f, stag.transform.position.ToString());
        Assert.DoesNotContain("Exception:", Log);
    }

    // Drills where the player stands and waits in the fishing scene until the jig is up.
    static (UserPlayer me, FishingScene scene, UserPlayerFishingLogic logic) AtTheHole()
    {
        var me = (UserPlayer)Level.LocalPlayer;
        var logic = (UserPlayerFishingLogic)me.FishingLogic;
        Level.OnDrill();
        FishingScene scene = null;
        Assert.True(GameFixture.RunUntil(() => (scene = UnityEngine.Object.FindObjectOfType<FishingScene>()) && scene.audioSource
            && !scene.InDrillAnimation && logic.MyRodState == PlayerFishingLogic.RodState.Up, 300), Log);
        return (me, scene, logic);
    }

    // Drills at the start, lowers the jig (the fishing button), raises it a little with the wheel and jigs it by dragging a
    // touch up and down until the server's fish timer makes a fish bite; then a quick swipe up pulls the line.
    static (UserPlayer me, FishingScene scene, UserPlayerFishingLogic logic) HookAFish(int seed, int boutTimeStep = 0)
    {
        var setup = OpenSetup();
        setup.OnBoutTimeChange(boutTimeStep);
        UnityEngine.Random.InitState(seed);                                 // the same rivals, weather and fish each run
        StartLevel(setup);
        Configure.Instance.Accelerometer = false;                           // the settings' tilt control off: the pointer moves the rod
        var (me, scene, logic) = AtTheHole();

        scene.OnChangeState();
        Assert.True(GameFixture.RunUntil(() => logic.MyRodState == PlayerFishingLogic.RodState.Down, 100), Log);
        float bottom = Level.GetWaterDepth(me.transform.position);
        Assert.Equal(bottom, logic.HookDepth, 2);                           // the jig goes to the bottom
        Input.SetAxis("Mouse ScrollWheel", -1f);                            // and the wheel raises it
        GameFixture.Frames(3);
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Assert.InRange(logic.HookDepth, 1f, bottom - 0.5f);
        Vector3 pointer = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
        Input.SetMousePosition(pointer);
        Input.SetTouch(true);
        int frame = 0;
        Assert.True(GameFixture.RunUntil(() =>
        {
            pointer.y = Screen.height / 2 + (frame++ % 2 == 0 ? 60 : -60);
            Input.SetMousePosition(pointer);
            return logic.FishTimer > PlayerFishingLogic.FISH_EAT_LIMIT;
        }, 1500), Log);
        pointer.y = Screen.height;                                          // a swipe up over 40 % of the screen pulls
        Input.SetMousePosition(pointer);
        Input.SetTouch(false);
        GameFixture.Frames(1);
        Assert.True(logic.fishFighting, Log);
        return (me, scene, logic);
    }

    // Reels by holding a touch while the line's tension allows it and lets go when it rises too high, until the fight ends.
    static void Fight(FishingScene scene, UserPlayerFishingLogic logic)
    {
        bool reeling = true;
        Assert.True(GameFixture.RunUntil(() =>
        {
            if (scene.Tension.Tension > 0.7f) reeling = false;
            else if (scene.Tension.Tension < 0.2f) reeling = true;
            Input.SetTouch(reeling);
            return !logic.fishFighting;
        }, 1500), Log);
        Input.SetTouch(false);
    }

    // The level UI's drill panel equips another owned drill (the hole is as wide); at the hole the lure button is off with no
    // lure owned, and each fishing panel equips another owned rod, jig, hook, bait and lure, the gear changing in the scene.
    [Fact]
    public void ThePanelsEquipOtherOwnedGearInTheLevelAndAtTheHole()
    {
        var setup = OpenSetup();
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        foreach (string key in new[] { "#DRILL_2", "#ROD_2", "#JIG_MOR_2", "#HOOK_2" }) inventory.AddGear(key);     // as the shop sells them
        inventory.AddConsumable("#BAIT_2", 5);
        StartLevel(setup);
        void Equip(EquipmentPanel panel, string key)
        {
            panel.Display(panel.fadeTime);                                  // its button
            GameFixture.Frames(5);
            panel.GetComponentsInChildren<EquipmentButton>().Single(b => b.Key == key).GetComponent<Button>().onClick.Invoke();
            panel.CloseWindow();                                            // its OK button
        }
        Equip(Level.LevelUI.GetComponentInChildren<EquipmentPanel>(true), "#DRILL_2");

        var (me, scene, logic) = AtTheHole();
        Assert.Equal(2, me.MyHole.Size);
        Assert.False(scene.fishingUI.GetComponentInChildren<LureButtonController>().uiElement.interactable);
        inventory.AddConsumable("#LURE_1", 1);
        inventory.AddConsumable("#LURE_2", 1);
        float[] Multipliers(string name) => (float[])((float[])typeof(PlayerFishingLogic).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(logic)).Clone();
        float[] jig = Multipliers("jigMultipliers"), hook = Multipliers("hookMultipliers");
        var panels = scene.fishingUI.GetComponentsInChildren<EquipmentPanel>(true);
        foreach (var (type, key) in new[] { (EquipmentPanel.EquipmentType.Rod, "#ROD_2"), (EquipmentPanel.EquipmentType.Jig, "#JIG_MOR_2"),
            (EquipmentPanel.EquipmentType.Hook, "#HOOK_2"), (EquipmentPanel.EquipmentType.Bait, "#BAIT_2"), (EquipmentPanel.EquipmentType.Lure, "#LURE_1") })
        {
            Equip(panels.Single(p => p.myType == type), key);
            Assert.True(GameFixture.RunUntil(() => !scene.IsBusy && logic.MyRodState == PlayerFishingLogic.RodState.Up, 100), Log);   // the change's time
        }
        Assert.Equal(("#DRILL_2", "#ROD_2", "#JIG_MOR_2", "#HOOK_2", "#BAIT_2", "#LURE_1"), (inventory.EquippedDrill, inventory.EquippedRod,
            inventory.EquippedJig, inventory.EquippedHook, inventory.EquippedBait, inventory.EquippedLure));
        Assert.StartsWith("Rod2", scene.rodObject.name);
        Assert.Equal((ItemManager.JIG_MORMUSHKA, 2), (logic.equippedJigType, logic.equippedJigIndex));
        Assert.NotEqual(jig, Multipliers("jigMultipliers"));
        Assert.NotEqual(hook, Multipliers("hookMultipliers"));
        Assert.Equal(4, inventory.GetConsumableAmount("#BAIT_2"));          // the new bait is on the hook

        // Bait and a lure gained rebuild their lists at the next opening; the old buttons' handlers go with the buttons.
        int baitHandlers = inventory.onBaitUsed.GetInvocationList().Length, lureHandlers = inventory.onLureUsed.GetInvocationList().Length;
        inventory.AddConsumable("#BAIT_2", 1);
        inventory.AddConsumable("#LURE_1", 1);
        foreach (var panel in panels.Where(p => p.myType == EquipmentPanel.EquipmentType.Bait || p.myType == EquipmentPanel.EquipmentType.Lure))
        {
            panel.Display(panel.fadeTime);
            GameFixture.Frames(5);
            panel.CloseWindow();
        }
        Assert.Equal((baitHandlers, lureHandlers), (inventory.onBaitUsed.GetInvocationList().Length, inventory.onLureUsed.GetInvocationList().Length));
        Assert.DoesNotContain("Exception:", Log);
    }

    // Slush builds up in the hole in the cold, and the scoop key takes it out; with the jig down and the rod still, the rod
    // tutorial shows.
    [Fact]
    public void TheScoopKeyClearsTheSlushAndTheRodTutorialShows()
    {
        StartLevel(OpenSetup());
        var (me, scene, logic) = AtTheHole();
        Assert.True(GameFixture.RunUntil(() => scene.SceneSlush.SlushPercent > 0.1f, 500), Log);
        Press(KeyCode.R);
        Assert.InRange(scene.SceneSlush.SlushPercent, 0f, 0.05f);

        var tutorial = scene.fishingUI.GetComponentInChildren<RodTutorial>().GetComponent<Animator>();
        scene.OnChangeState();
        Assert.True(GameFixture.RunUntil(() => tutorial.GetCurrentAnimatorStateInfo(0).IsName("Show"), 100), Log);
        Assert.DoesNotContain("Exception:", Log);
    }

    // Leaving the hole and fishing at it again runs one fish timer, not the old one beside a new one: with the jig down and
    // jigged alike, the timer rises no faster than the first time.
    [Fact]
    public void TheFishTimerRisesNoFasterAfterLeavingTheHoleAndComingBack()
    {
        StartLevel(OpenSetup());
        float Rise()
        {
            var (me, scene, logic) = AtTheHole();
            Assert.True(GameFixture.RunUntil(() => scene.fishingUI.activeSelf && !scene.InDrillAnimation      // back at the hole
                && logic.MyRodState == PlayerFishingLogic.RodState.Up, 300), Log);
            scene.OnChangeState();
            Assert.True(GameFixture.RunUntil(() => logic.MyRodState == PlayerFishingLogic.RodState.Down, 100), Log);
            Vector3 pointer = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
            Input.SetTouch(true);
            for (int frame = 0; frame < 60; frame++)
            {
                pointer.y = Screen.height / 2 + (frame % 2 == 0 ? 60 : -60);
                Input.SetMousePosition(pointer);
                GameFixture.Frames(1);
            }
            Input.SetTouch(false);
            float rise = logic.FishTimer;                                   // from 0 when fishing started
            scene.LeaveScene();
            Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Idle && me.drill.myState == Drill.DrillingState.Idle, 200), Log);
            return rise;
        }
        float first = Rise();
        Assert.True(first > 0f);
        Assert.InRange(Rise(), first * 0.5f, first * 1.5f);
        Assert.DoesNotContain("Exception:", Log);
    }

    [Fact]
    public void AFishBitesIsFoughtAndLanded()
    {
        var (me, scene, logic) = HookAFish(5);
        Fight(scene, logic);

        Assert.Equal(1, me.CaughtFishAmount);
        CaughtFish fish = me.LastCaughtFish;
        Assert.True(fish.Size > 0f);
        Assert.Contains(fish.Type, Level.FishArray.Select(f => f.FishType));
        Assert.True(scene.HasFishHanging);
        var indicator = UnityEngine.Object.FindObjectOfType<CatchAFishIndicator>();
        Assert.True(GameFixture.RunUntil(() => indicator.fishLabel.text == FishStats.GetFish(fish.Type).Name, 100), Log);
        Assert.True(GameFixture.RunUntil(() => !scene.HasFishHanging && logic.MyRodState == PlayerFishingLogic.RodState.Up, 200), Log);
        Assert.DoesNotContain("Exception:", Log);
    }

    // On a machine whose culture writes decimals with a comma, FishData's and ItemData's dot decimals read as anywhere else:
    // the same seed, depth and bait give the same fish, of the same weight.
    [Fact]
    public void ACommaDecimalMachineGetsTheSameFish()
    {
        static CaughtFish Bite()
        {
            var setup = OpenSetup();
            UnityEngine.Random.InitState(5);
            StartLevel(setup);
            var logic = (PlayerFishingLogic)Level.LocalPlayer.FishingLogic;
            logic.HookDepth = 3f;
            logic.CallCmd_SetEquippedBait(2);
            return logic.PeekCaughtFish();
        }
        CaughtFish dot = Bite();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            CaughtFish comma = Bite();
            Assert.Equal((dot.Type, dot.Size), (comma.Type, comma.Size));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AFishIsLostWhenTheReeledLineBreaks()
    {
        var (me, scene, logic) = HookAFish(2);                               // a fish too heavy to be reeled in without a pause
        int lost = (int)typeof(AchievementManager).GetField("fishLost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AchievementManager.Instance);
        Input.SetMouseButton(0, true);                                      // reeling without a pause: the tension snaps the line
        Assert.True(GameFixture.RunUntil(() => !logic.fishFighting, 500), Log);
        Input.SetMouseButton(0, false);

        Assert.Equal(0, me.CaughtFishAmount);
        Assert.False(scene.HasFishHanging);
        Assert.Equal(lost + 1, (int)typeof(AchievementManager).GetField("fishLost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AchievementManager.Instance));
        Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<InfoPopupHandler>().text.text == "#LINE_BROKE", 200), Log);
        Assert.True(GameFixture.RunUntil(() => scene.JigControls.jig.activeSelf && logic.MyRodState == PlayerFishingLogic.RodState.Up, 200), Log);
        Assert.DoesNotContain("Exception:", Log);
    }

    // At time 0 the players inside the finish area are ranked, the ad popup is closed, the results screen pays the prize
    // for the user's rank into the inventory and saves; the catch is a row of FishStatistics.db; Continue goes to the menu.
    [Fact]
    public void TheCompetitionEndsWithResultsAndThePrizeMoneyIsSaved()
    {
        var (me, scene, logic) = HookAFish(5);
        Fight(scene, logic);
        Assert.Equal(1, me.CaughtFishAmount);
        CaughtFish fish = me.LastCaughtFish;
        string folder = Engine.DataPath;
        int money = UserPlayerConfigure.Instance.UserInventory.Money;
        int completed = AchievementManager.Instance.CompetitionsCompleted;

        PopupAd ad = null;
        Assert.True(GameFixture.RunUntil(() => (ad = UnityEngine.Object.FindObjectOfType<PopupAd>()), 3000), Log);
        Assert.Equal("00:00", Level.Timer.text);
        Assert.All(Level.Players.OfType<AIPlayer>(), p => Assert.True(Level.GetComponent<StartEndArea>().EndAreaContains(p.transform.position),
            p.playerName + " " + p.CurrentState + " " + p.transform.position));
        GameFixture.Frames(60);                                             // the ad's skip wait, in real time
        ad.OnContinue();
        Assert.True(GameFixture.RunUntil(() => Top() is CompetitionResults r && r.active, 50), Log);

        CompetitionStats.PlayerResults[] results = CompetitionStats.Instance.GetPlayerResults();
        Assert.Equal(8, results.Length);
        Assert.All(results, r => Assert.False(r.didNotFinish, r.name));          // the rivals came back in time
        Assert.Contains(results, r => r.name != UserPlayerConfigure.UserName && r.fishes.Length > 0);   // and fished
        CompetitionStats.PlayerResults mine = results.Single(r => r.name == UserPlayerConfigure.UserName);
        Assert.Equal(fish.Size, mine.GetWeight(CompetitionType.Total_Weight));
        int position = 1 + results.Count(r => r.GetScore(CompetitionType.Total_Weight) > mine.GetScore(CompetitionType.Total_Weight));
        int prize = CompetitionResults.SingleGameReward_SinglePlayer(Game.CurrentCompetition.competitionTime, position);
        Assert.True(prize > 0);
        Assert.Equal(money + prize, UserPlayerConfigure.Instance.UserInventory.Money);
        Assert.Equal(completed + 1, AchievementManager.Instance.CompetitionsCompleted);
        Assert.Contains(DatabaseConnection.GetConnection("FishStatistics.db", true).LoadFromMap("Level_Forest_Lake"),
            row => row.FishID == (int)fish.Type && row.Weight == fish.Size && row.Map == "Level_Forest_Lake");

        ((CompetitionResults)Top()).OnContinue();
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active, 50), Log);
        Assert.DoesNotContain("Exception:", Log);

        // The next start loads the money saved with the results.
        GameFixture.Boot(folder);
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active), Log);
        Assert.Equal(money + prize, UserPlayerConfigure.Instance.UserInventory.Money);
    }

    // A round's lake starts from the default lighting: after a Night round (its dark ambient), forfeited, a Morning round has
    // the default ambient.
    [Fact]
    public void AMorningRoundAfterANightRoundHasTheDefaultAmbient()
    {
        var setup = OpenSetup();
        setup.OnBoutDaytimeChange(1);                                       // Evening → Night
        StartLevel(setup);
        Assert.NotEqual(Color.gray, RenderSettings.ambientSkyColor);
        Level.OnBackButton();
        Assert.True(GameFixture.RunUntil(() => Top() is PauseScene p && p.active, 5), Log);
        ((PauseScene)Top()).OnExit();
        Assert.True(GameFixture.RunUntil(() => Top() is PopupScreen p && p.name == "PopupOkCancel", 5), Log);
        ((PopupScreen)Top()).ClosePopup(true);
        setup = OpenSetup(boot: false);
        setup.OnBoutDaytimeChange(-2);                                      // Evening → Morning
        StartLevel(setup);
        Assert.Equal(TimeOfDay.Morning, Game.CurrentCompetition.timeOfDay);
        Assert.Equal(Color.gray, RenderSettings.ambientSkyColor);
        Assert.DoesNotContain("Exception:", Log);
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        GameFixture.Frames(1);
        Input.SetKey(key, false);
        GameFixture.Frames(10);
    }

    // The level's world: the server's weather (sky, temperature, wind) changes on its timers and each change reaches the
    // level's indicators and sky; the camera key switches the view (third person stands behind the player) and the wheel zooms; the map key shows the map, the depth-map key
    // its depth colours.
    [Fact]
    public void TheServersWeatherReachesItsIndicators()
    {
        var setup = OpenSetup();
        setup.OnBoutTimeChange(4);                                          // 60 minutes, time enough for the sky to change
        UnityEngine.Random.InitState(7);
        StartLevel(setup);
        var weather = UnityEngine.Object.FindObjectOfType<WeatherIndicator>();
        var wind = UnityEngine.Object.FindObjectOfType<WindIndicator>();
        OnlineGameManager game = OnlineGameManager.Instance;
        string Sky(WeatherType sky) => sky == WeatherType.Sunny ? "spriteSunny" : sky == WeatherType.HalfCloudy ? "spriteHalfCloudy"
            : sky == WeatherType.Cloudy ? "spriteCloudy" : "spriteSnowing";
        void Shown()
        {
            Assert.Equal(Formatter.Temperature(game.Temperature), weather.temperatureLabel.text);
            Assert.Equal(Sky(game.Sky), weather.weatherIcon.sprite.name);
            Assert.Equal(game.WindSpeed + " m/s", wind.windSpeed.text);
        }
        GameFixture.Frames(2);
        Shown();
        Assert.InRange(game.Temperature, -26, -14);                        // winter: -15 to -25 at the start, then a degree at a time

        WeatherType first = game.Sky;
        Time.timeScale = 10f;
        Assert.True(GameFixture.RunUntil(() => game.Sky != first, 3000), Log);
        Shown();
        Time.timeScale = 1f;

        GameFixture.Frames(30);                                             // the level's sky layer has faded to the sky
        Assert.Equal(game.Sky > 0 ? 1f : 0f, UnityEngine.Object.FindObjectOfType<SkyboxController>().GetComponent<Renderer>().material.color.a);

        var camera = Camera.main.GetComponent<FollowCamera>();
        bool rts = Configure.Instance.RTSCamera;
        Press(KeyCode.C);
        Assert.Equal(!rts, Configure.Instance.RTSCamera);
        Vector3 seen = Level.LocalPlayer.transform.InverseTransformPoint(camera.transform.position);
        Assert.True(seen.z < -2f && seen.y > 1f, seen.ToString());          // third person: behind and above the player
        Press(KeyCode.C);
        Assert.Equal(rts, Configure.Instance.RTSCamera);
        float height = camera.height;
        Input.SetAxis("Mouse ScrollWheel", 1f);
        GameFixture.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Assert.True(camera.height < height);

        var map = UnityEngine.Object.FindObjectOfType<MapPanelController>();
        var mapCanvas = map.transform.Find("canvasGroup").GetComponent<CanvasGroup>();     // the panel's fading group
        bool depth = DepthMapButton.ShowingDepthMap;
        Press(KeyCode.M);
        Assert.Equal(1f, mapCanvas.alpha);
        Press(KeyCode.N);
        Assert.Equal(!depth, DepthMapButton.ShowingDepthMap);
        Press(KeyCode.M);
        Assert.Equal(0f, mapCanvas.alpha);
        Assert.DoesNotContain("Exception:", Log);
    }

    // The pause menu (the level's back button): it stops the clock; Continue goes on; Restart reloads the lake with a full
    // clock; Forfeit, once confirmed, quits to the menu and saves what the player did (the hole drilled).
    [Fact]
    public void ThePauseMenuContinuesRestartsAndForfeits()
    {
        StartLevel(OpenSetup());
        PauseScene Pause()
        {
            Level.OnBackButton();
            Assert.True(GameFixture.RunUntil(() => Top() is PauseScene p && p.active, 5), Log);
            GameFixture.Frames(1);
            return (PauseScene)Top();
        }
        void Confirm()
        {
            Assert.True(GameFixture.RunUntil(() => Top() is PopupScreen p && p.name == "PopupOkCancel", 5), Log);
            ((PopupScreen)Top()).ClosePopup(true);
        }

        Pause().ShowMapDetails();                                           // the map info popup, and back
        Assert.True(GameFixture.RunUntil(() => Top() is PopupMapInfo p && p.active, 5), Log);
        ScreenManager.Instance.Back();
        Assert.True(GameFixture.RunUntil(() => Top() is PauseScene p && p.active, 5), Log);
        Assert.Equal(0f, Time.timeScale);
        float left = Game.CurrentCompetition.timeLeft;
        GameFixture.Frames(10);
        Assert.Equal(left, Game.CurrentCompetition.timeLeft);
        ((PauseScene)Top()).OnContinue();
        GameFixture.Frames(10);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Game.CurrentCompetition.timeLeft < left);
        Assert.IsType<LevelScene>(Top());

        Pause().OnRestart();
        Confirm();
        Assert.True(GameFixture.RunUntil(() => Level && Level.Players.Length == 8 && !Game.CurrentCompetition.hasStarted, 50), Log);
        Assert.Equal(300f, Game.CurrentCompetition.timeLeft);
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.hasStarted, 100), Log);

        Level.OnDrill();
        Assert.True(GameFixture.RunUntil(() => Level.LocalPlayer.CurrentState == Player.PlayerState.Fishing, 50), Log);
        int holes = AchievementManager.Instance.HolesDrilled;
        Pause().OnExit();
        Confirm();
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active, 50), Log);
        Assert.Equal(holes + 1, AchievementManager.Instance.HolesDrilled);
        Assert.False(NetworkServer.active);
        Assert.DoesNotContain("Exception:", Log);
    }
}
