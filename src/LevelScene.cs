using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using NorvaDex;

/// <summary>
/// The scene where the video game takes place
/// </summary>
public class LevelScene : GameScreen
{
    /// <summary>
    /// The ice thickness in this level
    /// </summary>
    public enum IceThickness
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// The state of the competition
    /// </summary>
    public enum CompetitionState
    {
        Initializing,
        Countdown,
        Ongoing,
        Ended
    }

    /// <summary>
    /// The layer where it should use isso the boat is kinda on the surface
    /// </summary>
    private const int SCENE_LAYER = 8;

    /// <summary>
    /// The layer of the terrain is meant just for being excluded
    /// </summary>
    private const int TERRAIN_LAYER = 10;

    /// <summary>
    /// A reference to the image to show the minimap
    /// </summary>
    public Image mapImage;

    /// <summary>
    /// The thickness of the ice in this level
    /// </summary>
    public IceThickness iceThickness;

    /// <summary>
    /// The state in this competition
    /// </summary>
    private CompetitionState competitionState;

    /// <summary>
    /// Called when the competition starts
    /// </summary>
    public static CompetitionEvent OnCompetitionStart;

    /// <summary>
    /// Called when the competition ends
    /// </summary>
    public static CompetitionEvent OnCompetitionEnd;

    /// <summary>
    /// Called when the competition is quit
    /// </summary>
    public static CompetitionEvent OnCompetitionQuit;

    /// <summary>
    /// Event called when 60 seconds are left in the competition
    /// </summary>
    public static CompetitionEvent On60SecondsLeft;

    /// <summary>
    /// Event called when 15 seconds are left in the competition
    /// </summary>
    public static CompetitionEvent On15SecondsLeft;

    /// <summary>
    /// Event called when the countdown started. Listen to this event when all players are ready in the level. E.g.: Ingame chat
    /// </summary>
    public static CompetitionEvent OnStartCountDown;

    /// <summary>
    /// Event called ai players are created
    /// </summary>
    public static CompetitionEvent OnAIPlayersCreated;

    /// <summary>
    /// The fish array on this level
    /// </summary>
    private Fish[] fishArray;

    /// <summary>
    /// The camera gameobject
    /// </summary>
    public GameObject levelCamera;
    private GameObject cameraRig;

    /// <summary>
    /// The level ui gameobjet
    /// </summary>
    [HideInInspector]
    public GameObject LevelUI;

    /// <summary>
    /// The depth map for the water estimation
    /// </summary>
    private Texture2D depthMap;

    /// <summary>
    /// The max depth in this map
    /// </summary>
    private float maxDepth;

    /// <summary>
    /// The list of players ingame
    /// </summary>
    private List<Player> players = new List<Player>();

    /// <summary>
    /// The players that left the game, with their caught fish
    /// </summary>
    private List<Player> disconnectedPlayers;

    /// <summary>
    /// The positions where this player has been fishing
    /// </summary>
    private List<Vector3> drillHoles = new List<Vector3>();

    /// <summary>
    /// The amount of players playing in this scene
    /// </summary>
    [SerializeField, Range(1,64)]
    private int playerAmount;

    /// <summary>
    /// The possible fish positions
    /// </summary>
    private FishingPosition fishingPositions;

    /// <summary>
    /// The timer when everything is fine
    /// </summary>
    protected float countDownTime = 5.0f;

    /// <summary>
    /// The timer to wait for all online players being ready
    /// </summary>
    private float timeToWaitOnlinePlayers = 10.0f;

    /// <summary>
    /// Time to refresh brodcast
    /// </summary>
    private float refreshBroadcast = 10.0f;

    /// <summary>
    /// The time when the ad button was last shown
    /// </summary>
    private float lastAdButtonTime = -60.0f;
    
    /// <summary>
    /// Bool to prevent multiple ending of competition
    /// </summary>
    private bool triggeredCompetitionEnd = false;

    /// <summary>
    /// Bool to prevent multiple 120 seconds left
    /// </summary>
    private bool trigger120secondsLeft = false;

    /// <summary>
    /// Bool to prevent multiple 60 seconds left
    /// </summary>
    private bool trigger60SecondsLeft = false;

    /// <summary>
    /// Bool to prevent multiple 15 seconds left
    /// </summary>
    private bool trigger15SecondsLeft = false;

    /// <summary>
    /// Bool to prevent multiple countdown starts
    /// </summary>
    private bool triggeredStartCountDown = false;

