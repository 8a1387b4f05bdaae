// Shop, equipment, fish market and hut, rewarded ads, tournaments through the game's own classes.
using System.Linq;
using System.Reflection;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopAndTournamentTests : System.IDisposable
{
    static GameScreen Top() => ScreenManager.Instance?.PeekScene()?.GetComponent<GameScreen>();
    static string Log => GameFixture.Log.ToString();
    static PlayerInventory Inventory => UserPlayerConfigure.Instance.UserInventory;

    // After each test: Engine.Reset drops this test's screens without OnDisable/OnDestroy, which would have taken their
    // handlers off the key bindings and lowered the panels' shared flags; the next test starts as a new process would.
    public void Dispose()
    {
        GameFixture.ForgetStaticState();
    }

    static MainMenuScene BootToMenu(string folder = null)
    {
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
        Assert.True(GameFixture.RunUntil(() => ShopButton(shop, "#JIG_MOR_1") != null, 20), Log);
        return shop;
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
        Assert.False(ShopButton(shop, "#JIG_MOR_1").transform.Find("priceContainer").gameObject.activeSelf);   // owned: no price
        Assert.True(button.transform.Find("priceContainer").gameObject.activeSelf);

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
        Assert.False(button.transform.Find("priceContainer").gameObject.activeSelf);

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

    [Fact]
    public void AnEquipmentPanelToggledTwiceOpensAndShuts()
    {
        var shop = OpenShop(BootToMenu());
        var baits = shop.GetComponentsInChildren<ShopEquipmentPanel>(true).Single(p => p.myType == EquipmentPanel.EquipmentType.Bait);
        Assert.Equal(0f, baits.canvasGroup.alpha);
        baits.Toggle(0.2f);
        GameFixture.Frames(5);
        Assert.Equal(1f, baits.canvasGroup.alpha);
        baits.Toggle(0.2f);
        GameFixture.Frames(5);
        Assert.Equal(0f, baits.canvasGroup.alpha);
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
    static CompetitionResults PlayCompetition()
    {
        WaitTop<CurrentTournamentScene>().OnStart();
        Assert.True(GameFixture.RunUntil(() => Game.CurrentCompetition.hasStarted, 300), Log);
        Assert.True(Game.CurrentCompetition.isTournament);
        LevelScene level = Configure.Instance.CurrentLevel;
        Assert.Equal(Game.CurrentTournament.scores.Keys.OrderBy(n => n), level.Players.Select(p => p.playerName).OrderBy(n => n));
        for (int i = 0; i < 10; i++)   // the user lands ten fish (as landing a hooked fish does; the fishing is SingleGameTests')
            level.LocalPlayer.AddCaughtFish(new CaughtFish(Fishes.Perch, 2f, 1f));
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

        var results = PlayCompetition();
        Assert.Equal(1, t.CurrentCompetitionIndex);
        Assert.Equal(TournamentSetup.TOURNAMENT_POINTS_TABLE[0], t.scores[UserPlayerConfigure.UserName]);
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

        // After the last competition the final results pay the first prize and keep the best rank; back clears the run.
        results = PlayCompetition();
        Assert.True(t.hasTournamentEnded);
        Assert.Equal(t.MaxPoints, t.scores[UserPlayerConfigure.UserName]);
        int money = Inventory.Money;
        results.OnContinue();
        var end = WaitTop<TournamentResults>();
        Assert.Equal(money + t.Rewards[0], Inventory.Money);
        Assert.Equal(1, t.record);
        Assert.Equal(4, end.GetComponentsInChildren<ResultsListObject>(true).Length);   // the best four of the eight
        end.OnBackButton();
        WaitTop<MainMenuScene>();
        Assert.Null(Game.CurrentTournament);
        NoException();

        BootToMenu(folder);
        Assert.Equal(1, TournamentSetup.Instance.GetTournament("#TOURNAMENT_1").record);
        Assert.Equal(money + t.Rewards[0], Inventory.Money);
        Assert.Null(Game.CurrentTournament);
        NoException();
    }

    // A forfeited tournament stays forfeited in the next run, though one of its competitions was saved.
    [Fact]
    public void AForfeitedTournamentIsGoneAfterARestart()
    {
        string folder = GameFixture.NewDataFolder();
        BootToMenu(folder).OnTournaments();
        WaitTop<TournamentsScene>().tournamentsList.GetComponentsInChildren<TournamentButton>()[0].bigButton.onClick.Invoke();
        PlayCompetition().OnContinue();
        WaitTop<CurrentTournamentScene>().OnForfeit();
        WaitTop<PopupScreen>().ClosePopup(true);
        WaitTop<MainMenuScene>();

        BootToMenu(folder);
        Assert.Null(Game.CurrentTournament);
        NoException();
    }

    // Stands in for an ad service that played the ad to its end: it calls the popup's result callback as Advertisement.Show would.
    static void AdFinished(PopupAd ad) =>
        typeof(PopupAd).GetMethod("AdCallbackhandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ad, new object[] { UnityEngine.Advertisements.ShowResult.Finished });

    [Fact]
    public void NoAdIsReadySoTheAdButtonStaysHiddenAndNoRewardIsGivenThoughTheRewardPathIsJoined()
    {
        string folder = GameFixture.NewDataFolder();
        var shop = OpenShop(BootToMenu(folder));
        AdBonusButton adButton = shop.showAdButton;
        Assert.Equal(AdManager.RewardType.Item, adButton.rewardType);
        Assert.Equal(ItemManager.BAIT, ItemManager.Instance.GetItemType(adButton.itemRewardID));
        GameFixture.Frames(120);   // the button asks every 5 s
        Assert.False(adButton.visible);
        Assert.False(adButton.transform.Find("button").GetComponent<Button>().interactable);
        Assert.False(AdManager.AdAvailable(true));

        // Played anyway, the ad popup finds no ad and its close button gives nothing.
        string bait = adButton.itemRewardID;
        int money = Inventory.Money, baits = Inventory.GetConsumableAmount(bait);
        adButton.PlayAd();
        var ad = WaitTop<PopupAd>();
        GameFixture.Frames(1);
        Assert.Equal(0f, Time.timeScale);
        GameFixture.Frames(55);
        ad.OnContinue();
        GameFixture.Frames(2);
        Assert.Same(shop, Top());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(money, Inventory.Money);
        Assert.Equal(baits, Inventory.GetConsumableAmount(bait));
        // Closed with the back button once the countdown is over, the popup lets the game run again too.
        adButton.PlayAd();
        WaitTop<PopupAd>();
        GameFixture.Frames(56);
        ScreenManager.Instance.Back();
        GameFixture.Frames(2);
        Assert.Same(shop, Top());
        Assert.Equal(1f, Time.timeScale);

        // A finished ad reaches GiveReward: the item, the money or the luck timer, and the save. (The shop draws a new bait
        // for the button each time it comes back on top.)
        bait = adButton.itemRewardID;
        baits = Inventory.GetConsumableAmount(bait);
        adButton.PlayAd();
        AdFinished(WaitTop<PopupAd>());
        Assert.Equal(System.Math.Max(baits, 0) + adButton.consumablesCount, Inventory.GetConsumableAmount(bait));
        adButton.rewardType = AdManager.RewardType.Money;
        adButton.PlayAd();
        AdFinished(WaitTop<PopupAd>());
        Assert.Equal(money + adButton.moneyAmount, Inventory.Money);
        adButton.rewardType = AdManager.RewardType.Luck;
        adButton.PlayAd();
        AdFinished(WaitTop<PopupAd>());
        Assert.Equal(adButton.LuckTime, Configure.Instance.luckTimer);
        GameFixture.Frames(2);
        Assert.Same(shop, Top());
        NoException();

        BootToMenu(folder);
        Assert.Equal(money + adButton.moneyAmount, Inventory.Money);
    }

    // Main menu → single game → the level, with the competition type picked on the setup screen.
    static LevelScene StartSingleGame(MainMenuScene menu, CompetitionType type)
    {
        UnityEngine.Networking.NetworkServer.dontListen = true;
        menu.OnSingleGame();
        var setup = WaitTop<SingleGameSetupScene>();
        setup.transform.Find("competitionTypesList").GetChild((int)type).GetComponent<Button>().onClick.Invoke();
        setup.OnStart();
        Assert.True(GameFixture.RunUntil(() => Configure.Instance.CurrentLevel && Configure.Instance.CurrentLevel.LocalPlayer
            && Game.CurrentCompetition.hasStarted, 300), Log);
        GameFixture.Frames(2);   // free fishing lets the player go 0.1 s after the start
        return Configure.Instance.CurrentLevel;
    }

    // A click on the ice there (the pointer's ray through the level camera, as the movement code casts it), then the walk.
    static void WalkTo(UserPlayer me, Vector3 spot)
    {
        Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(spot)), out RaycastHit hit, 200f));
        me.MoveToMouse(hit);
        Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Running, 5), Log);
        Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Idle, 300), Log);
    }

    // A touch on the object: CombinedMovement hands the pointer's hit to its Clickable when the touch ends.
    static void Click(Component target)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
        Input.SetTouch(true);
        GameFixture.Frames(1);
        Input.SetTouch(false);
        GameFixture.Frames(1);
    }

    // The lake's own market: in free fishing the player walks up to it, it buys the catch and leads on to its shop; in a
    // competition it is the shop.
    [Fact]
    public void TheFishMarketBuysTheCatchInFreeFishingAndSellsGearOtherwise()
    {
        var menu = BootToMenu();
        LevelScene level = StartSingleGame(menu, CompetitionType.Free);
        var me = (UserPlayer)level.LocalPlayer;
        var market = Object.FindObjectOfType<FishMarket>();
        Assert.Equal(market.transform.position, level.MarketPosition);   // the maps' marker
        WalkTo(me, market.transform.position + market.shopEntrance);
        me.AddCaughtFish(new CaughtFish(Fishes.Perch, 1500f, 1f));
        me.AddCaughtFish(new CaughtFish(Fishes.Pike, 2500f, 1f));
        int money = Inventory.Money, reward = (int)(2f * 4000f / 100f);
        Click(market);
        var sell = WaitTop<FishMarketPopup>(5);
        Assert.Equal(Formatter.Money(reward), sell.rewardLabel.text);
        sell.ClosePopup(true);   // Sell
        Assert.Equal(money + reward, Inventory.Money);
        Assert.Empty(me.CaughtFishes);

        Click(market);
        WaitTop<FishMarketPopup>(5).BuyGear();
        var shop = WaitTop<PopupMarketBuy>();
        Assert.True(GameFixture.RunUntil(() => ShopButton(shop, "#JIG_MOR_2") != null, 30), Log);
        money = Inventory.Money;
        ShopButton(shop, "#JIG_MOR_2").GetComponent<Button>().onClick.Invoke();
        WaitTop<ShopItemDetailWindow>().ClosePopup(true);
        Assert.True(Inventory.Contains("#JIG_MOR_2"));
        Assert.Equal(money - 200, Inventory.Money);
        NoException();

        menu = BootToMenu();
        level = StartSingleGame(menu, CompetitionType.Total_Weight);
        Click(Object.FindObjectOfType<FishMarket>());   // from the start: the player walks there first
        WaitTop<PopupMarketBuy>(300);
        NoException();
    }

    // The lake's own hut: the player walks to its door and in, drills the hut's hole and fishes there, and leaving the hole
    // takes him out of the door and frees the hut; a second visit in the same round goes the same way.
    [Fact]
    public void TheFishingHutTakesThePlayerInToDrillAndOutAgain()
    {
        LevelScene level = StartSingleGame(BootToMenu(), CompetitionType.Free);
        var me = (UserPlayer)level.LocalPlayer;
        var hut = Object.FindObjectOfType<FishingHut>();
        for (int visit = 0; visit < 2; visit++)
        {
            Click(hut);
            FishingScene scene = null;
            Assert.True(GameFixture.RunUntil(() => me.CurrentState == Player.PlayerState.Fishing && (scene = Object.FindObjectOfType<FishingScene>())
                && scene.audioSource && !scene.InDrillAnimation && me.FishingLogic.MyRodState == PlayerFishingLogic.RodState.Up, 300), Log);
            Assert.True(me.IsInHut && hut.occupied);
            Assert.True(Vector3.Distance(me.MyHole.transform.position, hut.transform.position + hut.inside) < 1f);

            scene.LeaveScene();
            Assert.True(GameFixture.RunUntil(() => !me.IsInHut && me.CurrentState == Player.PlayerState.Idle && me.MovementEnabled, 100), Log);
            Assert.False(hut.occupied);
            Assert.True(Vector3.Distance(me.transform.position, hut.transform.position + hut.entrance) < 1f);
        }
        NoException();
    }
}
