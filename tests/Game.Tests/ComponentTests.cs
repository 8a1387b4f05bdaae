// Small components of the world and the screens, each through the game's own caller.
using System;
using System.IO;
using System.Reflection;
using NorvaDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    public ComponentTests()
    {
        Engine.Reset();
        Engine.DataPath = GameFixture.NewDataFolder();
        Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
    }

    static void Steps(int n, float dt) { for (int i = 0; i < n; i++) Engine.Step(dt); }

    static Light NewLight(string name, float intensity)
    {
        Light l = new GameObject(name).AddComponent<Light>();
        l.intensity = intensity;
        return l;
    }

    [Fact]
    public void DaytimeChangeMovesLightAndSky()
    {
        Game.CurrentCompetition = new Competition { competitionType = CompetitionType.Total_Weight, timeOfDay = TimeOfDay.Noon, timeLeft = 2f };
        RenderSettings.skybox = new Material();
        GameObject go = new GameObject("Daytime");
        go.SetActive(false);
        DaytimeLightController c = go.AddComponent<DaytimeLightController>();
        c.lightMorning = NewLight("Morning", 0.5f);
        c.lightDay = NewLight("Day", 1f);
        c.lightEvening = NewLight("Evening", 0.2f);
        c.lightNight = NewLight("Night", 0.1f);
        c.skyColorDayValue = 1f;
        c.skyColorEveningValue = 3f;
        go.SetActive(true);

        Steps(3, 0.5f);
        Light working = GameObject.Find("TransitionLight").GetComponent<Light>();
        Assert.True(working.enabled && !c.lightDay.enabled && !c.lightEvening.enabled);
        Assert.InRange(working.intensity, 0.21f, 0.99f);
        Assert.InRange(RenderSettings.skybox.GetFloat("_AtmosphereThickness"), 1.01f, 2.99f);

        Steps(6, 0.5f);
        Assert.True(c.lightEvening.enabled && !c.lightDay.enabled);
        Assert.Null(GameObject.Find("TransitionLight"));
        Assert.Equal(3f, RenderSettings.skybox.GetFloat("_AtmosphereThickness"));
    }

    [Fact]
    public void FleeingAnimalLeavesFootprintsInItsMesh()
    {
        new GameObject("Terrain").AddComponent<Terrain>();
        GameObject animal = new GameObject("Hare");
        animal.SetActive(false);
        animal.transform.position = new Vector3(5f, 0f, 5f);
        animal.AddComponent<Animation>();
        animal.AddComponent<NavMeshAgent>();
        ScaredAnimalPath path = animal.AddComponent<ScaredAnimalPath>();
        path.path = new[] { new Vector3(10f, 0f, 5f) };
        path.idleAnim = new AnimationClip { name = "idle" };
        path.runAnim = new AnimationClip { name = "run" };
        path.footprintMaterial = new Material { mainTexture = new Texture2D(4, 4) };
        path.footPrintSize = 0.5f;
        animal.SetActive(true);

        Steps(5, 0.1f);
        animal.SendMessage("DrawPrint");
        Vector3 at = animal.transform.position;
        Vector3[] v = GameObject.Find("Footprints").GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(200, v.Length);
        Vector3 centre = (v[0] + v[1] + v[2] + v[3]) / 4f;
        Assert.True(at.x > 5f && Vector3.Distance(centre, new Vector3(at.x, 0f, at.z)) < 0.001f);
        Assert.True(Vector3.Distance(v[0], v[2]) > 0.5f);
    }

    [Fact]
    public void SkyChangeReachesSkyboxController()
    {
        OnlineGameManager.onSkyChange = OnlineGameManager.onTemperatureChange = null;
        OnlineGameManager.onWindStrChange = OnlineGameManager.onWindDirChange = null;
        SkyboxController Layer(int layer)
        {
            GameObject go = new GameObject("Sky" + layer);
            go.AddComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
            SkyboxController s = go.AddComponent<SkyboxController>();
            s.layer = layer;
            s.fadeTime = 1f;
            return s;
        }
        SkyboxController low = Layer(1), high = Layer(3);
        SkyboxController.Init(null);

        new GameObject("OnlineGameManager").AddComponent<OnlineGameManager>().SetWeather(WeatherType.Snowing, -5, 2, 90);
        Steps(6, 0.25f);
        Assert.Equal(1f, low.GetComponent<Renderer>().material.color.a);
        Assert.Equal(0f, high.GetComponent<Renderer>().material.color.a);
    }

    [Fact]
    public void ButtonGroupHidesAndShowsItsButton()
    {
        UserPlayer.StateChange = null;
        GameObject groupGo = new GameObject("Group");
        groupGo.AddComponent<Animator>();
        ButtonGroupController group = groupGo.AddComponent<ButtonGroupController>();
        GameObject buttonGo = new GameObject("Button");
        buttonGo.SetActive(false);
        Button button = buttonGo.AddComponent<Button>();
        ActiveOnUserState toggler = buttonGo.AddComponent<ActiveOnUserState>();
        toggler.onIdle = true;
        toggler.groupController = group;
        buttonGo.SetActive(true);

        Steps(2, 0.1f);
        Assert.True(toggler.Hidden && !button.enabled);

        UserPlayer.StateChange(Player.PlayerState.Idle);
        Steps(2, 0.1f);
        Assert.True(!toggler.Hidden && button.enabled);

        UserPlayer.StateChange(Player.PlayerState.Running);
        Steps(2, 0.1f);
        Assert.True(toggler.Hidden && !button.enabled);
    }

    [Fact]
    public void OpenDemoScenePutsDemoMenuOnTop()
    {
        new GameObject("ScreenManager").AddComponent<ScreenManager>();
        GameObject menuGo = new GameObject("MainMenuScene");
        menuGo.SetActive(false);
        menuGo.AddComponent<MainMenuScene>().OpenDemoScene();

        Steps(3, 0.1f);
        Assert.NotNull(ScreenManager.Instance.PeekScene().GetComponent<DemoMenu>());
    }

    [Fact]
    public void LeaderboardScreenReceivesAnEmptyBoard()
    {
        SceneManager.LoadScene("Leaderboard");
        Steps(3, 0.1f);
        Leaderboard board = UnityEngine.Object.FindObjectOfType<Leaderboard>();
        GameObject loading = (GameObject)typeof(Leaderboard).GetField("loading", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);

        board.SetLeaderboardType((int)LeaderboardType.GLOBAL);
        Assert.False(loading.activeSelf);
    }
}
