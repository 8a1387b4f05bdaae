/*
 * Runs the ice-fishing view that is loaded additively into a level. Awake and Start choose desktop
 * or VR parts, spawn the equipped rod and start the drilling sequence. Each frame, Update branches
 * on playerLogic.MyRodState and turns mouse, accelerometer or VR controller motion into rod
 * forces, ripples and depth changes. On desktop, FixedUpdate springs the rod toward
 * targetPosition. The player logic drives PutDown, PullUp, GotFish, Struggle, LineBroke and
 * FishGotAway, which coordinate the line controller, jig, depth meter and effects; every rod state
 * change goes through SetRodState.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using NorvaDex;

using Valve.VR;

using ITEM = ItemManager.Item;
using FISHING_ROD = PlayerFishingLogic.RodState;

/// <summary>
/// Implements ITutorial so that it can be registered as Game.ActiveTutorial while the "lower the
/// jig" hint is showing.
/// </summary>
public class FishingScene : MonoBehaviour, ITutorial
{
    /// <summary>
    /// Scale factors from mouse movement, already normalised to a 1920-wide screen, to world units
    /// per frame. A drag of (10, 20) pixels at 1920 wide gives an offset of (0.1, 0.1, 0.1).
    /// </summary>
    private const float MOVEMENT_SPEED_X = 0.01f;
    private const float MOVEMENT_SPEED_Y = 0.005f;
    /// <summary>
    /// Degrees of rod rotation per normalised pixel of vertical (Y) and horizontal (X) drag,
    /// applied through Transform.Rotate.
    /// </summary>
    private const float ROTATION_SPEED_Y = 0.030f;
    private const float ROTATION_SPEED_X = 0.1f;
    /// <summary>
    /// Lowest world height the desktop rod may be dragged to.
    /// </summary>
    private const float MOVEMENT_LIMIT_Y = 2.0f;
    /// <summary>
    /// Used three ways: upPosition sits this many units above the hand start, drag offsets are
    /// multiplied by it to get bending force, and it scales the release down force.
    /// </summary>
    private const float BENDING_FACTOR = 20f;

    /// <summary>
    /// Layer index that Start assigns to every transform under this scene's root.
    /// </summary>
    private const int SCENE_LAYER = 9;
    /// <summary>
    /// Base number of seconds the rod must stay Up before the lowering hint appears. Update
    /// multiplies it by rodTutorialTimesShown, so after three showings the wait is 15 s.
    /// </summary>
    private const float rodTutorialTime = 5f;

    public delegate void FishingSceneEvent();
    public delegate void RodMoveEvent(Vector3 rodMoveDelta);

    /// <summary>
    /// Static events raised from Start and EnterScene, and from ExitScene. Callers null-check them
    /// before invoking.
    /// </summary>
    public static FishingSceneEvent onEnterScene = null;
    public static FishingSceneEvent onExitScene = null;

    /// <summary>
    /// Receives the rod displacement for the frame, in world units, from the mouse, VR and
    /// accelerometer paths.
    /// </summary>
    public FishingScene.RodMoveEvent OnRodMove;

    public UserPlayerFishingLogic playerLogic;

    public LineControllerBase lineController;
    [HideInInspector] public FishingRod rodMovement;
    private Quaternion defaultRodRotation;

    public WaterRippleController ripples { get; private set; }
    private WaterDropletController waterDroplets;

    private LureEffectController lureEffect;
    public IceModelHandler iceModels;

    public GameObject sceneCamera;
    public GameObject fishingUI;
    public GameObject rodObject;
    public GameObject water;
    public GameObject hutInterior;
    public Rigidbody fishingRod;
    private FishingRod fishingRodComponent;
    public CatchAFishIndicator catchAFish;
    public DepthMeter depthMeter;
    public Transform ragdollSpawnPoint;
    public Transform rightHandStart;
    public Transform leftHandStart;

    /// <summary>
    /// True from GotFish until FishRemoval, FishGotAway or LineBroke clears fish.
    /// </summary>
    public bool HasFishHanging { get { return fish != null; } }

    public GameObject fish { get; protected set; }
    public AudioSource audioSource { get; private set; }

    /// <summary>
    /// upPosition is the raised rod pose and fishingPosition is the hand start pose, both set in
    /// InitFishingRod. targetPosition is what FixedUpdate springs toward: Start and PullUp set it
    /// to upPosition, and PutDownComplete sets it to fishingPosition.
    /// </summary>
    private Vector3 upPosition;
    private Vector3 fishingPosition;
    private Vector3 targetPosition;
    /// <summary>
    /// Mouse position where the current drag started, compared with the release position to decide
    /// whether to pull up.
    /// </summary>
    private Vector3 mouseStart;

	private Vector3 previousPosition;
    /// <summary>
    /// True while the player is dragging the rod, or on every accelerometer frame. FixedUpdate
    /// skips its spring while it is set, and the Up, InTransition and Disabled branches of Update
    /// clear it.
    /// </summary>
    private bool moving = false;
	/// <summary>
	/// Set and cleared by the depth buttons; while set, Update moves the hook every Down frame at
	/// buttonsScrollSpeed per second.
	/// </summary>
	private bool scrollingUp = false;
	private bool scrollingDown = false;
    private bool inFishing = false;

	[SerializeField] private Text timer;

    public static RodStateEvent rodStateChanged;

    [SerializeField] private Slush slush;

    [SerializeField] private Rect rodScreenLimits;
	[Range(0.1f,100)]
	[SerializeField] private float mouseScrollSpeed;
	/// <summary>
	/// Multiplier for MoveDepthIndicator steps.
	/// </summary>
	[Range(0.1f,100)]
	[SerializeField] private float buttonsScrollSpeed;

    [SerializeField] private FishSplashSounds splashSounds;

    /// <summary>
    /// Shared across instances: OnEnable and Init set it, and OnDisable clears it, so Init loads
    /// the scene only while no instance is enabled.
    /// </summary>
    private static bool initialized = false;

    /// <summary>
    /// Kept after GotFish so that FishRemoval and SpawnFish can still read the type and size when
    /// the ragdoll is created.
    /// </summary>
    private CaughtFish previousCaughtFish;
    /// <summary>
    /// Spawned ragdolls, parented to this object and destroyed in ExitScene.
    /// </summary>
    private List<GameObject> ragdolls;

    private FishingCamera fishingCamera;

    [SerializeField] private Animator rodTutorial;
    [SerializeField] private GameObject cameraRig;

    public static bool Initialized { get { return initialized; } set { initialized = value; } }

    [Header("Tension Meters")]
    [SerializeField] TensionMeter tensionMeter;
    [SerializeField] private TensionMeter tensionMeterVR;

    public VRFishFightIndicator vrFishingArrow;

    /// <summary>
    /// Mouse state that UpdateRodDown rebuilds each frame. In toggle mode mouseDown flips on every
    /// click, so one click behaves like a held button.
    /// </summary>
    private bool mouseDown = false;
    private bool mouseJustDown = false;
    private bool mouseJustUp = false;

    /// <summary>
    /// Seconds the rod has spent Up with no tutorial active and no drilling. It resets whenever the
    /// rod leaves Up.
    /// </summary>
    private float lowerRodTutorialTimer = 0;

    /// <summary>
    /// Fish displacement per frame, not per second. SpawnFish divides it by deltaTime to get a
    /// ragdoll velocity.
    /// </summary>
    private Vector3 fishVelocity;
    private Vector3 fishPrevPos;
    private Vector3 previousRodPosition;
    /// <summary>
    /// Tilt input smoothed toward the latest processed acceleration; it drives rod position and
    /// depth offset in accelerometer mode.
    /// </summary>
    private Vector3 cumulAcceleration;

    public VRControllerFishingLeft vrController { get; private set; }

    private Vector3 acceleration;
    /// <summary>
    /// Grows with how far the smoothed tilt lags behind the raw tilt and falls by 0.1 per second;
    /// passing 0.01 emits a ripple and resets it.
    /// </summary>
    private float rippleThreshold = 0f;

    /// <summary>
    /// Set by a non-zero drag on the depth indicator, so that the click ending the drag is ignored.
    /// </summary>
    private bool dragging = false;
    private CanvasScaler canvasScaler;

    [Space(15)]
    [SerializeField] private Vector3 accessoriesNoHut;
    [SerializeField] private Vector3 accessoriesInHut;

    [Space(15)]
    [SerializeField] private GameObject drillObject;
    [SerializeField] private GameObject holeObject;
    [SerializeField] private GameObject drillingParticles;
    [SerializeField] private GameObject accessories;
    [SerializeField] private GameObject holeCork;

    #region drills moving positions
    /// <summary>
    /// Filled in by PlayDrillAnimation at the start of each drilling run.
    /// </summary>
    Vector3 drillObjectStart;
    Vector3 holeObjectStart;
    Vector3 drillObjectEnd;
    Vector3 holeObjectEnd;
    #endregion
    #region manual drilling
    /// <summary>
    /// Written by the manual drilling controls and read every frame by PlayDrillAnimation.
    /// lowerHandleRotation above 0.075 advances the hole.
    /// </summary>
    [HideInInspector] public bool handle1 = false;
    [HideInInspector] public float lowerHandleRotation = 0;
    [HideInInspector] public Vector3 lowerHandleTarget = Vector3.zero;
    /// <summary>
    /// True for the whole drilling sequence. LeaveScene, LeaveSceneFromDrill and the tutorial timer
    /// wait on it.
    /// </summary>
    public bool InDrillAnimation { get; private set; }
    /// <summary>
    /// Starts as playerLogic.drillingOldHole and is true during the finishing animations; it is
    /// cleared at the end of the drill sequence.
    /// </summary>
    public bool HoleDrilled { get; private set; }
    #endregion

    /// <summary>
    /// Kept between PullUp calls. If the rod is already Up, PullUp reuses it; the leave paths zero
    /// it first.
    /// </summary>
    float pullupTime;

    /// <summary>
    /// Seconds over which a bite's down force fades. A value of zero makes PullRodDown apply one
    /// impulse instead.
    /// </summary>
    float fishBiteTime = 0.5f;
    /// <summary>
    /// A caught fish whose Size is above this limit has its swim animation stopped.
    /// </summary>
    float animationWeightLimit = 4000f;
    /// <summary>
    /// Loaded from PlayerPrefs in Start, raised by ShowTutorial and saved in OnDestroy.
    /// </summary>
    int rodTutorialTimesShown = 1;
    /// <summary>
    /// Evaluated when the component is created. A 960-wide screen gives 0.5, which doubles raw
    /// mouse deltas so they match a 1920-wide screen.
    /// </summary>
    float mouseDeltaMultiplier = Screen.width / 1920f;
    float prevMag = 1f;
    /// <summary>
    /// WaitForSeconds instances are reused across coroutine runs.
    /// </summary>
    WaitForSeconds initGearChangeWait = new WaitForSeconds(.4f);
    WaitForSeconds fishRemoveWait = new WaitForSeconds(1f);

    /// <summary>
    /// Returns the VR meter when Configure.Instance.VR is set, and the screen meter otherwise.
    /// </summary>
    public TensionMeter Tension { get { return Configure.Instance.VR ? tensionMeterVR : tensionMeter; } }

    public void OnEnable()
    {
        // Jumps to normalised time 1 of the Hide animation so that the hint starts fully hidden.
        rodTutorial.Play("Hide", 0, 1);

        // Falls back to the local player's fishing logic when none is assigned in the inspector.
        if (!playerLogic)
            playerLogic = (UserPlayerFishingLogic)Configure.Instance.CurrentLevel.LocalPlayer.FishingLogic;

        FishingScene.initialized = true;

        // Ice slush only freezes over when the player is outside a hut.
        if (!playerLogic.player.IsInHut)
            slush.BeginFreeze();
    }

    public void OnDisable()
    {
        FishingScene.initialized = false;
        slush.StopFreeze();
    }

    /// <summary>
    /// Sets up the line controller, camera and VR controller before Start runs.
    /// </summary>
    private void Awake()
    {
        JigControls = gameObject.GetComponent<JigController>();
        ripples = gameObject.GetComponent<WaterRippleController>();
        waterDroplets = gameObject.GetComponent<WaterDropletController>();

        if (Configure.Instance.VR)
        {
            // Uses one line controller and disables the other one, so only one of them updates the
            // line.
            lineController = gameObject.GetComponent<LineControllerVR>();
            gameObject.GetComponent<FishingLineController>().enabled = false;

            SteamVR_Render.instance.SetExternalCamera(cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>());
        }
        else
        {
            lineController = gameObject.GetComponent<FishingLineController>();
            gameObject.GetComponent<LineControllerVR>().enabled = false;
        }

        lureEffect = gameObject.GetComponent<LureEffectController>();
        // Must be read before the VR branch replaces sceneCamera with cameraRig. Afterwards
        // sceneCamera (audio, listener, activation) refers to the rig in VR.
        fishingCamera = sceneCamera.GetComponent<FishingCamera>();

        if (Configure.Instance.VR)
        {
            sceneCamera.SetActive(false);
            sceneCamera = cameraRig;
            cameraRig.SetActive(true);
            vrController = cameraRig.GetComponent<SteamVR_ControllerManager>().left.GetComponent<VRControllerFishingLeft>();
        }
        else
            cameraRig.SetActive(false);

        if (!catchAFish.gameObject.activeSelf)
            catchAFish.gameObject.SetActive(true);
    }
    /// <summary>
    /// Runs once. It must come after Awake has chosen the line controller, because
    /// lineController.Initialize and JigControls.Initialize depend on it.
    /// </summary>
    public void Start()
    {
        rodTutorialTimesShown = PlayerPrefs.GetInt("RodTutorialTimesShown", 1);

        if (Configure.Instance.VR)
        {
            StartCoroutine(AttachDepthMeterToLeftController());
            RotateCameraRig();

            // In VR, the drilling particles start 1.75 times faster.
            var particles = drillingParticles.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; ++i)
            {
                if (Configure.Instance.VR)
                    particles[i].startSpeed = particles[i].startSpeed * 1.75f;
            }
        }

        Translate.Children(rodTutorial.gameObject);
        Translate.Children(gameObject);

        inFishing = true;

        Transform root = this.transform.root;

        // Removes every EventSystem in this scene's hierarchy. UI hit tests here go through
        // ScreenManager.Instance.EventSystem.
        EventSystem[] eventSystems = root.gameObject.GetComponentsInChildren<EventSystem>();

        foreach(EventSystem es in eventSystems)
        {
            es.gameObject.SetActive(false);
            GameObject.Destroy(es.gameObject);
        }

        // Moves the ragdoll spawn point by 2.5 minus the aspect ratio. At 16:9 (1.778) it moves
        // 0.722 right, and at 4:3 (1.333) it moves 1.167 right.
        ragdollSpawnPoint.position += Vector3.right * (2.5f - (float)Screen.width / Screen.height);
        ragdolls = new List<GameObject>();

        Transform[] children = root.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
            child.gameObject.layer = SCENE_LAYER;

        LevelScene currentLevel = Configure.Instance.CurrentLevel;

        // Parents this scene's root under the current level's root.
        root.parent = currentLevel.transform.root;

        playerLogic.Scene = this;
        // The rod starts InTransition and leaves that state only when a later call such as
        // ZoomedToJig sets another state.
        SetRodState(FISHING_ROD.InTransition);

        // Without a rod, the rest of setup is skipped: rod, line, jig, drilling, audio source and
        // onEnterScene.
        if (!fishingRod)
            return;

        if (Configure.Instance.VR)
            InitFishingRodVR();
        else
            InitFishingRod();

        rodObject = fishingRod.gameObject;
        // FixedUpdate now pulls the desktop rod toward the raised pose. In VR, upPosition is never
        // set, but FixedUpdate returns early there.
        this.targetPosition = upPosition;

        this.lineController.Initialize(this);
        ITEM rodItem = ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedRod);

        // Replaces the initial rod object with the equipped rod's prefab. The subscription on the
        // next line is removed in OnDestroy.
        SetRod(rodItem);
        playerLogic.player.Inventory.onRodEquipped += EquipRod;

        // Moves the meter target by zero and writes the returned depth back with SetTargetDepth.
        // The rod's reel depth is set to 0.
        float target = depthMeter.MoveTargetDepth(0);
        rodMovement.SetDepth(0);

        depthMeter.SetTargetDepth(target);

        JigControls.Initialize(lineController.lineEndVisual, this);

        SetFishingHutInterior(playerLogic.player.IsInHut);

		StartCoroutine(PlayDrillAnimation());

		// Added to sceneCamera, which is the camera rig in VR. PutDown and OnUseLure reuse it for
		// splash sounds.
		audioSource = sceneCamera.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		audioSource.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;

        GetAudioListener();

        if (FishingScene.onEnterScene != null)
            FishingScene.onEnterScene();
    }

    private void InitFishingRod()
    {
        // Left-handed players get the rod at the left hand start, mirrored with a negative x
        // scale.
        if (UserPlayerConfigure.Instance.LeftHanded)
        {
            this.fishingRod.transform.position = this.leftHandStart.transform.position;
            this.fishingRod.transform.rotation = this.leftHandStart.transform.rotation;
            this.fishingRod.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            this.fishingRod.transform.position = this.rightHandStart.transform.position;
            this.fishingRod.transform.rotation = this.rightHandStart.transform.rotation;
        }

        // fishingPosition is the hand start and upPosition is BENDING_FACTOR (20) units above it.
        // The rod starts in the raised pose.
        this.fishingPosition = this.fishingRod.transform.position;
        this.upPosition = this.fishingRod.transform.position;

        this.upPosition.y += FishingScene.BENDING_FACTOR;
        this.fishingRod.transform.position = upPosition;
    }

    private void InitFishingRodVR()
    {
        // The VR rod follows the left controller exactly. Kinematic means physics forces do not
        // move it.
        fishingRod.transform.parent = cameraRig.GetComponent<SteamVR_ControllerManager>().left.transform;
        fishingRod.transform.localPosition = Vector3.zero;
        fishingRod.transform.localRotation = Quaternion.identity;
        fishingRod.isKinematic = true;
    }

    private void GetAudioListener()
    {
        Configure.Instance.CurrentLevel.AudioListenerObject.SetActive(true);

        // In VR, the listener is placed on the headset and parented to it so that it follows the
        // head. On desktop it is placed at the camera and unparented.
        if (Configure.Instance.VR)
        {
            Transform goggles = cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>().transform;
            Transform ears = Configure.Instance.CurrentLevel.AudioListenerObject.transform;
            ears.position = goggles.position;
            ears.rotation = goggles.rotation;
            ears.SetParent(goggles, true);
        }
        else
        {
            Configure.Instance.CurrentLevel.AudioListenerObject.transform.position = sceneCamera.transform.position;
            Configure.Instance.CurrentLevel.AudioListenerObject.transform.parent = null;
        }

        SoundManager.Instance.transform.position = sceneCamera.transform.position;  ///Koska SoundManager kuppaa audiolähteitä puistelevaa tuulta ja lunta varten
    }

    /// <summary>
    /// Handler for onRodEquipped. An inactive GameObject cannot start coroutines, so in that case
    /// the rod is swapped at once without the change animation.
    /// </summary>
    public void EquipRod(ITEM item)
    {
        FishingSceneTimer.ShowTimer(Translate.String("#CHANGING_ROD"), ItemManager.ItemChangeTime(6), EquipmentSprites.GetSprite(item.sprite));

        if (gameObject.activeInHierarchy)
            StartCoroutine(ChangingRod(item));
        else
            SetRod(item);
    }

    /// <summary>
    /// Does nothing on desktop.
    /// </summary>
    private void HideVRRod()
    {
        if (Configure.Instance.VR)
        {
            vrController.HideRod();
            GetComponent<LineRenderer>().enabled = false;
            JigControls.DisableRenderer();
            lineController.lineEndVisual.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In VR, waits timeToChange plus 0.4 s before showing the rod, line and jig again; with
    /// timeToChange 0 it waits 0.4 s. The deadline is computed before the VR check, and on desktop
    /// the method does nothing.
    /// </summary>
    private IEnumerator ShowVRRod(float timeToChange)
    {
        float timer = Time.time + timeToChange + 0.4f;

        if (Configure.Instance.VR)
        {
            while (timer > Time.time)
                yield return null;
            
            lineController.lineEndVisual.gameObject.SetActive(true);
            vrController.ShowRod();
            GetComponent<LineRenderer>().enabled = true;
            JigControls.EnableRenderer();
        }
    }

    /// <summary>
    /// Order: hide the VR rod, run the gear change (line off screen, then zoom back to the jig),
    /// swap the rod, then schedule the reveal. IsBusy stays set until ZoomedToJig.
    /// </summary>
    private IEnumerator ChangingRod(ITEM item)
    {
        HideVRRod();

        float timeToChange = ItemManager.ItemChangeTime(6);

        yield return StartCoroutine(GearChangeCoroutine(timeToChange));

        SetRod(item);

        StartCoroutine(ShowVRRod(timeToChange));
    }

    /// <summary>
    /// Instantiates the item's prefab from Resources, positions it for VR or desktop, and rebinds
    /// fishingRod, fishingRodComponent and defaultRodRotation to it.
    /// </summary>
    private void SetRod(ITEM item)
    {
        GameObject oldRodObj = this.rodObject;

        this.rodObject = Instantiate(Resources.Load(item.prefabPath)) as GameObject;
        if (Configure.Instance.VR)
        {
            // If vrController has not been found yet, it is fetched and the new rod stays active.
            // Otherwise the new rod is deactivated before it is handed to vrController.SetRod.
            if (!vrController)
                vrController = cameraRig.GetComponent<SteamVR_ControllerManager>().left.GetComponent<VRControllerFishingLeft>();
            else rodObject.SetActive(false);

            if (vrController)
                vrController.SetRod(rodObject);

            rodObject.transform.parent = cameraRig.GetComponent<SteamVR_ControllerManager>().left.transform;
            rodObject.transform.localPosition = new Vector3(0, -0.009f, -0.055f);
            rodObject.transform.localRotation = Quaternion.identity;
        }
        else
        {
            rodObject.transform.parent = this.transform.parent;

            // Copies the old rod's local pose so that a desktop rod swap does not jump the rod.
            if (oldRodObj != null)
            {
                rodObject.transform.localPosition = oldRodObj.transform.localPosition;
                rodObject.transform.localRotation = oldRodObj.transform.localRotation;
            }
        }

        // rodMovement comes from the FishingRod.Instance singleton, while fishingRodComponent is
        // read from the new rod object itself.
        this.rodMovement = FishingRod.Instance;
        this.fishingRod = rodObject.GetComponent<Rigidbody>();

        if (Configure.Instance.VR)
        {
            fishingRod.isKinematic = true;
            // The VR rod gets scale (-0.03, 0.03, 0.03), mirrored on x.
            fishingRod.transform.localScale = new Vector3(-0.03f, ROTATION_SPEED_Y, ROTATION_SPEED_Y);
        }
        else if (UserPlayerConfigure.Instance.LeftHanded)
        {
            fishingRod.transform.localScale = new Vector3(-1, 1, 1);
        }

        this.fishingRodComponent = fishingRod.GetComponent<FishingRod>();

        // Captured after the rod is positioned and scaled. Desktop rod rotation eases back to it
        // when not dragging, and ZoomedToJig restores it.
        defaultRodRotation = fishingRod.transform.rotation;

        // Destroyed only after its pose has been copied.
        if (oldRodObj != null)
            Destroy(oldRodObj);

        lineController.SetLineStart(rodMovement.LineStart);

        // For a rod with the "ultralight" detail, an equipped jig of the balance type is replaced
        // by the default mormushka, both in the inventory and in the visible jig.
        for (int i = 0; i < item.details.Length; i++)
        {
            if (item.details[i] == "ultralight")
            {
                ITEM jigItem = ItemManager.Instance.GetItem(playerLogic.player.Inventory.EquippedJig);

                if (jigItem.type == ItemManager.JIG_BALANCE)
                {
                    ITEM defaultJig = ItemManager.Instance.GetItem(ItemManager.JIG_MORMUSHKA, ItemManager.DEFAULT_MORMUSHKA);
                    playerLogic.player.Inventory.EquipItem(defaultJig.id);
                    JigControls.ModifyCurrentJig(JigData.GetJigMesh(defaultJig.id), JigData.GetJigMaterial(defaultJig.id), defaultJig.type);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Saves the tutorial count so that the hint delay keeps growing across sessions.
        PlayerPrefs.SetInt("RodTutorialTimesShown", rodTutorialTimesShown);
        PlayerPrefs.Save();

        playerLogic.player.Inventory.onRodEquipped -= EquipRod;
    }

	public void Update()
	{
        // Counts time with the rod Up, and shows the hint once the count passes rodTutorialTime
        // times the number of showings. Any other rod state hides the hint, if it could have been
        // shown, and resets the count.
        if (Configure.Instance.Tutorials)
        {
            if (playerLogic.MyRodState == FISHING_ROD.Up)
            {
                if (Game.ActiveTutorial == null && !InDrillAnimation)
                {
                    lowerRodTutorialTimer += Time.deltaTime;
                    if (lowerRodTutorialTimer > rodTutorialTime * rodTutorialTimesShown)
                    {
                        ShowTutorial();
                    }
                }
            }
            else
            {
                if (lowerRodTutorialTimer > rodTutorialTime)
                {
                    HideTutorial();
                }
                lowerRodTutorialTimer = 0;
            }
        }

        // Tracked before the pause check, so velocity is zero while paused and with no fish.
        if (this.fish != null)
        {
            fishVelocity = fish.transform.position - fishPrevPos;
            fishPrevPos = fish.transform.position;
        }
        else
        {
            fishVelocity = Vector3.zero;
            fishPrevPos = Vector3.zero;
        }

        // Paused game: no rod input, forces or line updates.
        if (Time.timeScale == 0)
			return;

        if (this.fish != null)
        {
            // A hanging fish bends the rod in proportion to its scale. A scale of 1.25 adds a down
            // force of 6.25 each frame.
            rodMovement.AddDownForce(fish.transform.localScale.y * 5f);

            if (Configure.Instance.VR)
            {
                // VR haptics while the fish is below y = 0, with strength Size × 0.0005, so a fish
                // of size 1000 gives 0.5.
                if (fish.transform.position.y < 0)
                    vrController.TriggerPulse(playerLogic.player.LastCaughtFish.Size * 0.0005f, 0.2f);
            }
        }

        timer.text = Game.CurrentCompetition.TimeLeftString;

		if(inFishing)
		{
			switch(playerLogic.MyRodState)
			{
                case FISHING_ROD.Down:
                    // The accelerometer is used only when nothing touches the screen. Otherwise
                    // drag input is read, unless the pointer is over UI.
                    if (Input.touchCount == 0 && Configure.Instance.Accelerometer)
                        UpdateRodDown_Accelerometer();
                    else if (!Extensions.PointerOverUI(ScreenManager.Instance.EventSystem))
                        UpdateRodDown();

                    if (scrollingUp)
                        FastMoveDepthIndicator(-buttonsScrollSpeed * Time.deltaTime);
                    if (scrollingDown)
                        FastMoveDepthIndicator(buttonsScrollSpeed * Time.deltaTime);

                    lineController.UpdateLineDown();
                    break;
                case FISHING_ROD.Up:
                    UpdateRodUp();
                    this.lineController.UpdateLineUp();
                    moving = false;
                    break;

                case FISHING_ROD.InTransition:
                    // While the rod is in transition and the line end is under the water plane,
                    // rod movement makes ripples. Moving 0.05 with 60% slush gives 0.02, which is
                    // above 0.001, so a ripple of strength 0.2 is emitted.
                    if (lineController.lineEnd.transform.position.y < water.transform.position.y)
                    {
                        float magnitude = Vector3.Distance(previousRodPosition, fishingRod.transform.position) * (1f - slush.SlushPercent);
                        if (magnitude > 0.001f)
                        {
                            ripples.Emit(lineController.lineMiddle.transform.position, magnitude * 10f);
                        }
                        previousRodPosition = fishingRod.transform.position;
                    }
                    this.lineController.UpdateInTransition();
                    moving = false;
                    break;

                case FISHING_ROD.Disabled:
                    this.lineController.UpdateInTransition();
                    moving = false;
                    break;
			}
		}
	}

    /// <summary>
    /// Mouse drag control for the lowered rod; VR goes to UpdateRodDownVR.
    /// </summary>
    private void UpdateRodDown()
    {
        if (Configure.Instance.VR)
        {
            UpdateRodDownVR();
            return;
        }

        // The toggle key is only read while the button is not held, so the mode cannot change in
        // the middle of a drag.
        if (!mouseDown && Input.GetKeyDown(KeyBindings.Instance.GetKeyCode("togglerodmovement")))
        {
            Configure.Instance.RodMoveToggle = !Configure.Instance.RodMoveToggle;
        }

        mouseJustDown = false;
        mouseJustUp = false;

        // In toggle mode, each click flips mouseDown and raises either mouseJustDown or
        // mouseJustUp. In hold mode, the three flags mirror the real button.
        if (Configure.Instance.RodMoveToggle)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (mouseDown)
                    mouseJustUp = true;
                else
                    mouseJustDown = true;

                mouseDown = !mouseDown;
            }
        }
        else
        {
            mouseDown = Input.GetMouseButton(0);
            mouseJustDown = Input.GetMouseButtonDown(0);
            mouseJustUp = Input.GetMouseButtonUp(0);
        }

        if (mouseJustDown)
        {
            this.previousPosition = Input.mousePosition;
            this.mouseStart = Input.mousePosition;

            // A press that starts over UI does not grab the rod.
            if (!Extensions.PointerOverUI(ScreenManager.Instance.EventSystem))
                this.moving = true;

            if (this.fishingRodComponent && this.fishingRodComponent.highlight)
                this.fishingRodComponent.highlight.enabled = false;
        }

        if (mouseDown && moving)
        {
            Vector2 deltaPosition = Input.mousePosition - previousPosition;
            previousPosition = Input.mousePosition;
            // Divides by the screen-width factor so that drag speed does not depend on resolution.
            deltaPosition /= mouseDeltaMultiplier;

            depthMeter.SetOffset(Vector3.Distance(rodObject.transform.position, fishingPosition));

            // Kinematic during the drag so that physics does not fight the direct position writes.
            this.fishingRod.isKinematic = true;

            Vector3 p = Vector3.zero;
            p.x += deltaPosition.x * MOVEMENT_SPEED_X;
            p.y += deltaPosition.y * MOVEMENT_SPEED_Y;
            p.z += deltaPosition.y * MOVEMENT_SPEED_Y;

            // The same drag also bends the rod: an offset of (0.1, 0.1, 0.1) pushes a force of (2,
            // 2, 2).
            rodMovement.AddMovementForce(p * BENDING_FACTOR);

            if (OnRodMove != null)
                OnRodMove.Invoke(p);

            fishingRod.transform.position += p;

            // Keeps the rod at or above MOVEMENT_LIMIT_Y (2).
            fishingRod.transform.position = new Vector3(
                fishingRod.transform.position.x,
                Mathf.Clamp(fishingRod.transform.position.y, MOVEMENT_LIMIT_Y, float.MaxValue),
                fishingRod.transform.position.z);

            fishingRod.transform.Rotate(-deltaPosition.y * ROTATION_SPEED_Y, deltaPosition.x * ROTATION_SPEED_X, 0f);

            // Clamps the local rotation quaternion components (x to [-1, 0], y to ±0.5, z to
            // ±0.4), keeps w, and assigns the result as the rotation.
            fishingRod.transform.rotation = new Quaternion(
                Mathf.Clamp(fishingRod.transform.localRotation.x, -1f, 0f),
                Mathf.Clamp(fishingRod.transform.localRotation.y, -0.5f, 0.5f),
                Mathf.Clamp(fishingRod.transform.localRotation.z, -0.4f, 0.4f),
                fishingRod.transform.localRotation.w);

            // A fast drag stirs the water: a 4-pixel delta with 50% slush gives 4 × 0.6 = 2.4,
            // which is above 2, so a ripple is emitted. More slush damps ripples.
            if (deltaPosition.magnitude * (1.1f - slush.SlushPercent) > 2f) ripples.Emit(lineController.lineMiddle.transform.position, .5f);
        }
        else
        {
            // Once released, physics and FixedUpdate's spring take over, and the rotation eases
            // back to defaultRodRotation at rate 30 × deltaTime.
            this.fishingRod.isKinematic = false;
            fishingRod.transform.rotation = Quaternion.Lerp(fishingRod.transform.rotation, defaultRodRotation, 30f * Time.deltaTime);
        }

        if (mouseJustUp)
        {
            if (this.fishingRodComponent && this.fishingRodComponent.highlight)
                this.fishingRodComponent.highlight.enabled = true;

            this.moving = false;
            // start − end, so an upward drag gives a negative y. On a 1080-tall screen, dragging
            // up 500 px gives −0.463, which is below −0.4, so the rod is pulled up.
            Vector3 mouseEnd = mouseStart - Input.mousePosition;

            bool pullUp = (mouseEnd.y / Screen.height) < -0.4f;
            // In toggle mode, pulling up depends on where the button is released instead: above
            // 1080 − 1080 / 5.75 ≈ 892 px on a 1080-tall screen.
            if (Configure.Instance.RodMoveToggle)
                pullUp = Input.mousePosition.y > Screen.height - Screen.height / 5.75f;

            if (pullUp)
            {
                this.playerLogic.PullUp();
                mouseStart = Vector3.zero;
            }
            else
            {
                // Any other release gives a flick whose strength follows the vertical drag: 270 px
                // on a 1080 screen gives 270 / 1080 × 20 = 5.
                StartCoroutine(ReleaseEffect(Mathf.Abs(mouseEnd.y) / Screen.height * BENDING_FACTOR));
            }
        }
    }

    private IEnumerator ReleaseEffect(float amount)
    {
        // The down force lands 0.1 s after release.
        yield return new WaitForSeconds(0.1f);
        rodMovement.AddDownForce(amount);
    }

    private void UpdateRodDownVR()
    {
        // previousRodPosition is zero before the first VR frame, so no force or move event is
        // produced until there is a real previous position.
        if(previousRodPosition != Vector3.zero)
        {
            // VR bending force is 2.5 times the controller's movement since the last frame.
            rodMovement.AddMovementForce((fishingRod.transform.position - previousRodPosition) * 2.5f);
            if (OnRodMove != null)
                OnRodMove.Invoke(fishingRod.transform.position - previousRodPosition);
        }

        float magnitude = Vector3.Distance(previousRodPosition, fishingRod.transform.position) * (1f - slush.SlushPercent);

        if (magnitude > 0.001f) ripples.Emit(lineController.lineMiddle.transform.position, magnitude * 10f);
        previousRodPosition = fishingRod.transform.position;
    }

    /// <summary>
    /// Phone tilt steering for the lowered rod. It also treats a sharp jolt as a pull up.
    /// </summary>
    private void UpdateRodDown_Accelerometer()
    {
        this.fishingRod.isKinematic = true;
        this.moving = true;
        float magnitude = 0;

        // Worked case: raw (0.1, −0.5, −0.8) has magnitude ≈ 0.949. y + 0.5 = 0, then ×3 gives
        // (0.3, 0, −2.4). x stays 0.3 and y becomes clamp(−0 × 0.5) = 0.
        acceleration = Input.acceleration * 1f;
        magnitude = acceleration.magnitude;
        acceleration.y += 0.5f;
        acceleration *= 3f;
        acceleration.x = Mathf.Clamp(acceleration.x, -1f, 1f);
        acceleration.y = Mathf.Clamp(-acceleration.y * 0.5f, -0.5f, 0.8f);

        // A change in magnitude of more than 1 between frames, such as from 1.0 to 2.2, is a jerk:
        // it resets the smoothing and pulls up.
        float change = Mathf.Abs(magnitude - prevMag);

        if (change > 1f)
        {
            prevMag = 1f;
            cumulAcceleration = Vector3.zero;
            playerLogic.PullUp();
            return;
        }
        prevMag = magnitude;

        // z is overwritten from y, so the raw z reading does not reach the rod.
        acceleration.z = -acceleration.y;

        // Eases toward the new tilt at rate 6 × deltaTime, which removes jitter.
        cumulAcceleration = Vector3.Lerp(cumulAcceleration, acceleration, Time.deltaTime * 6f);

        Vector3 target = targetPosition + cumulAcceleration * 5f;

        // The depth offset shows 10 × (y + 0.5x), so a tilt of x = 0.4, y = 0.2 gives 4.
        depthMeter.SetOffset(10f * (cumulAcceleration.y + cumulAcceleration.x * 0.5f));
        rodMovement.AddMovementForce((target - this.fishingRod.transform.position) * 2.5f);

        Vector3 pos = this.fishingRod.transform.position;
        Vector3 targetHit = Vector3.zero;

        // The rod eases toward targetPosition plus the scaled tilt on each axis at rate 5 ×
        // deltaTime, with z pulled back a further 0.5.
        targetHit.x = Mathf.Lerp(fishingRod.transform.position.x, targetPosition.x + cumulAcceleration.x * 5f, Time.deltaTime * 5f);
        targetHit.y = Mathf.Lerp(fishingRod.transform.position.y, targetPosition.y + cumulAcceleration.y * 3f, Time.deltaTime * 5f);
        targetHit.z = Mathf.Lerp(fishingRod.transform.position.z, targetPosition.z + cumulAcceleration.z * 2f - 0.5f, Time.deltaTime * 5f);

        this.fishingRod.transform.position = targetHit;
        if (OnRodMove != null)
            OnRodMove.Invoke(fishingRod.transform.position - pos);

        Vector3 dir = Vector3.zero;
        dir.y = -acceleration.z;
        dir.x = acceleration.x;
        dir.z = 1f;

        // Turns the rod gradually from its current forward toward the tilt direction, then clamps
        // the rotation as in drag mode.
        dir = Vector3.Lerp(fishingRod.transform.position + fishingRod.transform.forward, fishingRod.transform.position + dir, 5f * Time.deltaTime);

        this.fishingRod.transform.LookAt(dir);

        fishingRod.transform.rotation = new Quaternion(
        Mathf.Clamp(fishingRod.transform.localRotation.x, -1f, 0f),
        Mathf.Clamp(fishingRod.transform.localRotation.y, -0.5f, 0.5f),
        Mathf.Clamp(fishingRod.transform.localRotation.z, -0.4f, 0.4f),
        fishingRod.transform.localRotation.w);

        // Ripples appear only while the smoothed tilt lags behind the raw tilt by enough to beat
        // the decay of 0.1 per second.
        rippleThreshold += (cumulAcceleration - acceleration).magnitude * Time.deltaTime;
        rippleThreshold -= Time.deltaTime * 0.1f;
        if (rippleThreshold > MOVEMENT_SPEED_X)
        {
            rippleThreshold = 0;
            ripples.Emit(lineController.lineMiddle.transform.position, .5f);
        }
    }

    /// <summary>
    /// With the accelerometer, a strong forward jolt (z &gt; 1.2) while the rod is Up puts it down.
    /// </summary>
    private void UpdateRodUp()
    {
        if (!Configure.Instance.Accelerometer)
            return;

        float z = Input.acceleration.z;

        if (z > 1.2f)
        {
            this.PutDown();
        }
    }

    /// <summary>
    /// Adds a single down force to the rod, 3 by default.
    /// </summary>
    public void PullRod(float value = 3f)
    {
        rodMovement.AddDownForce(value);
    }

    public void StartScrollUp()
    {
        scrollingUp = true;
    }
	
    public void StopScrollUp()
    {
        scrollingUp = false;
    }

    public void StartScrollDown()
	{
        scrollingDown = true;
    }

    public void StopScrollDown()
    {
        scrollingDown = false;
    }

    /// <summary>
    /// Converts the drag delta from screen pixels to canvas reference units: 10 px on a 2160-tall
    /// screen with a 1080 reference gives 5.
    /// </summary>
    public void DragDepthIndicator(BaseEventData dragData)
    {
        if (playerLogic.fishFighting)
            return;

        if (!canvasScaler)
            canvasScaler = fishingUI.GetComponent<CanvasScaler>();

        PointerEventData eventData = (PointerEventData)dragData;

        float value = eventData.delta.y * canvasScaler.referenceResolution.y / Screen.height;
        // A zero drag delta means a scroll wheel event, which is scaled the same way and then
        // tripled. A real drag marks dragging so that the release click is ignored.
        if (value == 0f)
            value = eventData.scrollDelta.y * canvasScaler.referenceResolution.y / Screen.height * 3f;
        else dragging = true;
        float hookDepth = depthMeter.MoveTargetDepth(value);
        rodMovement.SetDepth(hookDepth);
        playerLogic.HookDepth = hookDepth;
    }
    /// <summary>
    /// Clears the drag flag so that a plain click can count.
    /// </summary>
    public void MouseDown_DepthIndicator(BaseEventData click)
    {
        dragging = false;
    }
    public void ClickDepthIndicator(BaseEventData dragData)
    {
        if (playerLogic.fishFighting)
            return;

        // Consumes the click that ends a drag.
        if (dragging)
        {
            dragging = false;
            return;
        }

        if (!canvasScaler)
            canvasScaler = fishingUI.GetComponent<CanvasScaler>();

        PointerEventData eventData = (PointerEventData)dragData;

        float hookDepth = depthMeter.ClickTargetDepth(eventData.position.y, (canvasScaler.referenceResolution.y / Screen.height));

        rodMovement.SetDepth(hookDepth);
        playerLogic.HookDepth = hookDepth;
    }

	/// <summary>
	/// Used for wheel or reel input. Depth changes are blocked while fighting a fish.
	/// </summary>
	public void MoveDepthIndicator(float amount)
	{
        if (playerLogic.fishFighting)
            return;

        // The step is scaled by −revolutionsPerSecond and then by mouseScrollSpeed: 1 × −2 × 0.5 =
        // −1.
        amount *= -rodMovement.revolutionsPerSecond;

        float prev = playerLogic.HookDepth;

        float hookDepth = depthMeter.MoveTargetDepth(amount * mouseScrollSpeed);
        // The meter target moves in any rod state, but the hook and reel follow only when the rod
        // is Down. The reel clip plays only if the depth actually changed.
        if(playerLogic.MyRodState == FISHING_ROD.Down)
        {
            playerLogic.HookDepth = hookDepth;
            rodMovement.SetDepth(hookDepth);

            if(prev - hookDepth != 0)
                rodMovement.PlayClip();
        }
	}

	/// <summary>
	/// Called every frame from Update while a depth button is held, with ±buttonsScrollSpeed ×
	/// deltaTime.
	/// </summary>
	public void FastMoveDepthIndicator(float amount)
	{
        if (playerLogic.fishFighting)
            return;

        if(playerLogic.MyRodState == FISHING_ROD.Down)
        {
			// playerLogic.MoveHook returns the value that the meter then shows as its target.
			depthMeter.SetTargetDepth(playerLogic.MoveHook(amount));
            rodMovement.SetDepth(playerLogic.HookDepth);
        }
	}

    /// <summary>
    /// Damped spring that pulls the desktop rod toward targetPosition unless it is being dragged.
    /// In VR the controller holds the rod instead.
    /// </summary>
    private void FixedUpdate()
    {
        if (moving || Configure.Instance.VR)
            return;

        Vector3 dif = targetPosition - fishingRod.transform.position;

        float springConst = 10000f;
        float damperConst = 1000f;

        // Force = (10000 × offset − 1000 × velocity) × smoothDeltaTime. An offset of 0.5 up at
        // rest with a 0.02 step gives a force of 100 up.
        fishingRod.AddForce((springConst * dif - damperConst * fishingRod.velocity) * Time.smoothDeltaTime);
    }

    /// <summary>
    /// Re-entry path for a scene that already ran Start. It repeats the per-visit setup and drills
    /// the hole again.
    /// </summary>
    public void EnterScene()
    {
        SetFishingHutInterior(playerLogic.player.IsInHut);

        GetAudioListener();

		SetRodState(FISHING_ROD.InTransition);
		drillingParticles.SetActive(false);
        
		if(FishingScene.onEnterScene != null)
			FishingScene.onEnterScene();

        // Normalised time 1 jumps straight to the end of the Hide animation.
        HideTutorial(1f);

        inFishing = true;

        sceneCamera.SetActive(true);
        fishingUI.SetActive(true);

        slush.ResetSlush();
        depthMeter.SetDepths();

		StartCoroutine(PlayDrillAnimation());

        if (Configure.Instance.VR)
        {
            SteamVR_Render.instance.SetExternalCamera(cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>());

            SteamVR_ControllerManager cm = cameraRig.GetComponent<SteamVR_ControllerManager>();
            // Without a controller manager, the rest of the VR setup is skipped.
            if (!cm) return;
            cm.left.SetActive(true);
            cm.right.SetActive(true);

            RotateCameraRig();
        }
    }

	/// <summary>
	/// Shows or hides the hut interior and moves the accessories to the matching spot. In VR it
	/// also sets the rig height to 2.9 in a hut and 1.2 outside.
	/// </summary>
	private void SetFishingHutInterior(bool inHut)
	{
		hutInterior.SetActive(inHut);
		
        if(inHut)
        {
            this.accessories.transform.localPosition = accessoriesInHut;
        }
        else
        {
            /// Tehhään targetinä sceneCamera, koska liian monessa scriptissä se on linkitetty suoraan kameran alle. Muutettava joskus.
            if (!Configure.Instance.VR)
                SnowingController.Instance.SetCameraTransform(this.sceneCamera.transform, true);

            this.accessories.transform.localPosition = accessoriesNoHut;
        }

        if(Configure.Instance.VR)
            cameraRig.transform.position = new Vector3(cameraRig.transform.position.x, inHut ? 2.9f : 1.2f, cameraRig.transform.position.z);
    }

    /// <summary>
    /// Shows the ice model for the current hole and picks the matching line rim radius.
    /// </summary>
    private void HoleSetup()
    {
        // With no local hole, size 3 is shown with radius index 2. Otherwise HoleSize counts from
        // 1, so size 2 uses iceRimRadiuses[1].
        if(Configure.Instance.CurrentLevel.LocalPlayer.MyHole == null)
        {
            holeObject = iceModels.ShowIce(3);
            lineController.iceRimRadius = lineController.iceRimRadiuses[2];
        }
        else
        {
            int size = playerLogic.HoleSize;

            lineController.iceRimRadius = lineController.iceRimRadiuses[size - 1];

            holeObject = iceModels.ShowIce(size);
        }
        holeCork.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The drilling sequence: it lowers the drill while the hole opens, then plays pump and end
    /// animations. Only then are the accessories shown and the view zoomed to the jig.
    /// </summary>
    IEnumerator PlayDrillAnimation()
    {
        HideVRRod();

        if (Configure.Instance.VR && Configure.Instance.ManualDrilling)
            vrController.transform.parent.GetComponentFromChildrenRecursive<VRControllerFishingRight>().HideUI();

        drillObject.GetComponent<FishingSceneDrills>().tooltip.SetActive(false);

        InDrillAnimation = true;
        HoleDrilled = playerLogic.drillingOldHole;

        lineController.Hide();

        if (!iceModels.gameObject.activeSelf)
            iceModels.gameObject.SetActive(true);

        HoleSetup();

        accessories.SetActive(Configure.Instance.VR);

        fishingCamera.overrideMovement = true;
        int ice = (int)Configure.Instance.CurrentLevel.iceThickness;
        // Seconds for automatic drilling. Ice thickness 2 and DrillWidth 1.5 give 1.5 × 4 + 2 ×
        // 1.5 = 9 s.
        float drillTime = 1.5f * (2 + ice) + 2 * playerLogic.player.drill.DrillWidth;

        float relativeTime = 0;

        drillObjectStart = Vector3.up * 3;
        holeObjectStart = Vector3.down * iceModels.slushStartDepth;
        holeObjectEnd = Vector3.zero;
        // The drill sinks by ice × 6, but by at least 3. Ice 0 ends at height 0, and ice 2 ends at
        // 3 − 12 = −9.
        drillObjectEnd = drillObjectStart - Vector3.up * Mathf.Clamp(ice * 6, 3f, 999f);

        drillObject.transform.rotation = Quaternion.identity;
        drillObject.transform.localPosition = drillObjectStart;
        holeObject.transform.localPosition = holeObjectStart;
        holeObject.transform.localScale = Vector3.one * iceModels.slushStartScale;
        drillingParticles.SetActive(true);

        AudioSource drillSound = drillObject.GetComponent<AudioSource>();
        drillSound.volume = 1;
        drillSound.Play();

        // An old hole starts at 0.99999, so the loop runs about one frame and snaps everything to
        // the drilled pose.
        if (playerLogic.drillingOldHole)
            relativeTime = 0.99999f;

        var particles = drillingParticles.GetComponentsInChildren<ParticleSystem>();

        bool showParticles = false;

        // With manual drilling on a new hole, the sound is muted and the particles are off until
        // the handle is turned.
        if (Configure.Instance.ManualDrilling)
        {
            if (!playerLogic.drillingOldHole)
                drillSound.volume = 0;

            for (int i = 0; i < particles.Length; ++i)
            {
                var emission = particles[i].emission;
                emission.enabled = false;
            }
        }

        while (relativeTime < 1)
        {
            slush.ResetSlush();

            if (Configure.Instance.ManualDrilling && !playerLogic.drillingOldHole)
            {
                if (!handle1 || lowerHandleRotation == 0)
                {
                    drillSound.volume = Mathf.Lerp(drillSound.volume, 0, Time.deltaTime * 6);
                }
                Vector3 dirToController = lowerHandleTarget - drillObject.transform.position;
                int drillingAmount = 0;
                if (lowerHandleRotation > 0.075f)
                    drillingAmount = 1;

                // Progress advances only while handle1 is set and the handle turns faster than
                // 0.075. At rotation 0.2 and drillTime 9, the rate is 1.5 × 0.2 / 9 ≈ 0.033 per
                // second, about 30 s to finish. The volume heads toward clamp01(4 × 0.2) = 0.8.
                if (drillingAmount > 0 && handle1 && lowerHandleRotation > 0)
                {
                    if (lowerHandleRotation > 0.075f)
                    {
                        drillSound.volume = Mathf.Lerp(drillSound.volume, Mathf.Clamp01(4f * lowerHandleRotation), Time.deltaTime * 6);
                        relativeTime = Mathf.Clamp01(relativeTime + 1.5f * lowerHandleRotation * Time.deltaTime / drillTime);
                    }
                    Vector3 lookAt = drillObject.transform.position + dirToController;
                    lookAt.y = drillObject.transform.position.y;
                    dirToController.y = drillObject.transform.position.y;
                    lookAt = Vector3.Lerp(drillObject.transform.position + drillObject.transform.forward, lookAt, 8 * Time.deltaTime);

                    // Particles switch on at the first effective turn and off again when turning
                    // stops.
                    if(!showParticles && lowerHandleRotation > 0.075f)
                    {
                        showParticles = true;
                        for (int i = 0; i < particles.Length; ++i)
                        {
                            var emission = particles[i].emission;
                            emission.enabled = true;
                        }
                    }
                }
                else if(showParticles)
                {
                    showParticles = false;
                    for (int i = 0; i < particles.Length; ++i)
                    {
                        var emission = particles[i].emission;
                        emission.enabled = false;
                    }
                }
            }
            else
            {
                // Automatic drilling completes in drillTime seconds.
                relativeTime = Mathf.Clamp01(relativeTime + Time.deltaTime / drillTime);
            }
            // Total spin is (int)drillTime × 1080 degrees over the whole run: 9720 degrees, or 27
            // turns, for drillTime 9.
            drillObject.transform.localEulerAngles = Vector3.up * (int)drillTime * 360 * 3 * relativeTime;

            drillObject.transform.localPosition = Vector3.Lerp(drillObjectStart, drillObjectEnd, relativeTime);
            holeObject.transform.localPosition = Vector3.Lerp(holeObjectStart, holeObjectEnd, relativeTime);
            // The cork sinks 10 units as the hole opens, and the hole scales from slushStartScale
            // to 1.
            holeCork.transform.localPosition = Vector3.Lerp(holeObjectEnd, Vector3.down * 10f, relativeTime);
            holeObject.transform.localScale = Vector3.one * Mathf.Lerp(iceModels.slushStartScale, 1, relativeTime);
            yield return null;
        }

        if (Configure.Instance.VR && Configure.Instance.ManualDrilling)
            vrController.transform.parent.GetComponentFromChildrenRecursive<VRControllerFishingRight>().ShowUI();

        drillSound.Stop();
        drillingParticles.SetActive(false);
        Animation drillObjectAnimation = drillObject.transform.parent.GetComponent<Animation>();
        if (!drillObjectAnimation)
            drillObjectAnimation = drillObject.GetComponent<Animation>();

        // The finishing clip replaces the drilling clip. The drilling clip is restored later at
        // volume 0.
        HoleDrilled = true;
        drillObjectAnimation.Play("FPS_Drilling_pump");
        AudioClipInfo info = SoundTable.GetClip("drill_finish");
        AudioClip drillingClip = drillSound.clip;
        drillSound.clip = info.clip;
        drillSound.volume = info.volume;
        drillSound.Play();

        while (drillObjectAnimation.isPlaying)
            yield return null;

        relativeTime = 0;
        // Brings the drill back to its local origin over 0.5 s.
        while (relativeTime < 1)
        {
            relativeTime = Mathf.Clamp01(relativeTime + Time.deltaTime * 2);
            drillObject.transform.localPosition = Vector3.Lerp(drillObjectEnd, Vector3.zero, relativeTime);
            yield return null;
        }
        drillSound.clip = drillingClip;
        drillSound.volume = 0;
        drillSound.Play();

        if (playerLogic.player.IsInHut)
            drillObjectAnimation.Play("FPS_Drilling_end_hut");
        else drillObjectAnimation.Play("FPS_Drilling_end");
        // Desktop only: the camera follows a point 2 units below the drill while the end animation
        // plays.
        while (drillObjectAnimation.isPlaying && !Configure.Instance.VR)
        {
            fishingCamera.SetLookPos(drillObject.transform.position - Vector3.up * 2);
            yield return null;
        }
        accessories.SetActive(true);
        lineController.ZoomToJig(.5f);
        if (!Configure.Instance.VR)
        {
            fishingCamera.EnableLookaround();
            fishingCamera.LookAtMaxPoint();
        }
        else
        {
            // VR waits 1.7 s more before showing the drill tooltip and the rod.
            yield return new WaitForSeconds(1.7f);

            drillObject.GetComponent<FishingSceneDrills>().tooltip.SetActive(true);
            StartCoroutine(ShowVRRod(0));
        }
        
        // Both flags are reset once the whole sequence has finished.
        HoleDrilled = false;
        InDrillAnimation = false;
    }

	/// <summary>
	/// Ignored while drilling. With the rod Up, pullupTime is zeroed, and PullUp does not recompute
	/// it in that state, so leaving is immediate.
	/// </summary>
	public void LeaveScene()
	{
        if (InDrillAnimation)
            return;

		if(playerLogic.MyRodState == FISHING_ROD.Up)
		{
			pullupTime = 0;
			PullUp(true);
		}
		else if(playerLogic.MyRodState == FISHING_ROD.Down)
        {
            // In VR the player must raise the jig themselves, so only a hint is shown. Desktop
            // pulls up automatically with a ripple.
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show("#TUTORIAL_PULL_JIG_UP", 2, 0);
            }
            else
            {
                ripples.DelayedEmit(water.transform.position, 0.2f, 0.8f);
                PullUp(true);
            }
        }
	}

    /// <summary>
    /// Same rules as LeaveScene, but returns whether leaving started. It returns false while
    /// drilling, for a lowered rod in VR, and in the InTransition or Disabled states.
    /// </summary>
    public bool LeaveSceneFromDrill()
    {
        if (InDrillAnimation)
        {
            if (Configure.Instance.VR)
                VRTutorial.Instance.Show("#TUTORIAL_WAIT_DRILLING_END", 2, 0);
            return false;
        }

        if (playerLogic.MyRodState == FISHING_ROD.Up)
        {
            pullupTime = 0;
            PullUp(true);
            return true;
        }
        else if (playerLogic.MyRodState == FISHING_ROD.Down)
        {
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show("#TUTORIAL_PULL_JIG_UP", 2, 0);
                return false;
            }
            else
            {
                ripples.DelayedEmit(water.transform.position, 0.2f, 0.8f);
                PullUp(true);
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Tears down the visit: events, player logic, camera and UI, ragdolls, and the VR controllers.
	/// The rod state is set to Up for the next entry.
	/// </summary>
	public void ExitScene()
	{
        HideTutorial();

        inFishing = false;

        if (FishingScene.onExitScene != null)
            FishingScene.onExitScene();

		playerLogic.OnExitScene();
        HideScene();

        // Walks the list in reverse while destroying, then clears it.
        for (int i = ragdolls.Count - 1; i >= 0; i--)
            GameObject.Destroy(ragdolls[i]);
		
        ragdolls.Clear();

		SetRodState(FISHING_ROD.Up);
        if (Configure.Instance.VR)
        {
            SteamVR_ControllerManager cm = cameraRig.GetComponent<SteamVR_ControllerManager>();
            if (!cm) return;
            cm.left.SetActive(false);
            cm.right.SetActive(false);
        }
    }

    public void HideScene()
    {
        sceneCamera.SetActive(false);
        fishingUI.SetActive(false);
	}

	/// <summary>
	/// A bite tugs the rod only while it is Down or InTransition.
	/// </summary>
	public void Eat(float strength)
	{
        if (playerLogic.MyRodState != FISHING_ROD.Down && playerLogic.MyRodState != FISHING_ROD.InTransition)
            return;
        
        StartCoroutine(PullRodDown(strength));
        ripples.Emit(water.transform.position, 0.3f);
	}

    /// <summary>
    /// Applies a bite force that fades linearly to zero over fishBiteTime seconds.
    /// </summary>
    IEnumerator PullRodDown(float pullStrength)
    {
        float timer = 0f;
        float downForce = pullStrength;
        float lastVibration = 0;

        // With fishBiteTime zero, the loop would divide by zero, so one impulse is applied
        // instead.
        if (fishBiteTime == 0) {
            this.rodMovement.AddDownForce(pullStrength);
            yield break;
        }

        while (timer < 1f)
        {
            // Offline, the bite stops if the fish timer falls below FISH_EAT_LIMIT.
            if (!Configure.Instance.IsOnline && playerLogic.FishTimer < PlayerFishingLogic.FISH_EAT_LIMIT)
                yield break;
            if (Configure.Instance.VR && lastVibration < Time.time)
            {
                lastVibration = Time.time + Random.value * 0.4f + 0.1f;
                // VR pulses come every 0.1–0.5 s and weaken with rod stiffness: a rodStifness of
                // 0.4 gives 1 − 0.49 = 0.51.
                float stifnessMultiplier = 1 - Mathf.Clamp01(Mathf.Pow(1.75f * rodMovement.rodStifness, 2));
                vrController.TriggerPulse(1, 0.1f, 0.1f, pullStrength * 0.1f * stifnessMultiplier);
            }
            this.rodMovement.AddDownForce(downForce);

            // The force is updated after it is applied, so the first frame uses full strength.
            // With 0.5 s and strength 10, the force is about 5 after 0.25 s.
            downForce = pullStrength - pullStrength * timer;
            timer += Time.deltaTime * ( 1 / fishBiteTime);

            yield return null;
        }
    }

    /// <summary>
    /// Toggles between putting the rod down and pulling it up. It does nothing while the equipment
    /// panel is displayed.
    /// </summary>
    public void OnChangeState()
    {
        if (EquipmentPanel.PanelDisplaying)
            return;
        // Clearing mouseDown keeps toggle mode from carrying a held state into the new rod state.
        mouseDown = false;
        if (playerLogic.MyRodState == FISHING_ROD.Up)
            PutDown();
        else if (playerLogic.MyRodState == FISHING_ROD.Down)
            playerLogic.PullUp();
    }

	/// <summary>
	/// Starts lowering: the rod stays InTransition until PutDownComplete sets Down and the fishing
	/// pose.
	/// </summary>
	public void PutDown()
	{
        SetRodState(FISHING_ROD.InTransition);

        AudioClipInfo splashEffect = SoundTable.GetClip("jig_splash");
        audioSource.clip = splashEffect.clip;
        audioSource.volume = splashEffect.volume;
		audioSource.PlayDelayed(0.3f);

        // The meter computes the new target from reel speed. The same target is passed to the
        // player logic, the meter display and the reel.
        float newTarget = depthMeter.PutDown(rodMovement.MetersPerSecond);
		playerLogic.PutDown(rodMovement.MetersPerSecond, newTarget);
		lineController.PutDown();
        JigControls.PutDown();
		ripples.DelayedEmit(water.transform.position, 0.3f, 0.8f);

		depthMeter.SetTargetDepth(newTarget);
		rodMovement.SetDepth(newTarget);

        if (!Configure.Instance.VR)
		    fishingCamera.LookAtMinPoint();
	}

	public void PutDownComplete()
    {
        targetPosition = fishingPosition;
        SetRodState(FISHING_ROD.Down);
    }

	/// <summary>
	/// Starts reeling in and returns the duration in seconds, which GotFish passes on.
	/// </summary>
	public float PullUp(bool quitScene = false)
	{
        if (!Configure.Instance.VR)
            fishingRod.isKinematic = false;
        moving = false;

		// Duration = hook depth / reel speed, clamped to 1–999 s: 12 m at 2 m/s gives 6 s. A rod
		// that is already Up keeps the previous value.
		if(playerLogic.MyRodState != FISHING_ROD.Up)
            pullupTime = Mathf.Clamp(playerLogic.clientHookDepth / rodMovement.MetersPerSecond, 1f, 999);

		// A hanging fish slows reeling: size 1000 multiplies the time by 1.5, so 6 s becomes 9 s.
		if(fish && !quitScene)
			pullupTime *= 1 + playerLogic.player.LastCaughtFish.Size / 2000f;

        // With the Pirated flag, the time is multiplied by max(1, (caught / 3)^4): 6 fish give 16.
        if (Configure.Instance.Pirated)
            pullupTime *= Mathf.Clamp(Mathf.Pow(playerLogic.player.CaughtFishAmount / 3f, 4), 1, float.MaxValue);

		SetRodState(FISHING_ROD.InTransition);

        depthMeter.PullUp(pullupTime);

        if (!Configure.Instance.VR)
            fishingCamera.LookAtMaxPoint();

        // Quitting tells the player logic to leave and reels without a fish size.
        if(quitScene)
        {
            playerLogic.LeaveScene();
            lineController.PullUp(fish, quitScene, pullupTime, 0);
        }
        else
        {
			lineController.PullUp(fish, false, pullupTime, playerLogic.player.LastCaughtFish.Size);
        }
        rodMovement.PullUp();
		JigControls.PullUp(quitScene);

		this.targetPosition = this.upPosition;

		// Raises the rest pose by the fish's vertical scale so that the fish clears the hole.
		if(fish != null)
        {
            this.targetPosition += Vector3.up * fish.transform.localScale.y;
        }

        return pullupTime;
	}

    /// <summary>
    /// Desktop only: once the fish rises above the hole centre, shows the catch panel and schedules
    /// RemoveFish 3 s later.
    /// </summary>
    IEnumerator WaitForFish(string fishName, float size)
    {
        if(fish != null && !Configure.Instance.VR)
        {
            while(fish.transform.position.y < lineController.HoleCenter.y)
            {
                yield return null;
            }

            // Invoke calls RemoveFish by name.
            this.Invoke("RemoveFish", 3);
            catchAFish.Display(fishName, size, 0);
        }
    }

    public bool IsBusy { get; protected set; }

    /// <summary>
    /// Marks the scene busy and moves the line away for a gear swap. ZoomedToJig clears IsBusy.
    /// </summary>
    public IEnumerator GearChangeCoroutine(float timeToChange)
    {
        IsBusy = true;
        SetRodState(FISHING_ROD.InTransition);

        yield return initGearChangeWait;

        lineController.MoveOffScreen();

        // The zoom back starts 2.5 s before the change time runs out, counted after the initial
        // 0.4 s: for 5 s it starts 2.9 s later.
        yield return new WaitForSeconds(timeToChange - 2.5f);
        
        lineController.ZoomToJig(2.2f);
    }

    /// <summary>
    /// Ends a busy period: restores jig physics and, on desktop, the default rod rotation, then
    /// sets the rod Up.
    /// </summary>
    public void ZoomedToJig()
    {
        this.JigControls.jig.GetComponent<Jig>().SetKinematic(false);
        if(!Configure.Instance.VR)
            this.fishingRod.transform.rotation = defaultRodRotation;
        IsBusy = false;
        SetRodState(FISHING_ROD.Up);
    }

    public void RefreshBait()
    {
        this.JigControls.RefreshBait();
    }

    public void Struggle(int pullUpResult)
    {
        StartCoroutine(Struggling(pullUpResult));
    }

    /// <summary>
    /// The fish fights for about 1 s: heavy down force, the rod target rises 75 units per second,
    /// and the hook depth shows 0. Then the line is pulled up and a message shown.
    /// </summary>
    IEnumerator Struggling(int pullUpResult)
	{
		float timer = 0f;
		while(timer < 1f)
		{
            timer += Time.deltaTime;
			this.rodMovement.AddDownForce(50f);
            this.targetPosition = this.fishingRod.transform.position + (Vector3.up * 75f) * Time.deltaTime;
            if(!Configure.Instance.VR)
                this.fishingRod.transform.position = Vector3.Lerp(this.fishingRod.transform.position, this.targetPosition, Time.deltaTime * 5f);
            depthMeter.OverrideHookDepth(0);
            yield return null;
		}

		string message = "#FISH_GOT_AWAY";

        PullUp(false);

        // When the hole is too small, the message changes and waits until the line end is above y
        // = 0.
        if(pullUpResult == PlayerFishingLogic.HOLE_TOO_SMALL)
        {
			message = "#HOLE_TOO_SMALL";
            while(lineController.lineEnd.transform.position.y < 0f)
            {
                yield return null;
            }
        }

        // Releases the depth override that the loop above held at 0.
        depthMeter.overrideHookDepth = false;
        InfoPopupHandler.DisplayInfoMessage(Translate.String(message), 2.5f, 0f);
    }

    public void FishGotAway()
    {
        // Cleared before PullUp, so no fish time factor or raised pose is applied.
        this.fish = null;
        PullUp(false);
        StartCoroutine(FishGotAwayMessage());
    }

    IEnumerator FishGotAwayMessage()
    {
        // The message waits until the line end rises above y = 0.
        while (lineController.lineEnd.transform.position.y < 0f)
        {
            yield return null;
        }
        InfoPopupHandler.DisplayInfoMessage(Translate.String("#LINE_WAS_TOO_LOOSE"), 2.5f, 0f);
    }

    public void LineBroke()
    {
        // The jig is hidden and the fish dropped before reeling in the empty line.
        JigControls.jig.SetActive(false);
        this.fish = null;
		PullUp(false);
		StartCoroutine(ReplaceBrokenLine());
    }

    IEnumerator ReplaceBrokenLine()
    {
        while (lineController.lineEnd.transform.position.y < 0f)
		{
			yield return null;
		}

        if (Configure.Instance.VR)
            VRTutorial.Instance.Show("#LINE_BROKE", 2, 0);
        else InfoPopupHandler.DisplayInfoMessage(Translate.String("#LINE_BROKE"), 2.5f, 0f);

        // Waits for the rod to be Up before rebuilding the jig from the equipped type and index.
        // It checks again before showing the jig.
        while (playerLogic.MyRodState != FISHING_ROD.Up)
            yield return null;

        JigControls.SetJig(ItemManager.Instance.GetItem(playerLogic.equippedJigType, playerLogic.equippedJigIndex));

        while (playerLogic.MyRodState != FISHING_ROD.Up)
            yield return null;

        JigControls.jig.SetActive(true);
    }

	public float GotFish(CaughtFish caughtFish)
    {
        // With the Pirated flag, the chance rises with the catch count (15 fish give 20%). The
        // hook then brings up a "fish_fox" object and the method returns 10.
        if (Configure.Instance.Pirated && Random.value < playerLogic.player.CaughtFishAmount / 75f)
        {
            GotStuff("fish_fox");
            return 10;
        }

        previousCaughtFish = caughtFish;

        Fish[] fishArray = Configure.Instance.CurrentLevel.FishArray;
        int i = 0;

        // After the loop, i indexes the level fish that matched. WaitForFish later reads
        // fishArray[i] for the name.
        for (; i < fishArray.Length; i++)
        {
            if (caughtFish.Type == fishArray[i].FishType)
            {
                fish = Instantiate(Resources.Load("Prefabs/Fish/" + fishArray[i].FishType.ToString())) as GameObject;
                break;
            }
        }

        // No match: logs the error and returns 0 without reeling.
        if (fish == null)
        {
            Debug.LogError(" - Cannot find fish of type " + caughtFish.Type);
            return 0f;
        }
		
        float scale = caughtFish.Scale;

        // Fish look 25% larger in VR.
        if (Configure.Instance.VR)
            scale *= 1.25f;

        fish.transform.localScale = new Vector3(scale, scale, scale);
        fish.transform.parent = JigControls.HookRigidbody.transform;
        // Very heavy fish (Size above 4000) have their animation stopped.
        if (caughtFish.Size > animationWeightLimit)
        {
            fish.GetComponent<Animation>().Stop();
        }

        // The fish is parented to the hook at its origin and held by a fixed joint, so it swings
        // with the hook.
        Rigidbody fishRigidBody = fish.AddComponent<Rigidbody>();
		fishRigidBody.mass = 5f;
		fishRigidBody.drag = 10f;
        fishRigidBody.angularDrag = 10;
        fishRigidBody.centerOfMass = new Vector3(-4, 0, 0);
		FixedJoint fishJoint = fish.AddComponent<FixedJoint>();

		fish.transform.localPosition = Vector3.zero;
		fishJoint.connectedBody = JigControls.HookRigidbody;

        JigControls.GotFish();
        // Disabled blocks rod input while the catch is reeled in.
        SetRodState(FISHING_ROD.Disabled);

		ripples.Emit(water.transform.position, 0.8f);
        waterDroplets.Emit(fish.transform, 3.5f);
		ripples.ConstantEmit(lineController.HoleCenter, 3.5f, 0.4f);
        // The reel time includes the fish size factor because fish is already set.
        float time = PullUp();
		StartCoroutine(WaitForFish(fishArray[i].Name, caughtFish.Size));

		splashSounds.GotFish(fish, caughtFish.Size);

        return time;
    }
	
	/// <summary>
	/// Reels up a non-fish object on the hook. fish stays unset, so HasFishHanging remains false.
	/// </summary>
	public void GotStuff(string whatYouGot)
	{
		// PullUp runs before the object exists, so the reel time has no fish factor.
		float pulluptime = PullUp();
		GameObject stuff = Instantiate(Resources.Load("Prefabs/Fish/" + whatYouGot)) as GameObject;

		stuff.transform.parent = JigControls.HookRigidbody.transform;

		Rigidbody stuffRigidBody = stuff.AddComponent<Rigidbody>();
		stuffRigidBody.mass = 5f;
		stuffRigidBody.drag = 10f;
        stuffRigidBody.angularDrag = 10;
        stuffRigidBody.centerOfMass = new Vector3(0, 0, -20);
        FixedJoint fishJoint = stuff.AddComponent<FixedJoint>();

		stuff.transform.localPosition = Vector3.zero;
		fishJoint.connectedBody = JigControls.HookRigidbody;

        SetRodState(FISHING_ROD.Disabled);

		ripples.Emit(water.transform.position, 0.8f);
        waterDroplets.Emit(stuff.transform, 3.5f);
		ripples.ConstantEmit(lineController.HoleCenter, 3.5f, 0.4f);
        // Forces the normal game speed.
        Time.timeScale = 1;

        catchAFish.Display("Is this a fish?", 0, pulluptime);
        // Removed 5 s after reeling ends.
        Destroy(stuff, pulluptime + 5f);
	}

	/// <summary>
	/// Plays the lure effect and sound and makes three staggered ripple calls at the hole.
	/// </summary>
	public void OnUseLure()
	{
        lureEffect.Play();

		playerLogic.OnUseLure();

        AudioClipInfo splashEffect = SoundTable.GetClip("lure_splash");
        audioSource.clip = splashEffect.clip;
        audioSource.volume = splashEffect.volume;
        audioSource.PlayDelayed(0.5f);
		ripples.DelayedEmit(water.transform.position, 0.7f, 0.5f);
		ripples.DelayedEmit(water.transform.position, 0.8f, 0.5f);
		ripples.DelayedEmit(water.transform.position, 0.9f, 0.5f);
	}

    /// <summary>
    /// Every rod state change should come through here so that rodStateChanged subscribers see it.
    /// </summary>
    public void SetRodState(FISHING_ROD state)
    {
        playerLogic.MyRodState = state;

        if(rodStateChanged != null)
            rodStateChanged.Invoke(state);

        if(Configure.Instance.VR)
        {
            // In VR, the rod rotates only while InTransition.
            if(rodMovement)
                rodMovement.mustRotate = (state == FISHING_ROD.InTransition);
        }
    }

    /// <summary>
    /// Removes the hanging fish. If there is none, it zooms straight back to the jig and returns
    /// false.
    /// </summary>
    public bool RemoveFish()
    {
        if(ReleaseFish() == false)
        {
            lineController.ZoomToJig(0);
            return false;
        }
        return true;
    }

    public bool ReleaseFish()
    {
        if (fish != null)
        {
            StartCoroutine(FishRemoval());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the line away (waiting 1 s on desktop), swaps the hanging fish for a ragdoll, then
    /// zooms back to the jig.
    /// </summary>
    IEnumerator FishRemoval()
	{
		lineController.MoveOffScreen();
        if (!Configure.Instance.VR)
		    yield return fishRemoveWait;

		// The ragdoll spawns before the fish is destroyed so that it can copy the fish's pose,
		// scale and velocity.
		SpawnFish(previousCaughtFish.Type.ToString());
		Destroy(fish);
        fish = null;

		JigControls.RemoveFish();
		lineController.ZoomToJig(2.2f);
	}

    /// <summary>
    /// Loads "&lt;type&gt;_ragdoll" from Resources and tracks it in ragdolls.
    /// </summary>
    private void SpawnFish(string fishType)
    {
        GameObject ragdollInstance = Instantiate(Resources.Load("Prefabs/FishRagdolls/" + fishType + "_ragdoll")) as GameObject;
        // In VR the ragdoll takes the fish's pose. On desktop it appears at the spawn point with a
        // random rotation.
        if(Configure.Instance.VR && fish != null)
        {
            ragdollInstance.transform.position = fish.transform.position;
            ragdollInstance.transform.rotation = fish.transform.rotation;
        }
        else
        {
            ragdollInstance.transform.position = ragdollSpawnPoint.position;
            ragdollInstance.transform.rotation = Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), 0f);
        }

        ragdollInstance.transform.parent = this.transform;

        {   //Set hightlight for dead fish
            FishHighlight fishHighlight = ragdollInstance.GetComponentInChildren<FishHighlight>();
            if (fishHighlight)
            {
                fishHighlight.SetFish(previousCaughtFish.Type, previousCaughtFish.Size);
            }
        }

        if (fish != null)
        {
            ragdollInstance.transform.localScale = fish.transform.localScale;

            // Hinge anchors are scaled by the fish's vertical scale so that the joints match the
            // enlarged body.
            foreach (HingeJoint joint in ragdollInstance.transform.GetComponentsInChildren<HingeJoint>())
            {
                joint.connectedAnchor *= fish.transform.localScale.y;
            }
            foreach (Rigidbody rigidbody in ragdollInstance.transform.GetComponentsInChildren<Rigidbody>())
            {
                // Turns per-frame displacement into velocity: 0.2 units over 0.02 s gives 10
                // units/s. The clamp keeps the divisor non-zero.
                rigidbody.velocity = fishVelocity / Mathf.Clamp(Time.deltaTime, 0.000001f, 1f);
            }
        }
        else
        {
            ragdollInstance.transform.localScale = Vector3.one;
        }

        ragdolls.Add(ragdollInstance);
    }

    /// <summary>
    /// The pause button acts as the level's back button.
    /// </summary>
    public void OnPause()
    {
        Configure.Instance.CurrentLevel.OnBackButton();
    }

    public static void Init()
    {
        // Loads the scene additively only when no instance is marked initialized.
        if (initialized)
            return;
        initialized = true;
        SceneManager.LoadScene("FishingScene", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Shows the lowering hint when no other tutorial is active and no fish is being fought. Each
    /// showing lengthens the next wait.
    /// </summary>
    public void ShowTutorial()
    {
        if (!Configure.Instance.Tutorials)
            return;
        if (Game.ActiveTutorial == null && !playerLogic.fishFighting)
        {
            rodTutorialTimesShown++;
            Game.ActiveTutorial = this;
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show("#LOWER_JIG_TUTORIAL", 0, 0);
            }
            else
            {
                rodTutorial.Play("Show");
            }
        }
    }

    /// <summary>
    /// Acts only if this scene owns the active tutorial. normalizedTime picks where the Hide
    /// animation starts, and 1 hides it at once.
    /// </summary>
    public void HideTutorial(float normalizedTime = 0)
    {
        if (Game.ActiveTutorial == this)
        {
            Game.ActiveTutorial = null;
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.HideTutorial(0);
            }
            else
            {
                rodTutorial.Play("Hide", 0, normalizedTime);
            }
        }
    }

    /// <summary>
    /// VR only: finds the depth meter on the left controller and replaces the inspector-assigned
    /// one.
    /// </summary>
    private System.Collections.IEnumerator AttachDepthMeterToLeftController()
    {
        GameObject leftController = null;
        // Waits frame by frame until the controller manager has a left controller.
        while (!(leftController = cameraRig.GetComponent<SteamVR_ControllerManager>().left))
            yield return null;

        DepthMeter depthMeter;
        // When there is no DepthMeter under the controller, waits for the controller UI and uses
        // its extra object's DepthMeter.
        if(!(depthMeter = leftController.transform.GetComponentFromChildrenRecursive<DepthMeter>()))
        {
            Debug.LogError("No DepthMeter found from children of " + leftController, leftController);

            vrController = leftController.GetComponent<VRControllerFishingLeft>();
            while (!vrController.UI)
                yield return null;

            ControllerUIObjects uiObjects = vrController.UI.GetComponent<ControllerUIObjects>();
            depthMeter = uiObjects.extra.GetComponent<DepthMeter>();
        }
        this.depthMeter = depthMeter;
    }

    /// <summary>
    /// Siirtää CameraRigin kohti reikää
    /// </summary>
    private void RotateCameraRig()
    {
        StartCoroutine(WaitForCameraChange());
    }

    IEnumerator WaitForCameraChange()
    {
        // Waits one frame, then until the rig's SteamVR_Camera is the active head.
        yield return null;
        Transform goggles = cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>().transform;
        while (goggles != SteamVR_Render.Top().head)
        {
            goggles = cameraRig.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>().transform;
            yield return null;
        }

        // Resets the rig's rotation, then measures the headset's yaw against world forward. A
        // negative x makes the angle negative.
        cameraRig.transform.rotation = Quaternion.identity;

        Vector3 dir = cameraRig.transform.GetComponentInChildren<SteamVR_Camera>().transform.forward;
        dir.y = 0;
        float angle = Vector3.Angle(dir, Vector3.forward);

        if (dir.x < 0)
            angle = -angle;

        // Rotating by −angle turns the headset to face +Z: looking along +X gives 90, so the rig
        // turns −90.
        cameraRig.transform.Rotate(0, -angle, 0);

        TeleportToHole(goggles);
    }

    /// <summary>
    /// Siirtää CameraRigin kohti korkkia
    /// </summary>
    private void TeleportToHole(Transform goggles)
    {
        // Places the headset 15 units back from the cork along its horizontal gaze. The rig is
        // offset by the head's position in the rig, and the rig height is kept.
        Vector3 dist = goggles.forward;
        dist.y = 0;
        dist = dist.normalized * 15f;//DepthMeterin keskellä on.. magic number

        Vector3 targetPos = holeCork.transform.position - dist;
        targetPos += cameraRig.transform.position - goggles.position;
        targetPos.y = cameraRig.transform.position.y;
        cameraRig.transform.position = targetPos;
    }

    /// <summary>
    /// Set in Awake from the JigController on this object.
    /// </summary>
    public JigController JigControls { get; private set; }

    /// <summary>
    /// Exposes the slush component that damps ripples and freezes the hole.
    /// </summary>
    public Slush SceneSlush { get { return slush; } }
}