    /// <summary>
    /// True if competition is interrupted by external force like offline duration or network disconnection
    /// </summary>
    public bool competitionInterrupted = false;

    /// <summary>
    /// Called when someone joins the game
    /// </summary>
    public static event PlayerJoinLeaveEvent onPlayerJoined = (Player a) => { };

    /// <summary>
    /// Called when someone leaves the game
    /// </summary>
    public static event PlayerJoinLeaveEvent onPlayerleft = (Player a) => { };

    /// <summary>
    /// The timer to get depict the time left for the competition
    /// </summary>
    public Text Timer {get;set;}

    /// <summary>
    /// True when the server has let go to start the game
    /// </summary>
    public static bool HasStarted { get; set; }

    /// <summary>
    /// The audio listener attached to this scene
    /// </summary>
    public GameObject AudioListenerObject { get; set; }

    /// <summary>
    /// True when this scene is playing
    /// </summary>
    public static bool isLoaded { get; private set; }

    /// <summary>
    /// Called on creation
    /// </summary>
    private void Awake()
    {
        if (Configure.Instance.VR)
        {
            //Disable main camera to have only the cameraRig
            Camera.main.gameObject.SetActive(false);

            cameraRig = Instantiate(Resources.Load<GameObject>("VR/[CameraRig]"));
            StartCoroutine(SetExternalCamera());

        }

        if (SoundTable.Instance && !Configure.Instance.MusicIngame)
        {
            SoundTable.Instance.PauseMusic();
        }

        //Loads UI for screen
        SceneManager.LoadScene("IngameUI", LoadSceneMode.Additive);

        depthMap = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel + "_depth") as Texture2D;
        if (depthMap == null)
        {
            Configure.Instance.ActiveLevel = SceneManager.GetActiveScene().name;
            depthMap = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel + "_depth") as Texture2D;
        }

        StartPoint = GetComponent<StartEndArea>().position;

        //Inits DataManager
        DataManager.Instance.Init();

        //Sets this as the current level
        Configure.Instance.CurrentLevel = this;
        isLoaded = true;
    }

    /// <summary>
    /// Called on creation
    /// </summary>
    public override void Start()
    {
        base.Start();

        ScreenManager.Instance.EventSystem.enabled = true;
        MapData.RefreshDaytimeLights();

        //If joining an online game that has already started, shorter countdown
        if (Configure.Instance.IsOnline && HasStarted && !NetworkServer.active)
        {
            countDownTime = 1.0f;
        }

        //Setes the water layer to render through the sea
        int UILayer = LayerMask.NameToLayer("UI");
        Transform[] allTransforms = transform.root.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < allTransforms.Length; i++)
        {
            //If not on the terrain or the UI
            if (allTransforms[i].gameObject.layer != TERRAIN_LAYER && allTransforms[i].gameObject.layer != UILayer)
            {
                allTransforms[i].gameObject.layer = SCENE_LAYER;
            }
        }

        //Gets the fish array
        fishArray = FishStats.GetFishArray(Configure.Instance.ActiveLevel);
        maxDepth = Game.CurrentCompetition.mapInfo.maxDepth;

        //Sets the camera if needed
        if (levelCamera == null)
        {
            levelCamera = Camera.main.gameObject;
        }

        //Positions where it can fish in this scene
        fishingPositions = gameObject.GetComponent<FishingPosition>();

        SetupCompetition();

        //Sets the terrain
        ActiveTerrain = Terrain.activeTerrain;
        TerrainSize = Terrain.activeTerrain.terrainData.size;

        if (!Configure.Instance.IsOnline)
        {
            StartCoroutine(AddOfflinePlayers());
        }
        else
        {
            StartCoroutine(AddOnlinePlayer());
            competitionState = CompetitionState.Countdown;
        }

        if (Configure.Instance.VR)
        {
            //Sets camera rig to position of player
            StartEndArea startEndArea = gameObject.GetComponent<StartEndArea>();

            Vector3 cameraPosition = startEndArea.position;
            cameraPosition.y = cameraRig.transform.position.y;

            cameraRig.transform.position = cameraPosition;
            //Rotation into corresponding angle of the rotation of the begin area
            Transform head = SteamVR_Render.Top().offset;
            Vector3 headDirection = -head.forward;
            headDirection.y = 0;
            headDirection = headDirection.normalized;
            Vector3 headOffset = cameraRig.transform.position - head.transform.position;
            headOffset.y = 0;
            cameraRig.transform.position += (headOffset + headDirection * startEndArea.StartRadius);
        }
        CompetitionStats.Instance.Clear();

        if (!NetworkManager.singleton.IsClientConnected())
        {
            NetworkManager.singleton.StartHost();
        }

        if (!ScreenManager.Instance.EventSystem.alreadySelecting)
        {
            ScreenManager.Instance.EventSystem.SetSelectedGameObject(null);
        }

        if(NetworkServer.active)
        {
            NetworkServer.SpawnObjects(); // Activates the MiniMap objects
        }

    }

    /// <summary>
    /// Called on destroy
    /// </summary>
    void OnDestroy()
    {
        isLoaded = false;
        Time.timeScale = 1.0f;

        if (Configure.Instance.IsOnline && ((MyNetworkManager)NetworkManager.singleton).playerManager)
        {
            ((MyNetworkManager)NetworkManager.singleton).playerManager.IsReady = false;
        }
    }
    
    /// <summary>
    /// Called every update
    /// Updates competition events
    /// </summary>
    private void UpdateCompetitionEvents()
    {
        //If competition ended
        if (!triggeredCompetitionEnd && Game.CurrentCompetition.timeLeft <= 0.0f)
        {
            //Prevents from having more than once the end competition
            triggeredCompetitionEnd = true;

            if (!Configure.Instance.IsOnline)
            {
                StartCoroutine(EndCompetition());
            }
            else if (LocalPlayer && LocalPlayer.isServer)
            {
                NetworkServer.SendToAll(210, new IntegerMessage { value = competitionInterrupted? 1:0 });
            }
            else if (Configure.Instance.Dedicated)
            {
                NetworkServer.SendToAll(210, new IntegerMessage { value = competitionInterrupted ? 1 : 0 });
                StartCoroutine(EndCompetition(competitionInterrupted));
            }
        }

        //Check 120 seconds left
        if (!trigger120secondsLeft && Game.CurrentCompetition.timeLeft <= 120.0f)
        {
            //Prevents spawning more than one
            trigger120secondsLeft = !trigger120secondsLeft;

            InfoPopupHandler.DisplayInfoMessage(Translate.String("#GET_BACK_TO_STARTING_ZONE"), 5.0f, 0.0f);
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show(Translate.String("#GET_BACK_TO_STARTING_ZONE"), 4.0f, 0.0f);
            }
        }

        //Check 60 seconds left
        if (!trigger60SecondsLeft && Game.CurrentCompetition.timeLeft <= 60.0f)
        {
            if (On60SecondsLeft != null)
            {
                On60SecondsLeft();
            }
            //Prevents spawning more than one
            trigger60SecondsLeft = !trigger60SecondsLeft;
        }

        //Check 15 seconds left
        if (!trigger15SecondsLeft && Game.CurrentCompetition.timeLeft <= 15.0f)
        {
            if (On15SecondsLeft != null)
            {
                On15SecondsLeft();
            }
            //Prevents spawning more than one
            trigger15SecondsLeft = !trigger15SecondsLeft;
        }

        //Update timer
        switch (competitionState)
        {
            case CompetitionState.Initializing:
                break;
            case CompetitionState.Countdown:
                Timer.text = Game.CurrentCompetition.TimeLeftString;

                //If everyone is ready, let the game begin!
                if (Configure.Instance.IsOnline && !triggeredStartCountDown && (!HasStarted || NetworkServer.active))
                {
                    if(timeToWaitOnlinePlayers > 0.0f)
                    {
                        timeToWaitOnlinePlayers -= Time.deltaTime;

                        OnlinePlayerManager[] onlinePlayersManager = FindObjectsOfType<OnlinePlayerManager>();
                        foreach(OnlinePlayerManager m in onlinePlayersManager)
                        {
                            if(!m.IsReady)
                            {
                                return;
                            }
                        }
                    }

                    HasStarted = true;
                    triggeredStartCountDown = true;
                    if (OnStartCountDown != null)
                    {
                        OnStartCountDown();
                    }
                }

                countDownTime -= Time.deltaTime;
                if (countDownTime <= 0.0f || Game.CurrentCompetition.competitionType == CompetitionType.Free)
                {
                    countDownTime = 0.0f;
                    competitionState = CompetitionState.Ongoing;
                    Game.CurrentCompetition.hasStarted = true;

                    OnCompetitionStart();
                }
                break;
            case CompetitionState.Ongoing:
                Game.CurrentCompetition.timeLeft = Mathf.Clamp(Game.CurrentCompetition.timeLeft - Time.deltaTime, 0.0f, float.MaxValue);
                //Update timer
                if (Timer != null)
                {
                    Timer.text = Game.CurrentCompetition.TimeLeftString;
                }

                if(Game.CurrentCompetition.competitionType != CompetitionType.Free && NetworkServer.active && Configure.Instance.IsOnline)
                {
                    refreshBroadcast -= Time.deltaTime;
                    if(refreshBroadcast <= 0)
                    {
                        Debug.Log("Refresh broadcast");
                        refreshBroadcast = 60;
                        ((MyNetworkManager)NetworkManager.singleton).RefreshBroadcast();
                    }
                }

                if (Game.CurrentCompetition.timeLeft <= 0.0f && Game.CurrentCompetition.competitionType != CompetitionType.Free)
                {
                    competitionState = CompetitionState.Ended;
                    //Update timer
                    if (Timer != null)
                    {
                        Timer.text = "00:00";
                    }
                }
                break;
            case CompetitionState.Ended:
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Called every update
    /// </summary>
    public override void Update()
    {
        base.Update();
        UpdateCompetitionEvents();

        Configure.Instance.luckTimer = Mathf.Clamp(Configure.Instance.luckTimer - Time.deltaTime, 0.0f, float.MaxValue);
       
        if (AdManager.AdAvailable(AdManager.TimeSinceLastAd >= 450))
        {
            if (AdManager.TimeSinceLastAd >= 450)
            {
                if (adButton)
                {
                    adButton.Hide(1.0f);
                }
                AdManager.SetNoReward();
                AdManager.ShowAd("Forced ingame", true);
                lastAdButtonTime = Time.time;
            }
            else if (AdManager.TimeSinceLastAd > 300 && lastAdButtonTime + 240 < Time.time)
            {
                ShowAdButton();
            }
        }
        
    }

    /// <summary>
    /// Calls the quit competition method with the pause
    /// </summary>
    public void QuitGame()
    {
        ScreenManager.Instance.ReplaceScene("MainMenuScene");
    }

    IEnumerator SetExternalCamera()
    {
        yield return new WaitForEndOfFrame();
        SteamVR_Render.instance.SetExternalCamera(cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>());
    }

    public void EnterScene()
    {
        if (Configure.Instance.VR)
        {
            StartCoroutine(SetExternalCamera());
        }

        //Moves audiolistener to camera
        AudioListenerObject.transform.parent = levelCamera.transform;
        AudioListenerObject.transform.localPosition = Vector3.zero;
        AudioListenerObject.transform.localRotation = Quaternion.identity;

        levelCamera.SetActive(true);
        LevelUI.SetActive(true);
        MiniMap.SetActive(true);
        if (Configure.Instance.VR)
        {
            SteamVR_ControllerManager controllManager = cameraRig.GetComponent<SteamVR_ControllerManager>();
            if (controllManager)
            {
                controllManager.left.SetActive(true);
                controllManager.right.SetActive(true);
            }
            
        }
        else
        {
            //Sets camera transform to snow on windshield
            SnowingController.Instance.SetCameraTransform(levelCamera.transform, false);
        }
    }

    public void ExitScene()
    {
        levelCamera.SetActive(false);
        LevelUI.SetActive(false);
        MiniMap.SetActive(false);
        if (Configure.Instance.VR)
        {
            SteamVR_ControllerManager controllManager = cameraRig.GetComponent<SteamVR_ControllerManager>();
            if (controllManager)
            {
                controllManager.left.SetActive(false);
                controllManager.right.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calls drill, if allowed
    /// </summary>
    public void OnDrill()
    {
        //Only drills if it is not on a hut and if it is not moving
        if (!LocalPlayer.IsInHut && LocalPlayer.onReachedDestination == null)
        {
            LocalPlayer.Drill();
        }
    }

    public Player LocalPlayer { get; private set; }
    public float MaxDepth { get { return maxDepth; } }

    /// <summary>
    /// Gets the fish array
    /// </summary>
    public Fish[] FishArray
    {
        get
        {
            if (fishArray == null)
                fishArray = FishStats.GetFishArray((Fishes)~0); // every species
            return fishArray;
        }
        set
        {
            fishArray = value;
        }
    }
    public Vector3[] DrillHoles { get { return drillHoles.ToArray(); } }
    public Texture2D DepthMap { get { return depthMap; } }
    public Player[] Players { get { return players.ToArray(); } }
    public Vector3 TerrainSize { get; private set; }
    public Vector3 MarketPosition { get; set; }
    public Terrain ActiveTerrain { get; private set; }
    public Vector3 StartPoint { get; private set; }

    /// <summary>
    /// Adds drill hole
    /// </summary>
    public void AddDrillHole(DrillHole hole)
    {
        //Add a drill position
        drillHoles.Add(hole.transform.position);

        //Check if this hole is a fishing position
        if (fishingPositions.Contains(hole.transform.position))
        {
            fishingPositions.AddHole(hole);
        }
    }

    /// <summary>
    /// Gets the water depth using a specific position
    /// </summary>
    /// <param name="xPosition">The X position in the water</param>
    /// <param name="zPosition">The Z position in the water</param>
    /// <returns>The water depth</returns>
    public float GetWaterDepth(float xPosition, float zPosition)
    {
        //If there is no depth map
        if (depthMap == null)
        {
            return -1.0f;
        }

        float depthX = Mathf.Clamp(xPosition / TerrainSize.x, 0.0f, 1.0f);
        float depthZ = Mathf.Clamp(zPosition / TerrainSize.z, 0.0f, 1.0f);
        Color depthColor = depthMap.GetPixel(Mathf.Min((int)(depthX * depthMap.width), depthMap.width - 1), Mathf.Min((int)(depthZ * depthMap.height), depthMap.height - 1));

        return depthColor.r * maxDepth;
    }

    /// <summary>
    /// Gets the depth at a specific position
    /// </summary>
    /// <param name="position">The position</param>
    /// <returns>The depth at the position</returns>
    public float GetWaterDepth(Vector3 position)
    {
        return GetWaterDepth(position.x, position.z);
    }
    /// <summary>
    /// Sets up the competition
    /// </summary>
    private void SetupCompetition()
    {
        //If is freeplay
        switch (Game.CurrentCompetition.competitionType)
        {
            case CompetitionType.Free:
                playerAmount = 1;
                countDownTime = 0.0f;
                break;
            default:
                break;
        }

        switch (Game.CurrentCompetition.season)
        {
            case Season.Winter:
                iceThickness = IceThickness.High;
                break;
            case Season.Autumn:
                iceThickness = IceThickness.Low;
                break;
            case Season.Spring:
                iceThickness = IceThickness.Medium;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Coroutine to specifically wait for this player to be spawned in the network
    /// </summary>
    /// <returns></returns>
    private IEnumerator AddOnlinePlayer()
    {
        //Gets the starting positions
        Vector3[] spawnPoints = gameObject.GetComponent<StartEndArea>().GetStartingPositions(1);
        MyNetworkManager networkManager = (MyNetworkManager)NetworkManager.singleton;
        //Wait for network manager to have his player manager
        while (networkManager.playerManager == null)
        {
            yield return null;
        }

        //Spawn player
        networkManager.playerManager.SpawnPlayer(spawnPoints);

        while (LocalPlayer == null)
        {
            LocalPlayer = networkManager.playerManager.localPlayer;
            yield return null;
        }

        NetworkManager.singleton.client.RegisterHandler(210, MessageHandler_CompetitionEnd);

        //Gets the follow cam
        FollowCamera followCam = Camera.main.GetComponent<FollowCamera>();
        followCam.transform.position = LocalPlayer.transform.position + Vector3.up * followCam.height;
        //Sets him to follow this character too
        followCam.SetTarget(LocalPlayer.transform);

        // Sets Sound Manager component if there is no object on the scene
        if (!(SoundManager.Instance))
        {
            GameObject soundManagerObject = new GameObject("_SoundManager");
            UnityEngine.Object.DontDestroyOnLoad(soundManagerObject);
            soundManagerObject.AddComponent<SoundManager>();
        }

        //Moves audiolistener to this camera
        AudioListenerObject = SoundManager.Instance.gameObject;
        AudioListenerObject.transform.parent = levelCamera.transform;
        AudioListenerObject.transform.localPosition = Vector3.zero;
        AudioListenerObject.transform.localRotation = Quaternion.identity;

        networkManager.playerManager.IsReady = true;

        //Disables the loading interface
        LoadingScene.Hide();

        //Server starts ASAP
        if (NetworkServer.active)
        {
            HasStarted = true;
        }

        yield return new WaitForSeconds(5.0f);

        networkManager.gameManager.SyncGameTime();
    }

    /// <summary>
    /// Adds the ai and user player 
    /// </summary>
    private IEnumerator AddOfflinePlayers()
    {
        //Defines if single player
        if(Game.CurrentCompetition.competitionType != CompetitionType.Free)
        {
            playerAmount = 8;
        }

        //Gets starting positions
        Vector3[] spawnPoints;
        if (Game.CurrentCompetition.isTournament)
        {
            spawnPoints = gameObject.GetComponent<StartEndArea>().GetStartingPositions(Game.CurrentTournament.scores.Keys.Count);
        }
        else
        {
            spawnPoints = gameObject.GetComponent<StartEndArea>().GetStartingPositions(playerAmount);
        }

        //Gets the character path this player has chosen
        string characterPath = Configure.Instance.ActiveCharacter;
        while(NetworkManager.singleton == null || ((MyNetworkManager)NetworkManager.singleton).playerManager == null)
        {
            yield return null;
        }
        MyNetworkManager networkManager = (MyNetworkManager)NetworkManager.singleton;
        networkManager.playerManager.SpawnPlayer(spawnPoints);
        
        while (LocalPlayer == null)
        {
            LocalPlayer = networkManager.playerManager.localPlayer;
            yield return null;
        }

        // Sets Sound Manager component if there is no object on the scene
        if (!(SoundManager.Instance))
        {
            GameObject soundManagerObject = new GameObject("_SoundManager");
            UnityEngine.Object.DontDestroyOnLoad(soundManagerObject);
            soundManagerObject.AddComponent<SoundManager>();
        }

        //Moves audiolistener to this camera
        AudioListenerObject = SoundManager.Instance.gameObject;
        AudioListenerObject.transform.parent = levelCamera.transform;
        AudioListenerObject.transform.localPosition = Vector3.zero;
        AudioListenerObject.transform.localRotation = Quaternion.identity;

        //Gets the follow cam
        FollowCamera followCam = Camera.main.GetComponent<FollowCamera>();
        followCam.transform.position = LocalPlayer.transform.position + Vector3.up * followCam.height;
        //Sets him to follow this character too
        followCam.SetTarget(LocalPlayer.transform);

        if (Game.CurrentCompetition.isTournament)
        {
            playerAmount = Game.CurrentTournament.scores.Keys.Count + 1;
        }

        LocalPlayer.GetComponent<NavMeshAgent>().avoidancePriority = 0;
       
        /// Check which character is the user already
        int userCharacterId = 1;
        int playerCharacterId = 1;
        int.TryParse(characterPath.Substring(characterPath.Length - 1, 1), out userCharacterId);
        playerCharacterId = userCharacterId + 1; //Character + 1 will be the enemy spawn 
 

        //For every AI (With tournament case)
        if (Game.CurrentCompetition.isTournament)
        {
            int index = 1;
            foreach (string fisherName in Game.CurrentTournament.scores.Keys)
            {
                //Do not spawn himself
                if (fisherName.Equals(UserPlayerConfigure.UserName))
                {
                    continue;
                }

                //Allows face and male character to participate
                playerCharacterId = UnityEngine.Random.Range(1, 3);
                //Sets difficulty
                float miscBonus = AIFishingLogic.GetMiscBonus();
                if (Game.CurrentTournament.aiDifficulties.ContainsKey(fisherName))
                {
                    miscBonus = Game.CurrentTournament.aiDifficulties[fisherName];
                }

                GenerateAIPlayer(fisherName, spawnPoints[index], index, playerCharacterId, miscBonus);
                index++;
            }

            if(OnAIPlayersCreated != null)
            {
                OnAIPlayersCreated();
            }
        }
        //Free fishing case
        else
        {
            //Set the names to not repeat
            AINames.Instance.Reset();

            //Creates the rest of the characters
            for (int i = 1; i < playerAmount; i++)
            {
                bool isMale = UnityEngine.Random.value < 0.6f;
                playerCharacterId = UnityEngine.Random.Range(1, 4);
                string name = string.Empty;

                if (isMale)
                {
                    name = AINames.Instance.GetMaleName();
                }
                else
                {
                    name = AINames.Instance.GetFemaleName();
                    playerCharacterId += 3;
                }

                GenerateAIPlayer(name, spawnPoints[i], i, playerCharacterId);
            }

            if (OnAIPlayersCreated != null)
            {
                OnAIPlayersCreated();
            }
        }


        //Waits for all players to be ready. After that starts the competition
        bool allReady = false;

        while (!allReady)
        {
            allReady = true;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] == LocalPlayer)
                    continue;

                if (!((AIPlayer)players[i]).initialized)
                {
                    allReady = false;
                    break;
                }
            }
            yield return null;
        }

        LoadingScene.Hide();
        competitionState = CompetitionState.Countdown;
        if (OnStartCountDown != null)
        {
            OnStartCountDown();
        }

        ShowAdButton();
    }

    private AdBonusButton adButton;
    private Coroutine tryingToShowAdButton;

    private void ShowAdButton()
    {
        if (tryingToShowAdButton == null)
        {
            tryingToShowAdButton = StartCoroutine(WaitForAd());
        }
    }

    private IEnumerator WaitForAd()
    {
        if (!adButton)
        {
            adButton = FindObjectOfType<AdBonusButton>();
        }
        if (adButton != null && !adButton.visible)
        {
            int checkAdsCounter = 0;
            bool adShown = false;
            var wait = new WaitForSecondsRealtime(1.0f);
            yield return wait;
            while (!adShown && checkAdsCounter < 5)
            {
                checkAdsCounter++;
                if (AdManager.AdAvailable(true))
                {
                    adShown = true;
                    lastAdButtonTime = Time.time + 20;
                    adButton.Show("", 20);
                }
                else
                {
                    //wait for 5 times
                    for (int i = 0; i < 5; i++)
                    {
                        yield return wait;
                    }
                }
            }
        }

        tryingToShowAdButton = null;
        yield break;
    }

    /// <summary>
    /// Generates an AI player
    /// </summary>
    /// <param name="name">The name of this player</param>
    /// <param name="startPos">The start position</param>
    /// <param name="index">The index of the character</param>
    /// <param name="prefabID">The character visual variance type</param>
    private void GenerateAIPlayer(string name, Vector3 startPos, int index, int prefabID, float miscBonus = -1, int activity = -1)
    {
        startPos.y = Terrain.activeTerrain.SampleHeight(startPos);

        //Generate player and set color
        GameObject playerObject = Instantiate(Resources.Load("Prefabs/Characters/Fisherman" + prefabID), startPos, Quaternion.identity, transform) as GameObject;
        playerObject.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("_Color", Game.characterSetup.GetColor(index % Game.characterSetup.ColorCount));
        playerObject.transform.position = startPos;
        playerObject.transform.rotation = Quaternion.identity;
        playerObject.transform.Rotate(Vector3.up, UnityEngine.Random.Range(0.0f, 360.0f));
        AIPlayer player = playerObject.AddComponent<AIPlayer>();
        //Opens his inventory
        player.Inventory = new PlayerInventory();
        player.Inventory.OpenEverything();
        //Sets him prefabs as his
        player.backbag = playerObject.transform.GetComponentInChildren<Backbag>();
        player.drill = playerObject.transform.GetComponentInChildren<Drill>();

        //Sets activity
        if (activity == -1)
        {
            activity = UnityEngine.Random.Range(1, 4);
        }
        player.Activity = activity;

        //Parents him to this class
        playerObject.transform.parent = transform;
        //Defines his player name
        player.NetworkplayerName = name;

        players.Add(player);
        player.miscBonus = miscBonus;

        playerObject.GetComponent<NavMeshAgent>().avoidancePriority = index + 1;

        NetworkServer.Spawn(playerObject);

        player.StartCoroutine(player.SetStartDestination());
    }

    /// <summary>
    /// Called when the competition ends
    /// </summary>
    private IEnumerator EndCompetition(bool interrupted = false)
    {
        //Moves the sound manager back to the screen manager
        NorvaDex.SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;

        StartEndArea endArea = gameObject.GetComponent<StartEndArea>();
        LevelScene.HasStarted = false;

        //Goes through every player
        foreach (Player player in players)
        {
            if (player == null || LocalPlayer == null)
                continue;

            //Check if the player with the same network name has left and arrived back
            if (!player.isLocalPlayer && player.playerName == LocalPlayer.playerName)
            {
                //Just insdicate which one is which
                player.NetworkplayerName = player.playerName + "(other)";
            }

            //Checks if each player is inside of the start position
            bool isWinner = endArea.EndAreaContains(player.transform.position) && !interrupted;

            //Saves the result (mended: AddPlayer takes didNotFinish, the opposite of isWinner)
            CompetitionStats.Instance.AddPlayer(player.playerName, player.CaughtFishes, !isWinner);
        }

        //Executes event method
        if (OnCompetitionEnd != null)
        {
            if (Game.CurrentCompetition.competitionType != CompetitionType.Free)
            {
                Analytics.Event("Competition Length", "length", Game.CurrentCompetition.competitionTime);
            }

            OnCompetitionEnd();

            SoundTable.Instance.PlayMusic(0);
        }

        Time.timeScale = 1.0f;
        yield return new WaitForSeconds(3.0f);
        Time.timeScale = 1.0f;

        // A dedicated server has no screen to close the ad popup with: it goes straight to the results.
        if (Configure.Instance.Dedicated)
            ScreenManager.Instance.ReplaceScene("CompetitionResults");
        else if (Game.CurrentCompetition.isTournament)
        {
#if !UNITY_EDITOR

            PopupAd ad = (PopupAd)ScreenManager.Instance.PushPopup("PopupAd");
            ad.canSkip = true;
            ad.OnClose += delegate (bool ok) { 
                Analytics.Event("Android ads", "Show AD", "Competition end forced " + (ok ? "watched" : "skipped")); 
                ScreenManager.Instance.ReplaceScene("TournamentResults");
            };
#else
            ScreenManager.Instance.ReplaceScene("TournamentResults");
#endif
        }
        else
        {
#if !UNITY_EDITOR
            PopupAd ad = (PopupAd)ScreenManager.Instance.PushPopup("PopupAd");
            ad.canSkip = true;
            ad.OnClose += delegate (bool ok) {
                Analytics.Event("Android ads", "Show AD", "Competition end forced " + (ok ? "watched" : "skipped"));
                ScreenManager.Instance.ReplaceScene("CompetitionResults");
            };
#else
            ScreenManager.Instance.ReplaceScene("CompetitionResults");
#endif
        }

    }

    /// <summary>
    /// Adds a new player. Can be called in Client side
    /// </summary>
    /// <param name="player">The player to add</param>
    public void AddPlayer(Player player)
    {
        Debug.Log(" ** LevelScene.AddPlayer " + player.playerName + ": is userplayer " + (player.GetType() == typeof(UserPlayer)));

        //Notifies about other players joining

        if (!player.isLocalPlayer)
        {
            onPlayerJoined(player);
        }

        if(HasStarted && player.GetType() == typeof(UserPlayer))
        {
            ((UserPlayer)player).SetState(Player.PlayerState.Idle);
        }

        //Check if there's a player with this name that has disconnected in the past 
        if (disconnectedPlayers == null)
        {
            disconnectedPlayers = new List<Player>();
        }
        for (int i = 0; i < disconnectedPlayers.Count; i++)
        {
            if (disconnectedPlayers[i].playerName == player.playerName)
            {
                CaughtFish[] caughtFish = disconnectedPlayers[i].CaughtFishes;
                for (int j = 0; j < caughtFish.Length; j++)
                {
                    player.InsertCaughtFish(caughtFish[j]);
                }
                break;
            }
        }

        players.Add(player);
        player.transform.parent = transform;
    }

    /// <summary>
    /// Removes this player from the game. Be it disconnected in the middle or a AI with no time
    /// </summary>
    /// <param name="player">The player to remove</param>
    public void RemovePlayer(Player player)
    {
        //If not local player
        if (!player.isLocalPlayer)
        {
            onPlayerleft(player);
        }

        if (disconnectedPlayers == null)
        {
            disconnectedPlayers = new List<Player>();
        }
        /// Remove instance of the fish, if this name had been inside disconnectedPlayers
        if (players.Contains(player)) /// only add the player which left the game
        {
            for (int i = 0; i < disconnectedPlayers.Count; i++)
            {
                if (disconnectedPlayers[i].playerName == player.playerName)
                {
                    disconnectedPlayers.RemoveAt(i);
                    break;
                }
            }
            disconnectedPlayers.Add(player);

            players.Remove(player);
        }
    }

    /// <summary>
    /// Quits a competition and goes back to main menu
    /// </summary>
    public void QuitCompetition()
    {
        SoundTable.Instance.PlayMusic(0);
        if (OnCompetitionQuit != null)
        {
            OnCompetitionQuit();
        }
    }

    /// <summary>
    /// called when the back button on android is pressed
    /// </summary>
    public override void OnBackButton()
    {
        if (LoadingScene.IsLoading)
        {
            return;
        }
        //Checks if key bindings are enabled
        if (KeyBindings.Instance.KeysEnabled && Time.timeScale > 0.0f && !EquipmentPanel.PanelDisplaying)
        {
            ScreenManager.Instance.PushPopup("PauseCanvas");
        }
    }

    void MessageHandler_CompetitionEnd(NetworkMessage msg)
    {
        IntegerMessage interruptData = msg.ReadMessage<IntegerMessage>();
        StartCoroutine(EndCompetition(interruptData.value == 1));
    }
}
