// Shop, equipment, fish market and hut, rewarded ads, tournaments (issue 6 jobs 1-5) through the game's own classes.
using System.Linq;
using System.Reflection;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopAndTournamentTests
{
    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();
    static string Log => GameFixture.Log.ToString();
    static PlayerInventory Inventory => UserPlayerConfigure.Instance.UserInventory;

    // A new run starts without the game's lazy singletons and the running tournament (they outlive Engine.Reset).
    static void ForgetStaticState()
    {
        const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(UserPlayerConfigure).GetField("initialized", S).SetValue(null, false);
        typeof(TournamentSetup).GetField("instance", S).SetValue(null, null);
        Game.CurrentTournament = null;
        typeof(EquipmentPanel).GetField("panelInTransition", S).SetValue(null, false);
        EquipmentPanel.PanelOpen = null;
        EquipmentButton.OnItemSelect = null;
    }

    static MainMenuScene BootToMenu(string folder = null)
    {
        ForgetStaticState();
        if (System.Environment.GetEnvironmentVariable("MENUA_RES") is string res) Engine.ResourcesPath = res;   // DEV ONLY
        GameFixture.Boot(folder);
        Assert.True(GameFixture.RunUntil(() => Top() is MainMenuScene m && m.active), Log);
        return (MainMenuScene)Top();
    }

    static T WaitTop<T>(int frames = 30) where T : GameScreen
    {
        Assert.True(GameFixture.RunUntil(() => Top() is T s && s.active, frames), typeof(T).Name + "\n" + Log);
        return (T)Top();
    }

    static ShopScene OpenShop(MainMenuScene menu)
    {
        menu.OnStore();
        var shop = WaitTop<ShopScene>();
        Assert.True(GameFixture.RunUntil(() => ShopButton(shop, "#JIG_MOR_1") != null, 20), Log + Dbg(shop));
        return shop;
    }

    static string Dbg(ShopScene shop)   // DEV
    {
        var bf = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        var p = shop.openAtStart;
        return " pit=" + typeof(EquipmentPanel).GetField("panelInTransition", bf).GetValue(null) + " hidden=" + typeof(EquipmentPanel).GetField("hidden", bf).GetValue(p)
            + " inT=" + typeof(EquipmentPanel).GetField("inTransition", bf).GetValue(p) + " dirty=" + typeof(EquipmentPanel).GetField("isDirty", bf).GetValue(p) + " act=" + p.gameObject.activeInHierarchy;
    }

    static ShopItemButton ShopButton(GameScreen shop, string key) =>
        shop.GetComponentsInChildren<ShopItemButton>().FirstOrDefault(b => b.Key == key && b.gameObject.activeInHierarchy);

    static void NoException() => Assert.False(Log.Contains("Exception:"), Log);

    [Fact]
    public void ShopSellsGearAndBaitShowsItemInfoAndSavesOnExit()
    {
        string folder = GameFixture.NewDataFolder();
        var menu = BootToMenu(folder);
        Assert.Equal(1000, Inventory.Money);
        var shop = OpenShop(menu);

        // The jig panel opens at start: every jig of ItemData with its ShopData price, the default ones owned.
        var panels = shop.GetComponentsInChildren<ShopEquipmentPanel>(true).ToDictionary(p => p.myType);
        Assert.Equal(3, panels.Count);
        Assert.Same(shop.openAtStart, panels[EquipmentPanel.EquipmentType.Jig]);
        string[] jigs = new[] { 0, 1, 2, 8, 9 }.SelectMany(t => ItemManager.Instance.GetItemList(t)).Select(i => i.id).ToArray();
        Assert.Equal(jigs, shop.GetComponentsInChildren<ShopItemButton>().Select(b => b.Key));
        var button = ShopButton(shop, "#JIG_MOR_2");
        Assert.Equal(200, button.Price);

        // Item info lists the fish the jig suits best (highest ItemData multiplier first).
        Fishes best = Enumerable.Range(0, FishStats.FISH_TYPE_COUNT).Select(i => (Fishes)(1 << i))
            .OrderByDescending(f => ItemManager.Instance.GetItemMultiplier(ItemManager.Instance.GetItem("#JIG_MOR_2"), f)).First();
        button.transform.Find("infoLabel").GetComponent<Button>().onClick.Invoke();   // the info button
        var info = WaitTop<ShopItemDetailWindow>();
        Assert.Equal("PopUpItemInfo", info.name);
        Assert.Contains(FishStats.GetFishName(best), info.content.text);
        info.OnBackButton();
        GameFixture.Frames(2);

        // Buying gear asks first, then takes the price and the jig joins the inventory.
        button.GetComponent<Button>().onClick.Invoke();
        var buy = WaitTop<ShopItemDetailWindow>();
        Assert.Equal("PopupBuy", buy.name);
        Assert.Equal(200, buy.Price);
        Assert.False(Inventory.Contains("#JIG_MOR_2"));
        buy.ClosePopup(true);
        Assert.True(Inventory.Contains("#JIG_MOR_2"));
        Assert.Equal(800, Inventory.Money);

        // Baits come in stacks of ten from the bait panel.
        panels[EquipmentPanel.EquipmentType.Bait].Display(0.2f);   // the bait tab
        Assert.True(GameFixture.RunUntil(() => ShopButton(shop, "#BAIT_2") != null, 20), Log);
        ShopButton(shop, "#BAIT_2").GetComponent<Button>().onClick.Invoke();
        WaitTop<ShopItemDetailWindow>().ClosePopup(true);
        Assert.Equal(ShopEquipmentPanel.CONSUMABLE_STACK_SIZE, Inventory.GetConsumableAmount("#BAIT_2"));
        Assert.Equal(720, Inventory.Money);

        // Leaving the shop saves; the next run has the new gear and money.
        WaitTop<ShopScene>().OnExit();
        WaitTop<MainMenuScene>();
        NoException();
        BootToMenu(folder);
        Assert.True(Inventory.Contains("#JIG_MOR_2"));
        Assert.Equal(10, Inventory.GetConsumableAmount("#BAIT_2"));
        Assert.Equal(720, Inventory.Money);
    }

    [Fact]
    public void ShopRefusesWhenMoneyIsShort()
    {
        var shop = OpenShop(BootToMenu());
        Inventory.Money = 250;
        ShopButton(shop, "#JIG_MOR_3").GetComponent<Button>().onClick.Invoke();
        var popup = WaitTop<PopupScreen>();
        Assert.Equal("PopupNotEnoughMoney", popup.name);
        popup.ClosePopup(true);
        GameFixture.Frames(1);
        Assert.Same(shop, Top());
        Assert.False(Inventory.Contains("#JIG_MOR_3"));
        Assert.Equal(250, Inventory.Money);
        NoException();
    }

    static string RowName(Component row) => row.transform.Find("playerName").GetComponent<Text>().text;

    [Fact]
    public void TournamentsArePagedChosenScheduledAndForfeitAsksFirst()
    {
        BootToMenu().OnTournaments();
        var scene = WaitTop<TournamentsScene>();

        // Seven tournaments from the Tournaments resource, six a page.
        Tournament[] all = TournamentSetup.Instance.GetTournaments();
        Assert.Equal(7, all.Length);
        Assert.Equal(2, scene.tournamentsList.childCount);
        Assert.Equal(6, scene.tournamentsList.GetChild(0).childCount);
        var buttons = scene.tournamentsList.GetComponentsInChildren<TournamentButton>();
        Assert.Equal(all.Select(t => t.Name), buttons.Select(b => b.tournamentName.text));
        GameFixture.Frames(20);
        Assert.True(buttons[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShowFromLeft"));

        // Paging: the next page comes in, the first goes out; there is no third page.
        scene.ChangePage(1);
        GameFixture.Frames(30);
        Assert.True(buttons[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("HideToLeft"));
        Assert.True(buttons[6].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShowFromRight"));
        scene.ChangePage(1);
        GameFixture.Frames(30);
        Assert.True(buttons[6].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShowFromRight"));
        scene.ChangePage(-1);
        GameFixture.Frames(30);

        // The info popup lists the schedule and the rewards.
        buttons[1].infoButton.onClick.Invoke();
        var info = WaitTop<PopupTournamentInfo>();
        Assert.Equal(all[1].GetCompetitions().Length + 1 + all[1].Rewards.Length, info.GetComponentsInChildren<TournamentInfoLine>().Length);
        info.ClosePopup(true);
        GameFixture.Frames(2);

        // Choosing one starts it: the user and seven named rivals, the schedule on the current tournament screen.
        buttons[0].bigButton.onClick.Invoke();
        var current = WaitTop<CurrentTournamentScene>();
        Tournament t = Game.CurrentTournament;
        Assert.Equal("#TOURNAMENT_1", t.ID);
        Assert.Equal(8, t.scores.Count);
        Assert.Equal(7, t.aiDifficulties.Count);
        Assert.Contains(UserPlayerConfigure.UserName, t.scores.Keys);
        Assert.Equal(t.scores.Keys.OrderBy(n => n), current.GetComponentsInChildren<RankingListObject>().Select(RowName).OrderBy(n => n));
        Assert.Equal(t.GetCompetitions().Select(c => c.mapInfo.mapName), current.GetComponentsInChildren<CompetitionListObject>().Select(c => c.text.text));

        // Forfeit asks first: cancelling keeps the run, accepting drops it and goes back to the menu.
        current.OnForfeit();
        WaitTop<PopupScreen>().ClosePopup(false);
        GameFixture.Frames(2);
        Assert.Same(current, Top());
        Assert.Same(t, Game.CurrentTournament);
        current.OnForfeit();
        WaitTop<PopupScreen>().ClosePopup(true);
        WaitTop<MainMenuScene>();
        Assert.Null(Game.CurrentTournament);
        NoException();
    }

    [Fact]
    public void TournamentMenuFollowsTheTournamentState()
    {
        var menu = BootToMenu();
        menu.OnTournaments();
        var scene = WaitTop<TournamentsScene>();
        // Accepting with nothing chosen starts nothing.
        scene.OnAccept();
        GameFixture.Frames(2);
        Assert.Null(Game.CurrentTournament);
        Assert.Same(scene, Top());
        scene.OnBackButton();
        menu = WaitTop<MainMenuScene>();

        // With a tournament running, the menu goes straight to it instead of the picker.
        menu.OnTournaments();
        WaitTop<TournamentsScene>().tournamentsList.GetComponentsInChildren<TournamentButton>()[1].bigButton.onClick.Invoke();
        WaitTop<CurrentTournamentScene>().OnBackButton();
        menu = WaitTop<MainMenuScene>();
        menu.OnTournaments();
        WaitTop<CurrentTournamentScene>();
        Assert.Equal("#TOURNAMENT_2", Game.CurrentTournament.ID);
        NoException();
    }

    // Plays the tournament's next competition from the current tournament screen: the level runs out its clock, PopupAd
    // (no ad ready) closes without a reward, and the tournament's competition results add the points.
    static CompetitionResults PlayCompetition(float userCatch)
    {
        WaitTop<CurrentTournamentScene>().OnStart();
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.hasStarted, 300), Log);
        Assert.True(Game.CurrentCompetition.isTournament);
        Configure.Instance.CurrentLevel.LocalPlayer.AddCaughtFish(new CaughtFish(Fishes.Perch, userCatch, 1f));   // as the landing of a fish does
        Time.timeScale = 10f;
        Assert.True(GameFixture.RunUntil(() => Top() is PopupAd, 1000), Log);
        int money = Inventory.Money;
        var ad = (PopupAd)Top();
        GameFixture.Frames(55);
        ad.OnContinue();
        var results = WaitTop<CompetitionResults>();
        Assert.Equal(money, Inventory.Money);
        return results;
    }

    [Fact]
    public void TournamentCompetitionsAddPointsSurviveARestartAndTheLastPaysTheReward()
    {
        string folder = GameFixture.NewDataFolder();
        BootToMenu(folder).OnTournaments();
        WaitTop<TournamentsScene>().tournamentsList.GetComponentsInChildren<TournamentButton>()[0].bigButton.onClick.Invoke();
        Tournament t = Game.CurrentTournament;

        var results = PlayCompetition(3f);
        Assert.Equal(1, t.CurrentCompetitionIndex);
        Assert.True(t.scores.Values.Sum() > 0, Log);
        var scores = t.scores.ToDictionary(p => p.Key, p => p.Value);
        results.OnContinue();
        WaitTop<CurrentTournamentScene>();

        // A new run resumes the tournament saved after the competition.
        BootToMenu(folder).OnTournaments();
        WaitTop<CurrentTournamentScene>();
        t = Game.CurrentTournament;
        Assert.Equal("#TOURNAMENT_1", t.ID);
        Assert.Equal(1, t.CurrentCompetitionIndex);
        Assert.Equal(scores, t.scores);

        results = PlayCompetition(50f);
        Assert.True(t.hasTournamentEnded);
        var final = t.scores.OrderByDescending(p => p.Value).ToList();
        int rank = 1 + final.Count(p => p.Value > t.scores[UserPlayerConfigure.UserName]);
        int money = Inventory.Money;
        results.OnContinue();
        var end = WaitTop<TournamentResults>();
        Assert.Equal(money + (rank <= t.Rewards.Length ? t.Rewards[rank - 1] : 0), Inventory.Money);
        Assert.Equal(rank, t.record);
        end.OnBackButton();
        WaitTop<MainMenuScene>();
        Assert.Null(Game.CurrentTournament);
        NoException();

        BootToMenu(folder);
        Assert.Equal(rank, TournamentSetup.Instance.GetTournament("#TOURNAMENT_1").record);
        Assert.Null(Game.CurrentTournament);
    }
}
