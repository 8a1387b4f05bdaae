/*
 * Runs both the user's own character and its copies on other machines. Start sets colour, hat,
 * movement scheme, inventory and drill, and for the local player also hooks keys, water depth and
 * the static UI events. The local copy turns clicks, keys and hotkeys into navigation targets and
 * commands, and the server echoes these as client RPCs so every copy runs, jumps, drills and
 * leaves fishing together. A coroutine reports position and destination changes once a second.
 * When a competition ends or is quit, the local copy stores caught fish, achievement counts,
 * analytics and fish statistics, and then every copy disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using System.Linq;
using NorvaDex;

/// <summary>
/// Base class for the user's player.
/// </summary>
public partial class UserPlayer : Player {

    //============================================================
    // Variables and events
    //============================================================

    public delegate void DepthChange(bool canDrill);

    /// <summary>
    /// Invoked, when the player enters an area where the player can drill a hole.
    /// </summary>
    public static DepthChange EnterDrillableArea;

    /// <summary>
    /// Raised by the local player once in Start and then from Update whenever myState differs from
    /// prevState.
    /// </summary>
    public static UserStateChangeEvent StateChange;

    /// <summary>
    /// Created in OnStartLocalPlayer, so only the local copy has one; the local path in Update and
    /// SetMarkerAlpha uses it without a null check.
    /// </summary>
    protected DestinationProjector destinationMarker;

    /// <summary>
    /// Set when MoveToMouse targets an unoccupied hole and cleared when it targets terrain.
    /// </summary>
    private DrillHole targetHole;

     //"Holds" the keypress for a while to prevent overflooding of net messages.
    float SYNC_KEYBOARD_MOVE_INTERVAL = 0.1f;
    /// <summary>
    /// Time.time of the last keyboard destination sync in Move; it starts at 0, so the first Move
    /// after 0.1 s of play sends at once.
    /// </summary>
    float lastKeyboardSync;

    /// <summary>
    /// Used only in VR, where Update and HasReachedDestination teleport it near the player.
    /// </summary>
    public FollowCamera followCam;    
    private UserMovement movementType;

    /// <summary>
    /// Layer index resolved once in Awake; MoveToMouse compares a clicked collider's layer against
    /// it to tell ground clicks apart.
    /// </summary>
    private int terrainLayer;

    /// <summary>
    /// Factor applied to maxSpeed in Rpc_ExitFishing when Configure.Pirated is set, lowered by 0.1
    /// after each use.
    /// </summary>
    private float pirateSpeedMultiplier = 1f;

    /// <summary>
    /// One FishStatistic per fish caught by the local player, written to the FishStatistics
    /// database in OnCompetitionQuit.
    /// </summary>
    private List<FishStatistic> statistics = new List<FishStatistic>();

    /// <summary>
    /// When true, HasReachedDestination drills once the player stops on a drillable point. Hole
    /// clicks, the drill hotkey while moving and a deferred Drill set it; terrain clicks, movement
    /// mode switches, fishing and a lost destination clear it.
    /// </summary>
    public bool StartDrillingOnStop { get; set; }

    /// <summary>
    /// SetMarkerAlpha fades the marker between these distances: alpha 0 at 1 unit or closer, 1 at 2
    /// units or farther.
    /// </summary>
    private readonly float destinationFadeOff = 1f;
    private readonly float destinationFadeStart = 2f;

    // The last state the player was in.
    private PlayerState prevState = PlayerState.Disabled;

    /// <summary>
    /// Read-only access to the inherited animator.
    /// </summary>
    public Animator myAnimator {
        get { return animator; }
    }

    /// <summary>
    /// In VR, lets Update and HasReachedDestination pull followCam near the player.
    /// </summary>
    public bool allowAutoTeleport = true;

    //============================================================
    // General functions
    //============================================================

    protected override void Awake() {
        base.Awake();

        // Resolved before any click can reach MoveToMouse, which compares against it.
        terrainLayer = LayerMask.NameToLayer("Terrain");

        //Make sure we can move close to other players.
        navigation.radius = 0.01f;

        //Add networking identity, if none found.
        NetworkIdentity identity = GetComponent<NetworkIdentity>();
        // An identity is added only if the prefab lacks one; localPlayerAuthority gives the owning
        // client authority over this object.
        if (!identity) {
            identity = gameObject.AddComponent<NetworkIdentity>();
            identity.localPlayerAuthority = true;
        }

        backbag = transform.GetComponentInChildren<Backbag>();
        drill = transform.GetComponentInChildren<Drill>();

        gameObject.tag = "Player";
        // The configured name is broadcast to the other copies later through CallCmd_ChangeMyName
        // in OnStartLocalPlayer.
        NetworkplayerName = UserPlayerConfigure.UserName;

        // Removed again in OnDestroy.
        LevelScene.OnCompetitionQuit += OnCompetitionQuit;
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    /// <summary>
    /// Runs on every copy; the order matters, since colour and hat need the SyncVars, and InitDrill
    /// and the equipment rules need Inventory set first.
    /// </summary>
    protected override void Start() {
        base.Start();

        //Deactivate the object if this is a dedicated server.
        if(dedicated) {
            gameObject.SetActive(false);
            return;
        }

        //If no color has been set for this object, randomize it.
        if(string.IsNullOrEmpty(colorHex)) {
            // Random.Range with int bounds excludes the maximum, so the index lies in 0 to
            // ColorCount minus 1; the chosen hex is also saved to Configure.CharacterColorHex.
            NetworkcolorHex = CharacterSetup.Instance.GetColor(Random.Range(0, CharacterSetup.Instance.ColorCount)).ToHex();
            Configure.Instance.CharacterColorHex = colorHex;
        }

        //Find player model's material & assign it a new color (according to the player's chosen color).
        SkinnedMeshRenderer meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (meshRenderer) {
            // Reading renderer.material gives this renderer its own material instance, so the
            // colour change does not spread to other players sharing the asset.
            meshRenderer.material.SetColor("_Color", colorHex.HexToColor());
        }

        // The hat comes from the synced hatIndex, so every copy shows the same hat.
        SetHat(hatIndex);

        //Enable movement.
        MovementEnabled = Game.CurrentCompetition.competitionType == CompetitionType.Free ? true : false;

        // Update feeds the agent through movementType only for the local player.
        if (Configure.Instance.VR) {
            movementType = new VRMovement(this);
        } else {
            movementType = new CombinedMovement(this);
        }

        //Init the client.
        if (isLocalPlayer) {

            //Don't initiate client behaviour in dedicated mode.
            if (Configure.Instance.Dedicated)
                return;

            //Add controls to keys.
            KeyBindings.Instance.GetKey("drill").onTriggered += HotkeyDrill;
            KeyBindings.Instance.GetKey("jump").onTriggered += PlayJumpAnim;

            //Set up movement.
            SetCombinedMovement();

            // The depth is looked up at the player's x,z; 0 is used when no level is loaded yet,
            // and the value is published to Configure.PlayerLocationDepth.
            if (Configure.Instance.CurrentLevel) {
                waterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(myTransform.position.x, myTransform.position.z);
            } else {
                waterDepth = 0;
            }
            Configure.Instance.PlayerLocationDepth = waterDepth;

            if (backbag) {
                // The backbag gets its own AudioSource routed through the SoundTable mixer group
                // and kept silent until played.
                AudioSource backbagSource = backbag.gameObject.AddComponent<AudioSource>();
                backbagSource.playOnAwake = false;
                backbagSource.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
            } else {
                Debug.LogError("No backbag found for userplayer, online[host,client]:" + Configure.Instance.IsOnline + "[" + isServer + "," + isClient + "]");
            }

            // Gives listeners the starting drillability and state before any movement happens.
            if (EnterDrillableArea != null)
                EnterDrillableArea(CanDrillAtPoint(transform.position));

            if (StateChange != null)
                StateChange(myState);
        }

        //Load inventory.
        if (Inventory == null) {
            // A local player that returned early on Configure.Dedicated never gets this far, so
            // its Inventory, drill and level registration stay unset. The local copy uses the
            // saved user inventory; remote copies get a new one with OpenEverything called on it.
            if (isLocalPlayer) {
                Inventory = UserPlayerConfigure.Instance.UserInventory;
            } else {
                Inventory = new PlayerInventory();
                Inventory.OpenEverything();
            }
        }

        // The jig is read before the competition rules below may equip a replacement.
        ItemManager.Item jig = ItemManager.Instance.GetItem(Inventory.EquippedJig);
        CompetitionType type = Game.CurrentCompetition.competitionType;
        InitDrill();

        //Limit the equipment if Only_Balanced mode.
        if (type == CompetitionType.Only_Balanced) {
            // Only_Balanced: an ultralight rod is swapped for the default rod, and any non-balance
            // jig for the default balanced jig.
            ItemManager.Item rod = ItemManager.Instance.GetItem(Inventory.EquippedRod);
            if (rod.HasDetail("ultralight")) {
                Inventory.EquipItem(ItemManager.Instance.GetItemID(ItemManager.ROD, ItemManager.DEFAULT_ROD));
            }

            if (jig.type != ItemManager.JIG_BALANCE) {
                Inventory.EquipItem(ItemManager.Instance.GetItemID(ItemManager.JIG_BALANCE, ItemManager.DEFAULT_BALANCED));
            }
        }

        // Only_Mormushka: any other jig type is swapped for the default mormushka.
        if (type == CompetitionType.Only_Mormushka && jig.type != ItemManager.JIG_MORMUSHKA) {
            Inventory.EquipItem(ItemManager.Instance.GetItemID(ItemManager.JIG_MORMUSHKA, ItemManager.DEFAULT_MORMUSHKA));
        }

        if (Configure.Instance.IsOnline) {
            // Online, the navigation obstacle's size is zeroed.
            navObstacle.size = Vector3.zero;
        }

        // Registration waits until Configure.CurrentLevel exists, polling once per frame.
        StartCoroutine(WaitForLevelLoad());

        // Only the local copy has a marker by now, since OnStartLocalPlayer creates it.
        if (destinationMarker)
            destinationMarker.SetActive(true);
    }

    /// <summary>
    /// The local variable drill shadows the Drill field, hence this.drill below. An online local
    /// player listens for drill changes and sends its current drill at once; the component is then
    /// searched for recursively if Awake missed it, and the method stops if none exists.
    /// </summary>
    private void InitDrill() {
        ItemManager.Item drill = ItemManager.Instance.GetItem(Inventory.EquippedDrill);

        //Sync drill in multiplayer.
        if (Configure.Instance.IsOnline && isLocalPlayer) {
            Inventory.onDrillEquipped += SyncDrill;
            SyncDrill(drill);
        }

        if (!this.drill) {

            //Try to find the drill object from the children.
            this.drill = transform.GetComponentFromChildrenRecursive<Drill>();

            //If still not found, break.
            if (!this.drill)
                return;
        }

        // The owner equips its drill by index directly; other copies wait for the synced index.
        if (isLocalPlayer) {
            this.drill.EquipDrill(drill.index);
        } else {
            StartCoroutine(WaitForSyncDrill());
        }
    }

    /// <summary>
    /// Polls every frame until syncDrillIndex is positive; the default 0 counts as not yet
    /// received.
    /// </summary>
    private IEnumerator WaitForSyncDrill() {
        while (syncDrillIndex <= 0)
            yield return null;

        drill.EquipDrill(syncDrillIndex);
    }

    /// <summary>
    /// Polls every frame until a level exists, then adds this player to it.
    /// </summary>
    private IEnumerator WaitForLevelLoad() {
        while (Configure.Instance.CurrentLevel == null)
            yield return null;

        Configure.Instance.CurrentLevel.AddPlayer(this);
    }

    /// <summary>
    /// Runs only on the owning client; iAmLocal gates the saves and achievements in
    /// OnCompetitionEnd and OnCompetitionQuit.
    /// </summary>
    public override void OnStartLocalPlayer() {
        base.OnStartLocalPlayer();
        iAmLocal = true;

        // The SyncVar reaches every copy, whose Start deactivates the object when it is true.
        Networkdedicated = Configure.Instance.Dedicated;

        //Server may be already running. Send acknowledge message to 
        //start the level for ourself if the level is already running.
        if (LevelScene.HasStarted) {
            // For a late join: the server is asked for a sync when the level has already started.
            NetworkManager.singleton.client.Send(NetMessageType.CLIENT_PLAYER_NEED_SYNCING, new EmptyMessage());
        }

        SkyboxController.Init(this);

        statCounter = gameObject.AddComponent<PlayStatsCounter>();
        statCounter.SetPlayer(this);

        //Set ourself as the local player in the network manager's player manager.
        ((MyNetworkManager)NetworkManager.singleton).playerManager.localPlayer = this;

        //Instantiate a destination marker and assign it to this object.
        GameObject marker = Instantiate(Resources.Load("Prefabs/Effects/DestinationMarkerProjector")) as GameObject;
        // Detached so the marker stays at the destination instead of moving with the player; the
        // LookAt target one unit below points it straight down.
        marker.transform.parent = null; //Detach the marker from this object.
        marker.transform.LookAt(marker.transform.position - Vector3.up);
        DestinationMarker = marker.GetComponent<DestinationProjector>();

        //Sync name in multiplayer.
        CallCmd_ChangeMyName(playerName);

        //Sync position in multiplayer.
        if (Configure.Instance.IsOnline) {
            // Online, SyncPosition loops for the object's lifetime; offline Free competitions
            // start WaitForInit directly.
            StartCoroutine(SyncPosition());
        } else if (Game.CurrentCompetition.competitionType == CompetitionType.Free) {
            StartCoroutine(WaitForInit());
        }

        //Sync equipment between other players in multiplayer.
        Inventory = UserPlayerConfigure.Instance.UserInventory;
        if (!isServer) {
            // A non-host client sends five EQUIP_ITEM messages, for drill, hook, jig, lure and rod
            // in that order.
            NetworkManager.singleton.client.Send(NetMessageType.EQUIP_ITEM, new StringMessage(Inventory.EquippedDrill));
            NetworkManager.singleton.client.Send(NetMessageType.EQUIP_ITEM, new StringMessage(Inventory.EquippedHook));
            NetworkManager.singleton.client.Send(NetMessageType.EQUIP_ITEM, new StringMessage(Inventory.EquippedJig));
            NetworkManager.singleton.client.Send(NetMessageType.EQUIP_ITEM, new StringMessage(Inventory.EquippedLure));
            NetworkManager.singleton.client.Send(NetMessageType.EQUIP_ITEM, new StringMessage(Inventory.EquippedRod));
        }

        if (Configure.Instance.VR) {
            GameObject projector = Instantiate(Resources.Load("Prefabs/Effects/VRPlayerProjector")) as GameObject;
            projector.transform.parent = transform;
            // In VR a projector is parented to the player 10 units above it.
            projector.transform.localPosition = Vector3.up * 10;
        }
    }

    /// <summary>
    /// Handler for Inventory.onDrillEquipped and for the first sync in InitDrill; only the item's
    /// index goes over the network.
    /// </summary>
    private void SyncDrill(ItemManager.Item drill) {
        CallCmd_SyncDrill(drill.index);
    }

    [Command]
    private void Cmd_SyncDrill(int drillIndex) {
        // The Network setter runs SetMultiplayerDrill on the server before storing the SyncVar,
        // whose hook then fires on the clients.
        NetworksyncDrillIndex = drillIndex;
    }

    /// <summary>
    /// SyncVar hook: only copies that are not the owner equip the drill, since the owner equipped
    /// it in InitDrill.
    /// </summary>
    private void SetMultiplayerDrill(int drillIndex) {
        if (!isLocalPlayer)
            drill.EquipDrill(drillIndex);
    }

    //============================================================
    // Network functions
    //============================================================

    /// <summary>
    /// Syncs player's position to all clients.
    /// </summary>
    private IEnumerator SyncPosition() {
        // Once a second it compares against the last sent values and sends only what changed.
        // Unity's Vector3 inequality ignores differences below about 1e-5.
        WaitForSeconds syncIntervals = new WaitForSeconds(1);

        Vector3 lastSyncedPosition = transform.position;
        // Starts at zero, so the first pass sends the agent's destination unless it is exactly
        // zero.
        Vector3 lastSyncedDestination = Vector3.zero;
        while (true) {

            if (lastSyncedPosition != transform.position) {
                CallCmd_SyncPosition(transform.position);
                lastSyncedPosition = transform.position;
            }

            if (lastSyncedDestination != navigation.destination) {
                CallCmd_SyncDestination(navigation.destination);
                lastSyncedDestination = navigation.destination;
            }

            yield return syncIntervals;
        }
    }

    /// <summary>
    /// The server sends back its own position, not the client's, when the two are more than 3 units
    /// apart. Client at (10,0,0) and server copy at (5,0,0) gives a distance of 5, so every copy,
    /// the owner included, is set to (5,0,0).
    /// </summary>
    [Command]
    private void Cmd_SyncPosition(Vector3 pos) {

        //Sync only when the distance between position on client and the
        //position on server is over 3.
        if (Vector3.Distance(pos, transform.position) > 3) {
            CallRpc_SyncPosition(transform.position);
        }
    }

    /// <summary>
    /// Relays the destination unchanged to every client.
    /// </summary>
    [Command]
    private void Cmd_SyncDestination(Vector3 newPos) {
        CallRpc_SyncDestination(newPos);
    }

    [ClientRpc]
    private void Rpc_SyncPosition(Vector3 pos) {
        // Applied on every copy, including the owner's.
        transform.position = pos;
    }

    [ClientRpc]
    private void Rpc_SyncDestination(Vector3 newPos) {
        // The owner moves itself and ignores the echo; other copies ignore it while disabled,
        // drilling or fishing.
        if (!isLocalPlayer) {
            if (myState == PlayerState.Disabled || myState == PlayerState.Drilling || myState == PlayerState.Fishing)
                return;

            StartRunning(newPos);
            destinationPosition = newPos;
        }
    }

    [Command]
    private void Cmd_ChangeMyName(string newName) {
        CallRpc_ChangeMyname(newName);
    }

    /// <summary>
    /// Sets the synced name and also renames the GameObject, so hierarchy names follow the player
    /// names.
    /// </summary>
    [ClientRpc]
    private void Rpc_ChangeMyname(string newName) {
        NetworkplayerName = newName;
        gameObject.name = playerName;
    }

    //============================================================
    // User interactions
    //============================================================

    protected void OnDestroy() {
        // Remote copies never added these handlers; removing a handler that was never added leaves
        // the delegate unchanged.
        KeyBindings.Instance.GetKey("drill").onTriggered -= HotkeyDrill;
        KeyBindings.Instance.GetKey("jump").onTriggered -= PlayJumpAnim;
        LevelScene.OnCompetitionQuit -= OnCompetitionQuit;

        if (Configure.Instance.IsOnline) {
            Inventory?.onDrillEquipped -= SyncDrill; // none where Start stopped early (the dedicated server's player)

            // Drops the player from the level when one is loaded.
            if (Configure.Instance.CurrentLevel != null) {
                Configure.Instance.CurrentLevel.RemovePlayer(this);
            }
        }
    }

    /// <summary>
    /// Ignored inside a hut or while an arrival callback is pending.
    /// </summary>
    private void HotkeyDrill() {
        if (IsInHut || onReachedDestination != null)
            return;

        //Check velocity, because if the player is walking on a path, and the player presses drill,
        //the drill will be done immediately at the player's position
        if(navigation.velocity == Vector3.zero) {
            // Standing still drills at once; while the agent is moving, the flag defers drilling
            // to HasReachedDestination.
            Drill();
        } else {
            StartDrillingOnStop = true;
        }
    }

    /// <summary>
    /// The jump goes through the server so the animation plays on every copy.
    /// </summary>
    private void PlayJumpAnim() {
        CallCmd_Jump();
    }

    [Command]
    private void Cmd_Jump() {
        CallRpc_Jump();
    }

    [ClientRpc]
    private void Rpc_Jump() {
        // Only copies that are idle or disabled play the jump sound and trigger.
        if(myState == PlayerState.Idle || myState == PlayerState.Disabled) {
            AudioClipInfo clip = SoundTable.GetClip("jump_male");
            audioSource.PlayOneShot(clip.clip, clip.volume);

            animator.SetTrigger("Jump");
        }
    }

    /// <summary>
    /// Dedicated instances change nothing. The current position is sent first so other copies stop
    /// where the player stands before the mode switch. The depth lookup after the switch expects
    /// CurrentLevel to be loaded.
    /// </summary>
    public void ToggleCameraMode(bool rts) {
        if (Configure.Instance.Dedicated) return;

        CallCmd_SyncDestination(transform.position);
        if (rts) {
            SetRTSMovement();
        } else {
            SetCombinedMovement();
        }

        //Update waterDepth.
        waterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(transform.position.x, transform.position.z);

        //Update drillable area.
        if (EnterDrillableArea != null)
            EnterDrillableArea(CanDrillAtPoint(transform.position));
    }

    /// <summary>
    /// Called when the rts camera mode is activated.
    /// </summary>
    private void SetRTSMovement() {
        // RTS mode turns the obstacle off and the agent on in the same frame, then clears any
        // path.
        StartDrillingOnStop = false;

        navObstacle.enabled = false;
        navigation.enabled = true;

        navigation.ResetPath();
    }

    /// <summary>
    /// Called when user switches from RTS to 3rd person.
    /// </summary>
    private void SetCombinedMovement() {
        // Identical to SetWasdMovement: the drill flag and obstacle are cleared and EnableWasd
        // turns the agent on.
        StartDrillingOnStop = false;
        NavigationObstacleEnabled = false;

        if (navigation.enabled)
            navigation.ResetPath();

        StartCoroutine(EnableWasd());
    }

    private void SetWasdMovement() {
        StartDrillingOnStop = false;
        NavigationObstacleEnabled = false;

        if (navigation.enabled)
            navigation.ResetPath();

        StartCoroutine(EnableWasd());
    }

    /// <summary>
    /// Waits two frames between turning the obstacle off and turning the agent on; the path is
    /// cleared once the agent is running.
    /// </summary>
    private IEnumerator EnableWasd() {
        navObstacle.enabled = false;

        yield return null;
        yield return null;

        navigation.enabled = true;
        navigation.ResetPath();
    }

    /// <summary>
    /// Expects a UserPlayerFishingLogic on the same GameObject and links it back to this player.
    /// </summary>
    protected override void InitFishingLogic() {
        fishingLogic = GetComponent<UserPlayerFishingLogic>();
        fishingLogic.SetPlayer(this);
    }

    //============================================================
    // Spots and movement
    //============================================================

    protected override void Update() {
        //Adjust walk animation based on speed.
        animator.SetFloat("WalkSpeed", Mathf.Clamp(navigation.velocity.magnitude / 1.8f, 0.5f, 50));
        // These two run for every copy before the early return. WalkSpeed is speed/1.8 clamped to
        // 0.5–50, so a speed of 0.9 gives 0.5 and 3.6 gives 2.
        animator.SetFloat("Speed", navigation.velocity.magnitude);

        //Don't do automatic movement for remote players.
        if (!isLocalPlayer && Configure.Instance.IsOnline)
            return;

        // Offline, non-local copies still track prevState, but only the local one raises
        // StateChange.
        if(myState != prevState) {
            prevState = myState;

            if(isLocalPlayer && StateChange != null)
                StateChange(myState);
        }

        if (isLocalPlayer) {
            // movementType turns input into agent motion each frame.
            movementType.Update(navigation);

            // The marker is hidden whenever the agent has no path, whatever the state.
            if ((myState == PlayerState.Idle && !navigation.hasPath) || !navigation.hasPath) {
                destinationMarker.SetAlpha(0);
            }

            if(Configure.Instance.VR && allowAutoTeleport && followCam) {
                // In VR the camera teleports once it is farther than 2 × (7.5 + its y scale); with
                // scale 1 that is 17 units.
                if(Vector3.Distance(transform.position, followCam.transform.position) > 
                    2 * (7.5f + followCam.transform.lossyScale.y)) {
                    followCam.TeleportNear(transform.position);
                }
            }
        }
    }

    protected void SetMarkerAlpha(float distance) {
        // Mathf.Lerp clamps t to 0–1: distance 1.5 gives t 0.5 and alpha 0.5; 1 or less gives 0; 2
        // or more gives 1.
        float alpha = Mathf.Lerp(0f, 1f, (distance - destinationFadeOff) / (destinationFadeStart - destinationFadeOff));
        destinationMarker.SetAlpha(alpha);
    }

    /// <summary>
    /// Projects a RayCastHit to the world.
    /// </summary>
    protected virtual RaycastHit RayToWorld(Vector3 screenPos) {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        // The ray reaches at most 100 units; on a miss the default hit is returned, with point
        // zero, which MoveToMouse rejects.
        Physics.Raycast(ray, out hit, 100f);

        return hit;
    }

    /// <summary>
    /// The default argument is an empty hit, which the point check below stops. A click must clear
    /// UI, state and touch checks, lie within 1 unit of the NavMesh and hit either the terrain
    /// layer or a collider named DrillHole…; anything else returns without moving.
    /// </summary>
    public virtual void MoveToMouse(RaycastHit hit = new RaycastHit()) {

        //Don't move if over a GUI element.
        if (ScreenManager.Instance.EventSystem.IsPointerOverGameObject())
            return;

        //Don't move if fishing.
        if (CurrentState != PlayerState.Disabled && CurrentState != PlayerState.Idle)
            return;

        //Don't move if clicking UI
        if(Input.touchCount > 0) {
            // Any touch over a UI element cancels the move.
            for(int i=0; i < Input.touchCount; i++) {
                if(EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId)) {
                    return;
                }
            }
        }

        NavMeshHit meshHit;
        if(!NavMesh.SamplePosition(hit.point, out meshHit, 1f, int.MaxValue))
            return;

        //Check if hit points to ground.
        if (hit.point == Vector3.zero)
            return;

        // A new click cancels any pending drill until a hole click sets the flag again.
        StartDrillingOnStop = false;

        //Check if player clicks the terrain.
        if (hit.collider.gameObject.layer == terrainLayer) {
            // A terrain click leaves any hole unassigned when not busy and drops the target hole
            // and arrival callback.
            destinationPosition = hit.point;
            destinationMarker.SetPosition(hit.point);
            SetMarkerAlpha(Vector3.Distance(transform.position, hit.point));

            //Check if we don't have any holes assigned.
            if (myState == PlayerState.Idle || myState == PlayerState.Disabled)
                SetMyHole(null);

            targetHole = null;
            onReachedDestination = null;
        }
        //Check if player clicks a drillable hole.
        else if (hit.collider.name.StartsWith("DrillHole")) {
            // An occupied hole is rejected before anything changes.
            DrillHole currentHole = hit.transform.GetComponent<DrillHole>();

            //Check whether this hole is already occupied.
            if (currentHole.Occupied) {
                return;
            }

            targetHole = currentHole;

            //If we haven't already assigned ourselves to any holes, assign us to this hole.
            if (myState == PlayerState.Idle || myState == PlayerState.Disabled)
                SetMyHole(currentHole);

            // The player stops 0.05 units short of the hole centre, on its own side: hole at
            // (10,0,0) and player at (0,0,0) give (9.95,0,0).
            destinationPosition = targetHole.transform.position - (targetHole.transform.position - myTransform.position).normalized * 0.05f;
            destinationMarker.SetPosition(targetHole.transform.position);
            StartDrillingOnStop = true;
            onReachedDestination = null;
        } else {
            return;
        }

        // Other copies get the clicked point, not the offset destination.
        CallCmd_SyncDestination(hit.point);
        // A player that is idle or disabled runs now; otherwise the run waits until the player is
        // Idle.
        if (myState == PlayerState.Idle || myState == PlayerState.Disabled) {
            StartRunning(destinationPosition);
        } else {
            StartCoroutine(StartRunningWhenIdle());
        }

        //Send update state to UI - don't send if we're fishing.
        if (myState != PlayerState.Fishing && EnterDrillableArea != null)
            EnterDrillableArea(CanDrillAtPoint(destinationPosition));
    }

    /// <summary>
    /// Moves the player.
    /// </summary>
    /// <param name="target">Movement.</param>
    public void Move(Vector3 target) {
        // Keyboard movement moves the agent by an offset; only the owner acts.
        if (isLocalPlayer) {
            navigation.Move(target);

            //Send the new position every 0.1 seconds when moving with keyboard.
            if (lastKeyboardSync + SYNC_KEYBOARD_MOVE_INTERVAL < Time.time) {
                // Throttled to one sync per 0.1 s: last sync 4.85 and time 5.00 give 4.95 < 5.00,
                // so it sends position plus offset.
                CallCmd_SyncDestination(transform.position + target);
                lastKeyboardSync = Time.time;
            }
        }
    }

    /// <summary>
    /// Waits for the player to become idle before the player starts running.
    /// </summary>
    private IEnumerator StartRunningWhenIdle() {
        // Polls each frame; the run uses destinationPosition as it stands once Idle is reached.
        while (myState != PlayerState.Idle)
            yield return null;

        //Free the drillpoint if the player wants to move away.
        if (MyHole != null)
            MyHole.Occupied = false;

        StartRunning(destinationPosition);
    }

    /// <summary>
    /// Calculates if the player is arrived at destination.
    /// </summary>
    public virtual void CheckDestination() {
        // The straight-line distance drives the marker fade while moving.
        destinationDistance = Vector3.Distance(destinationPosition, myTransform.position);

        if (MovementEnabled && myState != PlayerState.Idle && myState != PlayerState.Disabled) {
            SetMarkerAlpha(destinationDistance);
        }

        //Check if navigation destination is on navigable mesh.
        NavMeshHit hit;
        // A destination more than 0.5 units from the NavMesh is abandoned: the drill flag is
        // cleared and the player arrives where it is.
        bool meshHit = NavMesh.SamplePosition(destinationPosition, out hit, 0.5f, int.MaxValue);

        if (!meshHit) {
            StartDrillingOnStop = false;
            HasReachedDestination();
            myState = PlayerState.Idle;
        }

        // Arrival needs both the agent's remaining path below its stopping distance and a
        // straight-line gap under 1 unit. Both callers set Idle only after HasReachedDestination
        // returns, so the callback there sees the earlier state.
        if (navigation.enabled && navigation.remainingDistance < navigation.stoppingDistance && destinationDistance < 1f) {
            HasReachedDestination();
            myState = PlayerState.Idle;
        }
    }

    /// <summary>
    /// Called when we have arrived at destination.
    /// </summary>
    protected virtual void HasReachedDestination() {
        // The marker is hidden and disabled, then the water depth is refreshed at the stop point.
        destinationMarker.SetAlpha(0);

        Configure conf = Configure.Instance;
        destinationMarker.SetEnabled(false);

        waterDepth = conf.CurrentLevel.GetWaterDepth(myTransform.position.x, myTransform.position.z);
        conf.PlayerLocationDepth = waterDepth;

        //Start drilling.
        if (StartDrillingOnStop && CanDrillAtPoint(transform.position))
            Drill();

        // In VR a disabled player's camera is brought to where it stopped.
        if(Configure.Instance.VR) {
            if (myState == PlayerState.Disabled && allowAutoTeleport && followCam) {
                followCam.TeleportNear(transform.position);
            }
        }

        // Runs last, after any drilling has started.
        if(onReachedDestination != null)
            onReachedDestination(this, myState);
    }

    /// <summary>
    /// Controls whether NavMeshAgent is active.
    /// </summary>
    protected override IEnumerator DisableNavigation() {
        // Outside the RTS camera the agent stays enabled instead of using the base behaviour.
        if (!Configure.Instance.RTSCamera) {
            navigation.enabled = true;
        } else {
            yield return StartCoroutine(base.DisableNavigation());
        }
    }

    public override void Drill() {
        // A busy player only records the request, so a later stop drills.
        if (myState != PlayerState.Idle) {
            StartDrillingOnStop = true;
            return;
        }

        //If we are assigned to a hole, and the hole is occupied, break.
        if (MyHole != null && MyHole.Occupied) {
            // Drilling into an own hole that is occupied cancels the request.
            StartDrillingOnStop = false;
            return;
        }

        // Depth is refreshed before CanDrillAtPoint checks the spot.
        WaterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(myTransform.position.x, myTransform.position.z);

        if (!CanDrillAtPoint(transform.position))
            return;

        // The drill goes through the server, so base.Drill runs on every copy through Rpc_Drill.
        CallCmd_Drill();

        if (EnterDrillableArea != null && isLocalPlayer)
            EnterDrillableArea(false);

        // Clears any remaining path so the player stays at the hole.
        if (navigation.enabled)
            navigation.ResetPath();
    }

    [Command]
    private void Cmd_Drill() {
        CallRpc_Drill();
    }

    [ClientRpc]
    private void Rpc_Drill() {
        base.Drill();
    }

    [Command]
    private void Cmd_ExitFishing() {
        CallRpc_ExitFishing();
    }

    [ClientRpc]
    private void Rpc_ExitFishing() {
        // Runs base.ExitFishing on every copy.
        base.ExitFishing();

        //If the game is pirated, speed is reduced further each time
        //the player exits fishing.
        if (Configure.Instance.Pirated) {
            // maxSpeed is multiplied by the factor before the factor drops: exits give ×1.0, ×0.9,
            // ×0.8, so after three exits the speed is 0.72 of the start.
            maxSpeed *= pirateSpeedMultiplier;
            pirateSpeedMultiplier -= 0.1f;
        }
    }

    /// <summary>
    /// Entering fishing cancels pending drilling and makes sure the fishing logic runs.
    /// </summary>
    public override void EnterFishing() {
        base.EnterFishing();
        StartDrillingOnStop = false;

        if (!fishingLogic.enabled) {
            fishingLogic.enabled = true;
        }
    }

    public override void ExitFishing() {
        //Break this, if player won't have a drilling spot.
        if (myState == PlayerState.Disabled)
            return;

        // Outside RTS mode the stopped agent resumes with an empty path.
        if (!Configure.Instance.RTSCamera) {
            navigation.Resume();
            navigation.ResetPath();
        }

        //Reset AI.
        Configure.Instance.CurrentLevel.EnterScene();

        //Update UI.
        if (EnterDrillableArea != null && isLocalPlayer)
            EnterDrillableArea(true);

        // The local steps above run first; the shared exit then reaches every copy through the
        // server.
        CallCmd_ExitFishing();
    }

    /// <summary>
    /// Called while player is exiting fishing.
    /// </summary>
    public override IEnumerator ExitingFishing() {
        yield return StartCoroutine(base.ExitingFishing());

        // The hole is freed only after the base exit coroutine has finished.
        if (MyHole != null)
            MyHole.Occupied = false;
    }

    /// <summary>
    /// Changes the player's destination on all clients.
    /// </summary>
    /// <param name="newPosition">New position.</param>
    public override bool SetDestination(Vector3 newPosition) {

        //Don't allow changing the destination if player is disabled.
        if (myState == PlayerState.Disabled || myState == PlayerState.Drilling || myState == PlayerState.Fishing)
            return false;

        // Remote copies return true without moving; the owner syncs, moves the marker 10 units
        // above the point and runs there.
        if(isLocalPlayer) {

            //Send the new position to other clients.
            CallCmd_SyncDestination(newPosition);

            //Move the destination marker, if not null.
            if(destinationMarker) {
                destinationMarker.transform.position = newPosition + Vector3.up * 10;
            }

            StartRunning(newPosition);
            destinationPosition = newPosition;
        }

        return true;
    }

    public DestinationProjector DestinationMarker {
        get {
            return destinationMarker;
        }

        set {
            destinationMarker = value;
        }
    }

    /// <summary>
    /// Defers base.OnCompetitionStart to WaitForInit.
    /// </summary>
    protected override void OnCompetitionStart() {
        StartCoroutine(WaitForInit());
    }

    private IEnumerator WaitForInit() {

        //Wait for this object to start on all clients if competition is free.
        if (Game.CurrentCompetition.competitionType == CompetitionType.Free) {
            // Free competitions wait 0.1 s so this object has started on every client.
            yield return new WaitForSeconds(0.1f);
        }

        base.OnCompetitionStart();

        //Update UI.
        if (EnterDrillableArea != null && isLocalPlayer)
            EnterDrillableArea(CanDrillAtPoint(transform.position));

        // Movement is enabled and the agent replaces the obstacle with an empty path.
        MovementEnabled = true;

        navObstacle.enabled = false;
        navigation.enabled = true;
        navigation.ResetPath();
    }

    [Server]
    public override void AddCaughtFish(CaughtFish fish) {
        // Outside an active server it only logs a warning and returns.
        if (!NetworkServer.active) {
            Debug.LogWarning("[Server] function 'System.Void UserPlayer::AddCaughtFish(CaughtFish)' called on client");
            return;
        }
        base.AddCaughtFish(fish);
    }

    protected override void OnCompetitionEnd() {
        base.OnCompetitionEnd();
        // The achievement needs at least one entry and every value true; an empty dictionary does
        // not qualify.
        if (iAmLocal) {
            //Check for Fish Machina achievement
            bool complete = caughtFishFromMyHoles.Count > 0;

            foreach(var pair in caughtFishFromMyHoles) {
                if(!pair.Value) {
                    complete = false;
                    break;
                }
            }

            if(complete) {
                AchievementManager.Instance.FishMachina();
            }
        }

        // The quit steps also run at every competition end.
        OnCompetitionQuit();
    }

    /// <summary>
    /// The luck timer resets on every copy; the local copy then saves fish, adds walked distance
    /// and drilled holes to achievements, and sends analytics and statistics.
    /// </summary>
    protected void OnCompetitionQuit() {

        //Reset luck timer
        Configure.Instance.luckTimer = 0f;

        //Save caught to inventory
        if (iAmLocal) {
            foreach (CaughtFish fish in caughtFishes) {
                CaughtFishManager.Instance.AddCaughtFish(fish);
            }

            //Add distance walked/holes drilled
            AchievementManager.Instance.DistanceWalked += DistanceWalked;
            AchievementManager.Instance.HolesDrilled += HolesDrilled;

            SendAnalyticsData();
            DatabaseConnection.GetConnection("FishStatistics.db", true).AddStats(statistics.ToArray());
        }

        if (destinationMarker) {
            destinationMarker.SetEnabled(false);
        }

        // Every copy leaves the competition disabled and unable to move.
        MovementEnabled = false;
        myState = PlayerState.Disabled;
    }

    [ClientRpc]
    protected override void Rpc_AddCaughtFish(CaughtFish fish) {
        // The server's copy is skipped here.
        if (!isServer)
            caughtFishes.Add(fish);

        if (statistics == null)
            statistics = new List<FishStatistic>();

        // Only the owner records statistics, and only when a terrain size is available from the
        // level or the active terrain.
        if (isLocalPlayer) {
            Vector3 terrainSize;

            if (Configure.Instance.CurrentLevel) {
                terrainSize = Configure.Instance.CurrentLevel.TerrainSize;
            } else if (Terrain.activeTerrain) {
                terrainSize = Terrain.activeTerrain.terrainData.size;
            } else {
                return;
            }

            // Coordinates are normalised by terrain size: x 250 on a 500-wide terrain gives 0.5.
            // Bait is recorded only while baitState is under 5, the map falls back to the scene
            // name, and the time uses local time in a sortable format.
            statistics.Add(new FishStatistic() {
                FishID = (int)fish.Type,
                Season = (int)Game.CurrentCompetition.season,
                DayTime = (int)Game.CurrentCompetition.timeOfDay,
                Sky = (int)OnlineGameManager.Instance.Sky,
                Temperature = OnlineGameManager.Instance.Temperature,
                WindSpeed = OnlineGameManager.Instance.WindSpeed,
                WindRotation = OnlineGameManager.Instance.WindRotation,
                Weight = fish.Size,
                CoordX = transform.position.x / terrainSize.x,
                CoordY = transform.position.z / terrainSize.z,
                Depth = fishingLogic.HookDepth,
                DateTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                Rod = Inventory.EquippedRod,
                Jig = Inventory.EquippedJig,
                Bait = fishingLogic.baitState < 5 ? Inventory.EquippedBait : string.Empty,
                Map = string.IsNullOrEmpty(Configure.Instance.ActiveLevel) ? SceneManager.GetActiveScene().name : Configure.Instance.ActiveLevel,
                Hook = Inventory.EquippedHook
            });
        }
    }

    public void ClearFishList() {
        caughtFishes.Clear();

        // Non-server clients also ask the server to clear its list.
        if(!NetworkServer.active)
            CallCmd_ClearFishList();
    }

    [Command]
    private void Cmd_ClearFishList() {
        caughtFishes.Clear();
    }

    //============================================================
    // Analytics events
    //============================================================

    public override void OverrideMovement(Vector3 newPosition) {
        // After the base override the marker is hidden and other copies get the new position as a
        // destination.
        base.OverrideMovement(newPosition);

        if (destinationMarker) {
            destinationMarker.SetEnabled(false);
            destinationMarker.SetAlpha(0);
        }

        CallCmd_SyncDestination(newPosition);
    }

    private void SendAnalyticsData() {
        Analytics.Event("player_character", "charactermodel", Configure.Instance.ActiveCharacter);
        Analytics.Event("player_character", "hat", "hat" + hatIndex);

        // Online takes precedence over tournament, and anything else counts as single offline.
        string game_type = string.Empty;
        if (Configure.Instance.IsOnline) {
            game_type = "Online";
        } else if (Game.CurrentCompetition.isTournament) {
            game_type = "Tournament";
        } else {
            game_type = "Single_Offline";
        }
        Analytics.Event("game_type", "game_type", game_type);

        // VR reports the drilling mode; other setups report the camera mode.
        if(Configure.Instance.VR) {
            Analytics.Event("Drilling", "Drilling", Configure.Instance.ManualDrilling ? "Manual" : "Automatic");
        } else {
            Analytics.Event("CameraMode", "CameraMode", Configure.Instance.RTSCamera ? "RTS" : "Third person");
        }

        // Only the server or host reports the fish fight setting.
        if (isServer) {
            Analytics.Event("Fishfight", "Fishfight", Configure.Instance.FishFights ? "On" : "Off");
        }
    }

    /// <summary>
    /// Returns -1 without a stats counter, which only the local copy adds.
    /// </summary>
    public float DistanceWalked {
        get {
            if(statCounter != null)
                return statCounter.DistanceWalked;

            return -1;
        }
    }

    /// <summary>
    /// Returns -1 without a stats counter, as DistanceWalked does.
    /// </summary>
    public int HolesDrilled {
        get {
            if (statCounter != null)
                return statCounter.Holes;

            return -1;
        }
    }
}
