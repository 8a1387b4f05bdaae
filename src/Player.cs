/*
 * Defines the networked player base that moves a character on the navigation mesh, drills ice
 * holes and fishes from them, and keeps its catch list. Local actions go out through CallCmd_
 * wrappers to server commands, which usually fan back out through CallRpc_ wrappers to every
 * client. A command body runs directly when SendCommand reports false. Drilling runs as a
 * coroutine for as long as myState stays Drilling. Running switches the object between its
 * NavMeshAgent and its NavMeshObstacle across frames so the two are not enabled together.
 * Subclasses supply the fishing logic and how a destination is chosen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public abstract class Player : NetworkBehaviour
{
    public enum PlayerState
    {
        Running,
        Drilling,
        Fishing,
        Idle,
        Disabled,
        Aiming
    }

    public const float WORLD_UNIT_SCALE = 1.6f;

    protected const float MIN_WATER_DEPTH = 0.2f;
    protected float destinationDistance = 0;
    protected float waterDepth = 0.0f;
    protected List<CaughtFish> caughtFishes = new List<CaughtFish>();
    /// <summary>
    /// Starts as Disabled, so WaitForPath will not switch to Running until something such as
    /// OnCompetitionStart sets another state.
    /// </summary>
    protected PlayerState myState = PlayerState.Disabled;
    /// <summary>
    /// Each hole is entered with false when the local player finishes drilling it; the ContainsKey
    /// check keeps a redrilled hole from being added twice.
    /// </summary>
    public Dictionary<DrillHole, bool> caughtFishFromMyHoles = new Dictionary<DrillHole, bool>();
    public PlayerStateChangeEvent onReachedDestination;
    public PlayerStateChangeEvent onExitFishing;
    public PlayerStateChangeEvent onSetDestination;

    [SyncVar]
    public int ping = 0;
    [SyncVar (hook = "Hook_NameChanged")]
    public string playerName = "";   
    /// <summary>
    /// Calls the hook before assigning, so the GameObject name follows the new value even where the
    /// SyncVar hook would not fire.
    /// </summary>
    public string NetworkplayerName { get { return playerName; } set { Hook_NameChanged(value); playerName = value; } }
    public Backbag backbag;
    public Drill drill;
    [SerializeField]
    protected Transform headBone;
    
    //Movement 
    protected Transform myTransform;
    protected Vector3 destinationPosition;
    protected NavMeshAgent navigation;
    protected NavMeshObstacle navObstacle;
    protected Animator animator;
    protected PlayStatsCounter statCounter;
    protected AudioSource audioSource;
    protected GameObject rodObject;
    protected float maxSpeed;
    public bool inFishingState = false;
    private DrillHole myHole;

    private bool defaultNavObstacle = true;
    [SyncVar(hook = "SetNavMask")]
    private int navigationMask;
    protected PlayerFishingLogic fishingLogic;

    private string prevRodObject;

    public DrillHole MyHole
    {
        get { return myHole; }
        protected set { myHole = value; }
    }

    /// <summary>
    /// Ignored while drilling. A null hole is sent as NetworkInstanceId.Invalid, which Rpc_SetHole
    /// turns into clearing myHole on every client.
    /// </summary>
    public void SetMyHole(DrillHole hole)
    {
        if(myState == PlayerState.Drilling)
        {
            return;
        }
        NetworkInstanceId id = NetworkInstanceId.Invalid;
        if (hole)
        {
            id = hole.GetComponent<NetworkIdentity>().netId;
        }
        CallCmd_SetHole(id);
    }

    /// <summary>
    /// Command names are passed as strings, so Cmd_ methods must keep their exact names; when
    /// SendCommand returns false the body runs locally.
    /// </summary>
    public void CallCmd_SetHole(NetworkInstanceId netID) { if (!SendCommand("Cmd_SetHole", netID)) Cmd_SetHole(netID); }

    [Command]
    void Cmd_SetHole(NetworkInstanceId netID)
    {
        CallRpc_SetHole(netID);
    }

    public void CallRpc_SetHole(NetworkInstanceId netID) { if (SendRpc("Rpc_SetHole", netID)) Rpc_SetHole(netID); }

    [ClientRpc]
    protected virtual void Rpc_SetHole(NetworkInstanceId netID)
    {
        // Invalid id only clears the hole; it does not start drilling or change the quit key.
        if (netID == NetworkInstanceId.Invalid)
        {
            myHole = null;
            return;
        }

        GameObject holeFound = ClientScene.FindLocalObject(netID);

        if (!holeFound)
        {
            Debug.LogError("Failed to find object with netID " + netID);
            return;
        }
        else
        {
            myHole = holeFound.GetComponent<DrillHole>();
        }

        // A found hole copies its size into the fishing logic and starts the Drilling coroutine,
        // which only moves the player while myState is Drilling.
        fishingLogic.HoleSize = myHole.Size;
        SetQuitKey(drill.DrillWidth);
        StartCoroutine(Drilling(myHole));
    }

    protected virtual void Awake()
    {
        animator = GetComponent<Animator>();
        navigation = GetComponent<NavMeshAgent>();
        navObstacle = GetComponent<NavMeshObstacle>();
        // Navigation setup has to wait for the level, so it runs as a coroutine rather than
        // inline.
        StartCoroutine(SetupNavigation());

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.volume = 0.5f;
        // Fully 3D sound that fades out by 5 units, so only nearby players hear these footsteps.
        audioSource.spatialBlend = 1;
        audioSource.maxDistance = 5f;
        audioSource.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
    }

    /// <summary>
    /// Enables the agent just long enough to read its settings, then disables it again; maxSpeed
    /// stays 0 until the level has loaded.
    /// </summary>
    IEnumerator SetupNavigation()
    {
        while(!LevelScene.isLoaded)
        {
            yield return null;
        }

        navigation.enabled = true; 
        // Raises a near-zero stopping distance to 0.22, which matches the 0.22 offset the player
        // keeps from a hole.
        if (navigation.stoppingDistance < 0.1f)
        {
            navigation.stoppingDistance = 0.22f;
        }

        navigation.ResetPath();
        maxSpeed = navigation.speed;
        navigation.enabled = false;      
    }

    protected virtual void OnEnable()
    {
        LevelScene.OnCompetitionStart += OnCompetitionStart;
        LevelScene.OnCompetitionEnd += OnCompetitionEnd;
    }

    protected virtual void OnDisable()
    {
        LevelScene.OnCompetitionStart -= OnCompetitionStart;
        LevelScene.OnCompetitionEnd -= OnCompetitionEnd;
    }

    public override void OnStartLocalPlayer()
    {
        // Clears bit 3 of the area mask for the local player at start; SetHutOccupied sets and
        // clears the same bit.
        SetNavigationMask(navigation.areaMask & ~(1 << 3));
    }

    protected virtual void Start()
    {
        InitFishingLogic();
        Vector3 pos = transform.position;
        transform.position = pos;

        // Trigger collider and kinematic Rigidbody are added at runtime because Unity only reports
        // trigger contacts when a Rigidbody is involved, and kinematic keeps physics from moving
        // the player.
        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.isTrigger = true;
        Rigidbody rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;

        myTransform = transform;
        destinationPosition = myTransform.position;
        drill.Player = this;
        if (navObstacle != null)
        {
            navObstacle.carving = true;
        }

        //Raycast so it stands on terrain at start
        RaycastHit htInfo;
        Vector3 testPos = transform.position;
        // Casts down from height 100 and places the player 0.55 above the first hit, so a spawn
        // point below or above the ground still snaps onto it.
        testPos.y = 100.0f;
        if(Physics.Raycast(testPos, Vector3.down, out htInfo))
        {
            Vector3 groundPoint = htInfo.point;
            groundPoint.y += 0.55f;
            transform.position = groundPoint;
        }

        StartCoroutine(WaitForLevelLoad());
    }

    IEnumerator WaitForLevelLoad()
    {
        while (!Configure.Instance.CurrentLevel)
        {
            yield return null;
        }
        // Parenting waits until a current level exists; before that the player stays at the scene
        // root.
        transform.parent = Configure.Instance.CurrentLevel.transform;
    }

    void OnRightFootDown(int soundEnabled)
    {
        // A positive argument plays sound, but the footprint is drawn on every call, offset 0.1 to
        // the right here and 0.1 to the left in OnLeftFootDown.
        if (soundEnabled > 0)
        {
            PlayFootstepAudio();
        }        
        FootprintGenerator.Draw(transform.position + transform.right * 0.1f, transform.forward);
    }

    void OnLeftFootDown(int soundEnabled)
    {
        if(soundEnabled > 0)
        {
            PlayFootstepAudio();
        }
        FootprintGenerator.Draw(transform.position + transform.right * -0.1f, transform.forward);
    }

    void PlayFootstepAudio()
    {
        AudioClipInfo clipInfo;
        // Zero or negative water depth picks the plain footprint clip, and any positive depth
        // picks the on-ice clip.
        if (Configure.Instance.CurrentLevel.GetWaterDepth(transform.position) <= 0)
        {
            clipInfo = SoundTable.GetClipFromCategory("footprint");
        }
        else
        {
            clipInfo = SoundTable.GetClipFromCategory("footprint_on_ice");
        }

        audioSource.clip = clipInfo.clip;
        audioSource.volume = clipInfo.volume;
        audioSource.Play();
    }

    protected virtual void Update()
    {
        //Set walk speed of the animations 
        float speed = Mathf.Clamp(navigation.velocity.magnitude / 1.8f, 0.5f, 50.0f);
        animator.SetFloat("WalkSpeed", speed);
        animator.SetFloat("Speed", navigation.velocity.magnitude);

        if (navigation.isActiveAndEnabled)
        {
            // Slows the agent near its target: 0.5 remaining gives 1.0, raised to 1.5; 4 remaining
            // with a maxSpeed of 3.5 gives 3.5.
            navigation.speed = Mathf.Clamp(navigation.remainingDistance * 2.0f, 1.5f, maxSpeed);
        }
    }

    protected virtual void LateUpdate()
    {
        // Keeps the agent off whenever the carving obstacle is on, so the two never act on the
        // same frame's end.
        if (navObstacle != null && navObstacle.enabled)
        {
            navigation.enabled = false;
        }
    }

    public void SpawnHole(Vector3 pos, int drillSize)
    {
        // Passes IsInHut so a hole drilled inside a hut gets its collider turned off.
        CallCmd_SpawnHole(pos, drillSize, IsInHut);
    }

    public void CallCmd_SpawnHole(Vector3 pos, int drillSize, bool inHut) { if (!SendCommand("Cmd_SpawnHole", pos, drillSize, inHut)) Cmd_SpawnHole(pos, drillSize, inHut); }

    [Command]
    void Cmd_SpawnHole(Vector3 pos, int drillSize, bool inHut)
    {
        // Builds the hole from spawn prefab index 2, which must carry a DrillHole and a
        // NetworkIdentity. The position is computed from the server copy of this player's
        // transform.
        GameObject holeObject = (GameObject)Instantiate(NetworkManager.singleton.spawnPrefabs[2]);
        holeObject.transform.position = transform.position + transform.forward * 0.22f - transform.up * 0.6f;
        DrillHole hole = holeObject.GetComponent<DrillHole>();
        hole.Size = (byte)drillSize;
        hole.ColliderEnabled = !inHut;

        // Spawns before the RPC so clients can resolve the netId in Rpc_ImDrilling.
        NetworkServer.Spawn(holeObject);
        //Send to client stuff
        CallRpc_ImDrilling(holeObject.GetComponent<NetworkIdentity>().netId);
    }

    public void CallRpc_ImDrilling(NetworkInstanceId netID) { if (SendRpc("Rpc_ImDrilling", netID)) Rpc_ImDrilling(netID); }

    //Called when done drilling
    [ClientRpc]
    protected virtual void Rpc_ImDrilling(NetworkInstanceId netID)
    {
        // Clients that cannot resolve the netId skip the whole setup, so no drilling starts there.
        GameObject drillHole = ClientScene.FindLocalObject(netID);
        if (drillHole != null)
        {
            //Add to list of "my holes"
            myHole = drillHole.GetComponent<DrillHole>();
            // Stats and the my-holes dictionary are kept only on the local player's copy, while
            // Occupied, hole size and drilling run on every copy.
            if (isLocalPlayer)
            {
                if (statCounter != null)
                {
                    statCounter.Holes++;
                }

                if (!caughtFishFromMyHoles.ContainsKey(myHole))
                {
                    caughtFishFromMyHoles.Add(myHole, false);
                }
            }
            myHole.Occupied = true;

            if (fishingLogic)
            {
                fishingLogic.HoleSize = myHole.Size;
            }
            SetQuitKey(drill.DrillWidth);
            StartCoroutine(Drilling(myHole));
        }
    }


    /// <summary>
    /// Sets the NavigationMask for the player pathfinding
    /// </summary>
    /// <param name="mask"></param>
    protected void SetNavigationMask(int mask)
    {        
        // Applies the mask locally at once, then sends it to the server so the SyncVar carries it
        // to the other copies.
        navigationMask = mask;
        navigation.areaMask = navigationMask;
        CallCmd_SetNavMask(mask);
    }

    /// <summary>
    /// sync var method
    /// </summary>
    /// <param name="mask"></param>
    private void SetNavMask(int mask)
    {
        // Only remote copies apply the synced mask; the local player has already applied it in
        // SetNavigationMask.
        if (!isLocalPlayer)
        {
            navigationMask = mask;
            navigation.areaMask = navigationMask; 
        }
    }

    public void CallCmd_SetNavMask(int mask) { if (!SendCommand("Cmd_SetNavMask", mask)) Cmd_SetNavMask(mask); }

    [Command]
    void Cmd_SetNavMask(int mask)
    {
        navigationMask = mask;
    }

    public void SetHutOccupied(NetworkInstanceId hutNetId, bool enter)
    {
        if (enter)
        {
            // Entering a hut sets bit 3 of the area mask and leaving clears it, so hut areas
            // become walkable only while inside.
            SetNavigationMask(navigation.areaMask | (1 << 3));
        }
        else
        {
            SetNavigationMask(navigation.areaMask & ~(1 << 3));
        }

        // IsInHut is set locally before the server marks the hut occupied, and later holes drilled
        // here use it at once.
        IsInHut = enter;
        CallCmd_EnterHut(hutNetId, enter);        
    }

    public void CallCmd_EnterHut(NetworkInstanceId hutNetId, bool enterHut) { if (!SendCommand("Cmd_EnterHut", hutNetId, enterHut)) Cmd_EnterHut(hutNetId, enterHut); }

    [Command]
    void Cmd_EnterHut(NetworkInstanceId hutNetId, bool enterHut)
    {
        GameObject hut = ClientScene.FindLocalObject(hutNetId);
        if (!hut)
        {
            Debug.Log("NO HUT FOUND!");
            return;
        }

        FishingHut huts = hut.GetComponent<FishingHut>();
        if (!huts)
        {
            Debug.Log("NO FISHING HUT COMPONENT FOUND");
            return;
        }
        huts.occupied = enterHut;
    }

    /// <summary>
    /// The player uses this to send a message to the hub
    /// </summary>
    public void OperateHutDoor(NetworkInstanceId hutNetId, bool enterHut)
    {
        CallCmd_OperateHutDoor(hutNetId, enterHut);
    }

    public void CallCmd_OperateHutDoor(NetworkInstanceId hutNetId, bool enterHut) { if (!SendCommand("Cmd_OperateHutDoor", hutNetId, enterHut)) Cmd_OperateHutDoor(hutNetId, enterHut); }

    /// <summary>
    /// Server function. The hut doors are operated from the server in this function
    /// </summary>
    /// <param name="enterHut"></param>
    [Command]
    void Cmd_OperateHutDoor(NetworkInstanceId hutNetId, bool enterHut)
    {
        // The server checks the hut object and component before broadcasting, so a bad id never
        // reaches clients.
        GameObject hut = ClientScene.FindLocalObject(hutNetId);
        if (!hut)
        {
            Debug.Log(" ! Cmd - NO HUT FOUND! netID:" + hutNetId.Value);           
            return;
        }

        FishingHut fishingHut = hut.GetComponent<FishingHut>();
        if (!fishingHut)
        {
            Debug.Log(" ! Cmd - NO FISHING HUT COMPONENT FOUND on gameobject " + hut, hut);
            return;
        }

        CallRpc_OperateHutDoor(hutNetId, enterHut);
    }

    public void CallRpc_OperateHutDoor(NetworkInstanceId hutNetId, bool enterHut) { if (SendRpc("Rpc_OperateHutDoor", hutNetId, enterHut)) Rpc_OperateHutDoor(hutNetId, enterHut); }

    [ClientRpc]
    void Rpc_OperateHutDoor(NetworkInstanceId hutNetId, bool enterHut)
    {
        GameObject hut = ClientScene.FindLocalObject(hutNetId);
        if (!hut)
        {
            Debug.Log(" ! clientRpc - NO HUT FOUND! netID:" + hutNetId.Value);
            return;
        }

        FishingHut fishingHut = hut.GetComponent<FishingHut>();
        if (!fishingHut)
        {
            Debug.Log(" ! clientRpc - NO FISHING HUT COMPONENT FOUND on gameobject " + hut, hut);
            return;
        }

        // Close door when enter hut, open door when leave hut
        fishingHut.PlayAnimation(enterHut ? "Door_Close" : "Door_Open");
    }


    public virtual void Drill()
    {
        // Any drill state other than Idle makes a repeated call do nothing.
        if (drill.myState != global::Drill.DrillingState.Idle)
        {
            return;
        }
        if (navigation.enabled)
        {
            navigation.ResetPath();
        }

        myState = PlayerState.Drilling;
        // QuitKey is cleared first and only set again once a hole is known, either here or when
        // the spawn RPC arrives.
        QuitKey = string.Empty;
        animator.SetBool("Drilling", true);     

        // Stores the depth under the player at drill start; WaterDepth exposes this value.
        waterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(transform.position);

        //If not hitting an exsisting hole, spawn a new one
        if (MyHole == null)
        {
            fishingLogic.drillingOldHole = false;
            // Offline, or on the local player, the spawn is requested once; other online copies
            // wait for Rpc_ImDrilling.
            if (!Configure.Instance.IsOnline || isLocalPlayer)
            {
                CallCmd_SpawnHole(transform.position + transform.forward * MIN_WATER_DEPTH - transform.up * 0.6f, drill.DrillWidth, IsInHut);
            }
        }
        else
        {
            MyHole.Occupied = true;
            fishingLogic.drillingOldHole = true;

            // A frozen hole gets the size-based quit key like a new hole, while an open hole uses
            // plain Drill.
            if (MyHole.isFrozen)
            {
                SetQuitKey(drill.DrillWidth);

            }
            else
            {
                QuitKey = "Drill";
            }

            StartCoroutine(Drilling(MyHole));
            // Freezing is reset after the coroutine starts, so redrilling a hole restarts its
            // freeze.
            MyHole.ResetFreezing();
        }
    }

    protected void SetQuitKey(int drillWidth)
    {
        // Ice thickness is truncated to an int before adding the drill width. For example,
        // thickness 2.7 and width 1 sum to 3 and give Drill3. Sums of 5 and 6 both give Drill5,
        // and any other sum leaves plain Drill.
        int iceThickness = (int)Configure.Instance.CurrentLevel.iceThickness;

        QuitKey = "Drill";
        switch (iceThickness + drillWidth)
        {
            case 2: QuitKey += "2"; break;
            case 3: QuitKey += "3"; break;
            case 4: QuitKey += "4"; break;
            case 5: QuitKey += "5"; break;
            case 6: QuitKey += "5"; break;
        }
    }

    public virtual IEnumerator Drilling(DrillHole hole)
    {
        backbag.PrepareDetach();
        // The direction is flattened to the ground plane once, before the loop, so the player
        // turns only around the vertical axis.
        Vector3 lookDirection = myHole.transform.position - transform.position;
        Vector3 moveTarget = transform.position;
        lookDirection.y = 0;

        while (myState == PlayerState.Drilling)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection, Vector3.up), 3.0f * Time.deltaTime);
            // Each frame the player moves toward a point 0.22 short of the hole and keeps its
            // current height, easing in at a rate set by frame time.
            moveTarget = Vector3.Lerp(transform.position, myHole.transform.position - lookDirection.normalized * 0.22f, Time.deltaTime);
            moveTarget.y = transform.position.y;
            transform.position = moveTarget;

            yield return null;
        }

        // The loop ends only when something else, such as SetState, moves myState away from
        // Drilling.
        yield return null;
    }

    public void SetState(PlayerState state)
    {
        myState = state;
    }

    protected void EnterFishingScene()
    {
        Configure.Instance.CurrentLevel.ExitScene();
        ((UserPlayerFishingLogic)fishingLogic).OnEnterScene();
    }
   
    public virtual void EnterFishing()
    {
        if (!Configure.Instance.IsOnline || isLocalPlayer)
        {
            // Only the copy that controls the player asks the server to show the rod; the RPC then
            // shows it everywhere.
            CallCmd_SetRodObject(Inventory.EquippedRod, true);
        }

        myState = PlayerState.Fishing;
        if (MyHole)
        {
            fishingLogic.StartFishing(MyHole.Size);
        }
        else
        {
            // Without a hole, fishing starts with size 3.
            fishingLogic.StartFishing(3);
        }
    }

    public virtual void ExitFishing()
    {
        // StartCoroutine fails on an inactive GameObject, so this returns before touching fishing
        // logic or animation.
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Player trying to exit fishing while inactive", gameObject);
            return;
        }

        if (fishingLogic)
        {
            fishingLogic.ExitFishing();
        }
        if (rodObject)
        {
            rodObject.SetActive(false);
        }
        animator.SetBool("Fishing", false);

        if (navigation.enabled)
        {
            navigation.ResetPath();
        }

        if(gameObject.activeInHierarchy)
            StartCoroutine(ExitingFishing());

        if(onExitFishing != null)
            onExitFishing.Invoke(this, myState);
    }

    public void CallCmd_SetRodObject(string rodPrefab, bool active) { if (!SendCommand("Cmd_SetRodObject", rodPrefab, active)) Cmd_SetRodObject(rodPrefab, active); }

    [Command]
    void Cmd_SetRodObject(string rodPrefab, bool active)
    {
        CallRpc_SetRodObject(rodPrefab, active);
    }

    public void CallRpc_SetRodObject(string rodPrefab, bool active) { if (SendRpc("Rpc_SetRodObject", rodPrefab, active)) Rpc_SetRodObject(rodPrefab, active); }

    [ClientRpc]
    void Rpc_SetRodObject(string rodPrefab, bool active)
    {
        // Hiding a rod that was never created is a no-op.
        if (rodObject == null && !active)
            return;

        // check if rod change
        if (prevRodObject != rodPrefab)
        {
            if (rodObject != null)
                Destroy(rodObject);

            // The low-poly rod is loaded from Resources at the item's prefab path plus "_lowPoly".
            // If it is missing, the call returns before prevRodObject is updated, so the next call
            // tries again.
            GameObject lowPolyRod = Resources.Load(ItemManager.Instance.GetItem(rodPrefab).prefabPath + "_lowPoly") as GameObject;
            if (lowPolyRod == null)
            {
                Debug.LogWarning("Can't find low poly rod for:" + rodPrefab);
                return;
            }
            prevRodObject = rodPrefab;
            rodObject = Instantiate(lowPolyRod);
            // Passing false keeps the prefab's local offset relative to the arm bone instead of
            // its world position.
            rodObject.transform.SetParent(transform.FindChildRecursive("right_lower_arm"), false);
        }
        rodObject.SetActive(active);
    }

    public virtual IEnumerator ExitingFishing()
    {
        // Only remote copies in online play are set to Idle here; the local or offline player's
        // state is left unchanged.
        if(!isLocalPlayer && Configure.Instance.IsOnline)
        {
            myState = PlayerState.Idle;
        }
        yield return null;
    }

    /// <summary>
    /// Before exitin a scene, the player will wait until the hole is done moving up
    /// </summary>
    public IEnumerator MoveHoleUp()
    {
        // Waits each frame until a hole is assigned, for example by the spawn RPC, before raising
        // it.
        while (MyHole == null)
        {
            yield return null;
        }
        MyHole.MoveUp();
    }
   

    protected virtual void StartRunning(Vector3 destination)
    {
        if (navObstacle != null && navObstacle.enabled)
        {
            navObstacle.enabled = false;
        }
        // Path setup spans frames, so it runs as a coroutine.
        StartCoroutine(WaitForPath(destination));
    }

    protected virtual IEnumerator WaitForPath(Vector3 destination)
    {
        if (navObstacle != null)
        {
            navObstacle.enabled = false;
        }

        // Waiting one frame after turning the obstacle off, before enabling the agent, avoids
        // having both active in the same frame.
        yield return null;

        float refreshTime = 0.5f;
        if (navObstacle != null)
        {
            // If the obstacle is still on after 0.5 seconds, the run is restarted from
            // StartRunning and this coroutine stops.
            while (navObstacle.enabled)
            {
                refreshTime -= Time.deltaTime;
                if (refreshTime <= 0)
                {
                    StartRunning(destination);
                    Debug.Log(playerName + " Breaking out of WaitForPath", gameObject);
                    yield break;
                }
                yield return null;
            }
        }

        navigation.enabled = true;
        navigation.SetDestination(destination);

        if (navObstacle != null)
        {
            // Keeps the obstacle off while the path is computed, in case something re-enables it.
            while (navigation.pathPending)
            {
                navObstacle.enabled = false;
                yield return null;
            }
        }

        // A Disabled player still gets a path but is not marked Running, and onSetDestination is
        // not raised.
        if(myState != PlayerState.Disabled)
        {
            myState = PlayerState.Running;
            if (onSetDestination != null)
                onSetDestination.Invoke(this, myState);
        }

    }

    protected virtual void StopRunning()
    {
        StartCoroutine(DisableNavigation());
    }

    protected virtual IEnumerator DisableNavigation()
    {
        // Disables the agent, then again one frame later in case a path coroutine enabled it in
        // between, and only then re-enables the obstacle when NavigationObstacleEnabled allows.
        navigation.enabled = false;

        yield return null;
        navigation.enabled = false;

        if (NavigationObstacleEnabled && navObstacle != null)
        {
            navObstacle.enabled = true;
        }
    }

    protected virtual void OnCompetitionEnd()
    {
        if (navigation != null && navigation.enabled)
        {
            // Zeroes speed and stops the agent before disabling it so the player halts where it is
            // at competition end.
            navigation.speed = 0;
            navigation.Stop();
            navigation.enabled = false;
        }
    }

    protected virtual void OnCompetitionStart()
    {
        myState = PlayerState.Idle;
    }

    public bool MovementEnabled { get; protected set; }

    protected abstract void InitFishingLogic();

    public abstract bool SetDestination(Vector3 newDestination);

    public virtual void OverrideMovement(Vector3 newPosition)
    {
        destinationPosition = newPosition;
        MovementEnabled = false;
        StartRunning(newPosition);
        // Invoke finds EnableMovement by its string name, so renaming it silently stops movement
        // from being re-enabled after the 2 seconds.
        Invoke("EnableMovement", 2.0f);
    }
    void EnableMovement()
    {
        // Re-enables the agent and drops the overridden path, so normal movement starts from a
        // clean state.
        navigation.enabled = true;
        navigation.ResetPath();
        MovementEnabled = true;
    }
    public PlayerFishingLogic FishingLogic
    {
        get { return fishingLogic; }
    }

    /// <summary>
    /// Adds only to this copy's list, without any RPC.
    /// </summary>
    public void InsertCaughtFish(CaughtFish fish)
    {
        caughtFishes.Add(fish);
    }

    [Server]
    public virtual void AddCaughtFish(CaughtFish fish)
    {
        caughtFishes.Add(fish);
        // The server adds its own copy first; the RPC skips the add on the server so a host keeps
        // one entry per fish.
        CallRpc_AddCaughtFish(fish);        
    }

    public void CallRpc_AddCaughtFish(CaughtFish fish) { if (SendRpc("Rpc_AddCaughtFish", fish)) Rpc_AddCaughtFish(fish); }

    [ClientRpc]
    protected virtual void Rpc_AddCaughtFish(CaughtFish fish)
    {
        //Client must always have fish available from list, both for netcode and caught fishes,
        //but don't add duplicates where fish has been added in local instance (for shortcut)
        if (!base.isServer)
        {
            caughtFishes.Add(fish);
        }
    }

    //----PROPERTIES-----
    public Player.PlayerState CurrentState{get { return myState; }}

    public CaughtFish LastCaughtFish
    {
        get
        {
            if (caughtFishes == null || caughtFishes.Count == 0)
            {
                // With no catch, a placeholder fish with all values zero is returned instead of
                // null.
                return new CaughtFish(0, 0.0f, 0.0f);
            }
            return caughtFishes[caughtFishes.Count - 1];
        }
    }

    public int CaughtFishAmount{ get { return caughtFishes.Count; } }

    public CaughtFish BiggestFish
    {
        get
        {
            if (caughtFishes.Count == 0)
            { return new CaughtFish();}

            CaughtFish biggest = caughtFishes[0];
            // The strict comparison keeps the first of equal sizes, so sizes 2, 5, 5 return the
            // fish at index 1.
            for (int i = 1; i < caughtFishes.Count; i++)
            {
                if (biggest.Size < caughtFishes[i].Size)
                {
                    biggest = caughtFishes[i];
                }
            }
            return biggest;
        }
    }

    public CaughtFish[] CaughtFishes
    {
        // ToArray returns a new array, so callers cannot change the internal list through it.
        get { return caughtFishes.ToArray(); }
    }

    public bool CanDrillAtPoint(Vector3 worldPos)
    {
        // check if the position is available to drill a hole
        if (!Configure.Instance.CurrentLevel)
        {
            return false;
        }

        // Uses the level's terrain and falls back to the active terrain; with neither, drilling is
        // refused.
        Terrain T = Configure.Instance.CurrentLevel.ActiveTerrain;
        if (!T)
        {
            T = Terrain.activeTerrain;
            if (!T)
            {
                return false;
            }
        }

        // Needs water deeper than 0.2 and a point less than 0.9 above the terrain: depth 0.5 at y
        // 10.4 over terrain at 10.0 passes, since 0.4 < 0.9.
        return (Configure.Instance.CurrentLevel.GetWaterDepth(worldPos) > MIN_WATER_DEPTH && worldPos.y - T.SampleHeight(worldPos) < 0.9f);
    }

    public string QuitKey { get; private set; }
    public float WaterDepth
    {
        get { return this.waterDepth; }
        protected set { this.waterDepth = value; }
    }
    public PlayerInventory Inventory { get; set; }

    public bool IsInHut { get; private set; }

    protected bool NavigationObstacleEnabled
    {
        get { return defaultNavObstacle; }
        set { defaultNavObstacle = value; }
    }

    public float MaxSpeed { get { return maxSpeed; } }

    /// <summary>
    /// Reads the animator flag that Drill sets, not myState, so it follows the animation state.
    /// </summary>
    public bool IsDrilling { get { return animator.GetBool("Drilling"); } }

    void Hook_NameChanged(string newName)
    {
        playerName = newName;
        name = newName;
    }

    public virtual void SetHat(int index)
    {
        if (headBone == null)
        {
            // The head bone is looked up once by name and cached; without one, no hat is attached.
            headBone = transform.FindChildRecursive("head");
            if (headBone == null)
                return;
        }

        GameObject newHat = CharacterSetup.Instance.GetHat(index);

        if (newHat == null)
            return;

        // Setting the parent keeps the world pose, so the local position, rotation and unit scale
        // are set afterwards to seat the hat on the head.
        newHat.transform.parent = headBone;
        newHat.transform.localPosition = CharacterSetup.HatPosition;
        newHat.transform.localRotation = CharacterSetup.HatRotation;
        newHat.transform.localScale = Vector3.one;
    }
}
