/*
 * Runs the user's side of fishing over UNet. Local input (rod shakes, scroll-wheel depth, mouse or
 * VR reeling) is gathered on the owning client and sent through the CallCmd_ wrappers, which run
 * the command body directly when SendCommand returns false. The server applies nibble, bite,
 * move-bonus and lure state and reports outcomes through Rpc_GotFish. When fights are enabled, a
 * server bite starts a client-side FishFight (or VR_QTEFight) coroutine, which ends through
 * EndFishFight, Cmd_EndFishFight and Rpc_GotFish. A ring buffer of VR controller heights, sampled
 * in Update, feeds reel bonuses and pull detection.
 */
#pragma warning disable 618
#pragma warning disable 168
using System.Collections;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Player fishing logic regarding fishing from the user perspective. Uses UNet.
/// </summary>
public class UserPlayerFishingLogic : PlayerFishingLogic
{
    #region CONSTANTS
    /// <summary>
    /// The local player batches rod movement in localMovementAccumulation and sends it at most once
    /// per this many seconds of frame time.
    /// </summary>
    private const float SEND_ROD_MOVEMENT_INTERVAL = 0.2f;
    /// <summary>
    /// Cmd_MoveRod starts the 3-second scare window once moveBonus.rodMoveAccumulation rises above
    /// this value.
    /// </summary>
    protected const float ROD_MOVE_THRESHOLD = 4f;
    /// <summary>
    /// Scales each received rod movement before it is added to moveBonus.rodMoveAccumulation.
    /// </summary>
    protected const float RAGE_MULTIPLIER = 0.2f;
    /// <summary>
    /// Seconds between VR controller height samples in Update.
    /// </summary>
    private const float CACHE_HEIGHT_INTERVAL = 0.1f;
    private const int CACHE_HEIGHT_COUNT = 150; // 150 * 0.1f -> we save values over a 15 second period.
    #endregion CONSTANTS

    /// <summary>
    /// Seconds left before Eat may run again; UpdateEat counts it down and keeps it within 0 to 1.
    /// </summary>
    protected float eatCooldown;
    /// <summary>
    /// Time.time after which a nibbling fish is dropped in UpdateServer; -1 means no deadline is
    /// running, and Eat only sets a new one in that state.
    /// </summary>
    [SyncVar]
    protected float fishGotAwayTime;
    /// <summary>
    /// Seconds left in the window where the server keeps clearing the nibbling fish after heavy rod
    /// movement; -1 cancels it during a fight.
    /// </summary>
    protected float moveThresholdTimer;
    /// <summary>
    /// Created on the server by SetMoveBonusMethod from the equipped jig; it stores the rod move
    /// accumulation and last move time that drive miscBonus.
    /// </summary>
    protected JigMoveBonus moveBonus;
    /// <summary>
    /// Rod movement gathered on the local client since the last Cmd_MoveRod send.
    /// </summary>
    protected float localMovementAccumulation;
    private float sendRodTimer;

    /// <summary>
    /// Meters per second passed to PutDown; FishFight reads it for reeling and the heavy rod branch
    /// scales it.
    /// </summary>
    private float reelSpeed;
    /// <summary>
    /// Running mean of controllerHeights, kept in step by adding (new - replaced) /
    /// CACHE_HEIGHT_COUNT for each sample instead of summing the buffer again.
    /// </summary>
    private float averageHeight = 1f;
    /// <summary>
    /// Ring buffer of CACHE_HEIGHT_COUNT controller heights; the slot at currentHeightIndex holds
    /// the newest sample.
    /// </summary>
    private float[] controllerHeights = new float[150];
    private int currentHeightIndex = 0;
    private float lastCacheTime = 0f;
    private SteamVR_TrackedController vrController;
    /// <summary>
    /// Reel multiplier used by FishFight; it is reset to 1 whenever reeling stops.
    /// </summary>
    private float rodMoveBonus = 1f;
    /// <summary>
    /// Hides the inherited flag; FishFight reels while the left mouse button state equals it, so
    /// true means reeling while the button is held.
    /// </summary>
    new private bool holdToReel = true;

    /// <summary>
    /// Handle of the running lure reset, kept so a new lure can stop the earlier timer.
    /// </summary>
    Coroutine resetLureCoroutine = null;
    /// <summary>
    /// One WaitForSeconds object reused by every lure reset.
    /// </summary>
    WaitForSeconds lureResetWait = new WaitForSeconds(25f);
    #region PROPERTIES
    public FishingScene Scene
    {
        get { return scene; }
        // Assigning a scene subscribes RodMovement to its rod-move event; OnExitScene removes the
        // handler.
        set { 
            scene = value;
            scene.OnRodMove += RodMovement;
        }
    }
    #endregion

    #region START

    public override void Start()
    {
        base.Start();
        // Online, only the server reads the fight setting; offline the local instance acts as
        // server and reads it itself.
        if (Configure.Instance.IsOnline)
        {
            if (isServer)
            {
                fishFights = Configure.Instance.FishFights;
            }
        }
        else
        {
            fishFights = Configure.Instance.FishFights;
        }

        // Cuts the inherited baseTimeIncrease by 20% each time Start runs.
        baseTimeIncrease *= 0.8f;
    }
    #endregion START

    #region ONENTERSCENE

    public void OnEnterScene()
    {
        // Each scene entry starts with the hook at the surface.
        HookDepth = 0f;

        if (scene != null)
        {
            scene.EnterScene();
            scene.OnRodMove += RodMovement;
        }
        else
        {
            // Without a scene only the static FishingScene.Init runs, and no rod-move handler is
            // subscribed here.
            FishingScene.Init();
        }

    }//OnEnterScene
    #endregion ONENTERSCENE

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        if (player == null)
        {
            player = GetComponent<Player>();
        }

        // These inventory subscriptions are removed again in OnDestroy.
        player.Inventory.onJigEquipped += ResetFishTimer;
        player.Inventory.onBaitUsed += OnBaitUsed;
        //this was sent from the base class because the equipped base needed to be initialized first
        if (!string.IsNullOrEmpty(player.Inventory.EquippedBait))
        {
            CallCmd_SetEquippedBait(ItemManager.Instance.GetItem(player.Inventory.EquippedBait).index);
            // 999 is the same bait state Eat writes when the bait is used up.
            CallCmd_SetBaitState(999);
        }
    }

    private void OnDestroy()
    {
        // Guards teardown of an object whose player or inventory was never set.
        if (player && player.Inventory != null)
        {
            player.Inventory.onBaitUsed -= OnBaitUsed;
            player.Inventory.onJigEquipped -= ResetFishTimer;
        }
    }

    private void OnBaitUsed(ItemManager.Item bait)
    {
        if (player == null)
        {
            player = GetComponent<UserPlayer>();
        }
        if (!string.IsNullOrEmpty(player.Inventory.EquippedBait))
        {
            CallCmd_SetEquippedBait(ItemManager.Instance.GetItem(player.Inventory.EquippedBait).index);
            // Newly applied bait restarts at state 1, which Eat then raises with each nibble.
            CallCmd_SetBaitState(1);
        }
    }

    #region JIG EQUIP

    public override void OnJigEquipped(ItemManager.Item item)
    {
        if (item == null)
        {
            // A null jig falls back to default item 0; if that is missing too, nothing is sent to
            // the server.
            item = ItemManager.Instance.GetDefaultItem(0); //Mormushka
            if (item == null)
            {
                return;
            }
        }
        CallCmd_EquipItem(item.type, item.index);
    }
    public override void OnHookEquipped(ItemManager.Item item)
    {
        CallCmd_EquipItem(item.type, item.index);
        // Only type 7 items record their index locally; every item is still sent to the server.
        if (item.type == 7)
        {
            equippedHookIndex = item.index;
        }
    }

    public void CallCmd_EquipItem(int type, int index) { if (!SendCommand("Cmd_EquipItem", type, index)) Cmd_EquipItem(type, index); }

    [Command]
    protected void Cmd_EquipItem(int type, int index)
    {
        // The server applies jigs and type 7 items through the base class and then picks a move
        // bonus; other types only refresh the move bonus.
        if (ItemManager.IsJig(type))
        {
            base.OnJigEquipped(ItemManager.Instance.GetItem(type, index));
        }
        else if (type == 7)
        {
            base.OnHookEquipped(ItemManager.Instance.GetItem(type, index));
        }
        SetMoveBonusMethod();
    }

    [Server]
    protected void SetMoveBonusMethod()
    {
        // With no jig equipped the balanced bonus is used.
        if (equippedJig == null)
        {
            moveBonus = new BalancedMoveBonus();
            return;
        }

        // A jig type not listed here leaves the previous moveBonus in place.
        switch (equippedJig.type)
        {
            case 0: //Mormushka
                moveBonus = new MormushkaMoveBonus(this);
                break;
            case 2: //Vertical jig
                moveBonus = new VerticalMoveBonus();
                break;
            case 8: //Spoon
                moveBonus = new SpoonMoveBonus();
                break;
            case 1: //Gumbait
                moveBonus = new BalancedMoveBonus();
                break;
            case 9: //Spinner
                moveBonus = new SpinnerMoveBonus();
                break;
        }
    }

    #endregion JIG EQUIP

    #region PULL UP

    public override void PullUp()
    {
        // Pulling up is ignored while a fight runs; the depth is remembered before the server
        // command.
        if (fishFighting) { return; }
        prevHookDepth = HookDepth;
        CallCmd_PullUp();
    }

    public void CallCmd_PullUp() { if (!SendCommand("Cmd_PullUp")) Cmd_PullUp(); }

    [Command]
    protected void Cmd_PullUp()
    {
        base.PullUp();
        // The server clears the accumulated rod movement so the scare window starts fresh after
        // the rod comes back up.
        moveBonus.rodMoveAccumulation = 0f;
    }

    #endregion PULL UP

    #region GOT FISH

    /// <summary>
    /// SendRpc returning true also runs the RPC body on this instance.
    /// </summary>
    public void CallRpc_GotFish(int result, int type, float size, float scale) { if (SendRpc("Rpc_GotFish", result, type, size, scale)) Rpc_GotFish(result, type, size, scale); }

    [ClientRpc]
    protected void Rpc_GotFish(int result, int type, float size, float scale)
    {
        if (player == null)
        {
            player = GetComponent<UserPlayer>();
        }

        // Only the owning client updates the scene, achievements, chat and leaderboard.
        if (!isLocalPlayer)
        {
            return;
        }

        CaughtFish fish = new CaughtFish((Fishes)type, size, scale);

        switch (result)
        {
            case 1:
                AchievementManager.Instance.GotFish(fish);
                // scene.GotFish returns the experience, which goes into a chat message of the form
                // "type:size".
                float expFromFish = scene.GotFish(fish);
                ((MyNetworkManager)MyNetworkManager.singleton).SendChatMessage(((int)fish.Type).ToString() + ":" + fish.Size, ChatMessageType.GotFish, expFromFish);
                
                // A hole the player has tracked is marked as having produced a catch.
                if (player.caughtFishFromMyHoles.ContainsKey(player.MyHole))
                {
                    player.caughtFishFromMyHoles[player.MyHole] = true;
                }

                LeaderboardManager.Instance.UploadScore(Configure.Instance.ActiveLevel, fish.Type, fish.Size);
                break;
            // Result 0 and any unlisted result only put the rod back up without a fish.
            case 0:
                scene.PullUp(false);
                break;
            case 2:
                AchievementManager.Instance.FishLost();
                scene.FishGotAway();
                break;
            case 3:
                AchievementManager.Instance.FishLost();
                scene.Struggle(result);
                break;
            case 4:
                AchievementManager.Instance.FishLost();
                scene.LineBroke();
                break;
            default:
                scene.PullUp(false);
                break;
        }
    }

    #endregion GOT FISH

    #region PUT DOWN

    public virtual void PutDown(float reelMetersPerSecond, float depth)
    {
        HookDepth = depth;
        reelSpeed = reelMetersPerSecond;
        // The fight loop changes pitch with line stress; putting the rod down resets it.
        scene.rodMovement.audioSource.pitch = 1f;

        // The server suppresses miscBonus for as long as the hook takes to sink: for example 12 m
        // at 3 m/s gives 4 seconds.
        CallCmd_DisableFishtimer(HookDepth / reelMetersPerSecond);

        // Every slot and the mean are seeded with the current controller height so the running
        // mean stays equal to the buffer's average from the first sample.
        if (Configure.Instance.VR)
        {
            CheckVRController();
            float height = vrController.transform.position.y;
            averageHeight = height;
            for (int i = 0; i < CACHE_HEIGHT_COUNT; i++)
            {
                controllerHeights[i] = height;
            }
        }                                         
    }

    public void CallCmd_DisableFishtimer(float time) { if (!SendCommand("Cmd_DisableFishtimer", time)) Cmd_DisableFishtimer(time); }

    [Command]
    void Cmd_DisableFishtimer(float time)
    {
        // Clearing the deadline lets the next Eat start a new one.
        fishGotAwayTime = -1f;
        StartCoroutine(DisableFishTimer(time));
    }

    /// <summary>
    /// Zeroes miscBonus every frame until the given seconds have passed; coroutines resume after
    /// Update, so this zero follows the value UpdateServer writes in the same frame.
    /// </summary>
    IEnumerator DisableFishTimer(float time)
    {
        while (time > 0)
        {
            yield return null;
            time -= Time.deltaTime;
            miscBonus = 0f;
        }
    }

    public void SetFishGotAwayTime(float time)
    {
        CallCmd_SetFishGotAwayTime(time);
    }

    public void CallCmd_SetFishGotAwayTime(float time) { if (!SendCommand("Cmd_SetFishGotAwayTime", time)) Cmd_SetFishGotAwayTime(time); }

    [Command]
    void Cmd_SetFishGotAwayTime(float time)
    {
        fishGotAwayTime = time;
    }
    #endregion PUT DOWN

    #region UPDATE

    public void LeaveScene()
    {
        // prevHookDepth of -1 marks that no earlier depth is remembered.
        HookDepth = 0f;
        prevHookDepth = -1f;
       
    }
    public void OnExitScene()
    {
        // Removes the handler added when the scene was assigned or entered.
        scene.OnRodMove -= RodMovement;
        MyRodState = RodState.Up;
        player.ExitFishing();
    }

    [Client]
    protected void RodMovement(Vector3 moveDelta)
    {
        if (isLocalPlayer)
        {
            // Movement is damped by the slush on the water: a 0.4 move with 25% slush adds 0.3.
            localMovementAccumulation += (moveDelta.magnitude) * (1f - scene.SceneSlush.SlushPercent);
        }
    }

    public void CallCmd_MoveRod(float moveAmount) { if (!SendCommand("Cmd_MoveRod", moveAmount)) Cmd_MoveRod(moveAmount); }

    [Command]
    protected void Cmd_MoveRod(float moveAmount)
    {
        // Compares against the server's frame time; a move of at least 5 units per second of that
        // frame counts as active jigging.
        if (moveAmount >= 5f * Time.deltaTime)
        {
            moveBonus.lastMoveTime = Time.time;
        }
        // For example, sends of 2 each add 0.4, so the eleventh one (4.4) passes the threshold of
        // 4 if nothing else lowers the accumulation.
        moveBonus.rodMoveAccumulation += (moveAmount * RAGE_MULTIPLIER);
        if (moveBonus.rodMoveAccumulation > ROD_MOVE_THRESHOLD && !fishFighting)
        {
            // A hard shake outside a fight scares fish off for 3 seconds via UpdateServer.
            moveThresholdTimer = 3f;
        }
    }

    public override void Update()
    {
        if (Configure.Instance.VR)
        {
            // Samples are taken every CACHE_HEIGHT_INTERVAL seconds; the index is advanced first,
            // so the newest value ends up at currentHeightIndex.
            if (lastCacheTime + CACHE_HEIGHT_INTERVAL < Time.time && vrController)
            {

                float height = vrController.transform.position.y;

                currentHeightIndex++;
                if (currentHeightIndex >= CACHE_HEIGHT_COUNT)
                {
                    currentHeightIndex = 0;
                }

                // Replacing a slot that held 1.0 with 2.5 raises the mean by 1.5 / 150 = 0.01.
                averageHeight += (height - controllerHeights[currentHeightIndex]) / CACHE_HEIGHT_COUNT;
                controllerHeights[currentHeightIndex] = height;
                lastCacheTime = Time.time;
            }
        }


        // The scroll wheel moves the depth indicator unless the pointer is over UI or a fight is
        // running.
        if (isLocalPlayer && !ScreenManager.Instance.EventSystem.IsPointerOverGameObject() && !fishFighting)
        {
            float depthMove = Input.GetAxis("Mouse ScrollWheel");
            if (depthMove != 0 && scene)
            {
                scene.MoveDepthIndicator(depthMove);
            }
        }

        // During a rod transition only nibbles are processed; everything below needs the rod down.
        if (MyRodState == RodState.InTransition && isLocalPlayer)
        {
            UpdateEat();
            return; //Rod is moving
        }

        if (MyRodState != RodState.Down)
        {
            return; //Rod not in fishing position
        }

        if (isServer)
        {
            UpdateServer();
        }

        if (isLocalPlayer) //Local player
        {
            sendRodTimer += Time.deltaTime;
            // Subtracting the interval instead of zeroing keeps sends on a steady 0.2 s cadence,
            // and nothing is sent if the rod did not move.
            if (sendRodTimer >= SEND_ROD_MOVEMENT_INTERVAL)
            {
                if(localMovementAccumulation > 0f) {
                    CallCmd_MoveRod(localMovementAccumulation);
                    localMovementAccumulation = 0f;
                }
                sendRodTimer -= SEND_ROD_MOVEMENT_INTERVAL;
            }
            UpdateEat();
        }
    }

    public float MoveHook(float amount)
    {
        // The hook stays between the surface and the water depth: depth 9 plus 3 in 10 m of water
        // gives 10.
        HookDepth = Mathf.Clamp(HookDepth + amount, 0f, player.WaterDepth);
        return HookDepth;
    }

    private void UpdateEat()
    {
        // The decrement is applied to the field before Clamp01 stores the clamped result.
        eatCooldown = Mathf.Clamp01(eatCooldown -= Time.deltaTime);
        if (fishFighting) { return; }

        // While the nibble force is above 0.15 the rod is pulled every frame; Eat itself is
        // limited by its cooldown.
        if (nibbleForce > 0.15f) //Eat once
        {
            Eat();
            scene.PullRod(nibbleForce);
        }
    }

    private void UpdateServer()
    {
        // A fight cancels any scare window so it cannot clear the fish being fought.
        if (fishFighting)
        {
            moveThresholdTimer = -1f;
        }
        if (moveThresholdTimer > 0f)
        {
            moveThresholdTimer -= Time.deltaTime;
            // During the scare window the nibbling fish and bite time are cleared every frame.
            ResetNibblingFish();
            lastBiteTime = -1f;
        }
        //Server
        if (nibbleForce > 0.15f && fishGotAwayTime < Time.time && fishGotAwayTime > 0f && !fishFighting)
        {
            fishGotAwayTime = -1f;
            //The fish got away when out of bounds since it was eating before
            ResetNibblingFish();
        }
        if (moveBonus != null)
        {
            moveBonus.Update();
            miscBonus = moveBonus.GetMoveBonus();
        }
        else
        {
            // Without a move bonus object miscBonus falls back to this constant.
            miscBonus = CACHE_HEIGHT_INTERVAL;
        }
        
    }

    #endregion UPDATE

    #region INTERACTION

    protected override void Eat()
    {
        if (eatCooldown > 0f)
        {
            return;
        }
        // The first nibble starts a deadline 1 to 5 seconds away; later nibbles keep it.
        if (fishGotAwayTime == -1f)
        {
            fishGotAwayTime = Time.time + (1f + UnityEngine.Random.value * 4);
        }

        lastBiteTime = Time.time;
        // Nibbles are spaced randomly 0.2 to 0.7 seconds apart.
        eatCooldown = UnityEngine.Random.Range(0.2f, 0.7f);
        scene.Eat(nibbleForce);
        if (MyRodState == RodState.Down) //Not in transition
        {
            // Each nibble with the rod down eats one bait stage; going from 5 to 6 marks the bait
            // as gone with 999 and removes it from the jig.
            BaitState++;
            if (BaitState > 5)
            {
                BaitState = 999;
                scene.JigControls.RemoveBait();
            }
            else
            {
                scene.JigControls.ModifyCurrentBait(JigData.GetBait(EquippedBait, baitState));
            }
        }
    }

    [Server]
    protected override void Bite()
    {
        // A size of zero or less means no fish has been chosen yet, so one is taken from
        // PeekCaughtFish.
        if (nibblingFish.Size <= 0f)
        {
            nibblingFish = PeekCaughtFish();
        }

        // With fights enabled the client runs the fight and reports back through Cmd_EndFishFight;
        // otherwise the catch is resolved at once.
        if (fishFights)
        {
            fishFighting = true;
            CallRpc_StartFight(nibblingFish.Size, nibblingFish.Type);
        }
        else
        {
            GotFish(nibblingFish);
        }
    }

    #endregion INTERACTION

    #region QTE

    private bool GetControllerTrigger()
    {
        CheckVRController();
        // Looks the controller up first so the trigger read has a target.
        return vrController.triggerPressed;
    }

    private void CheckVRController()
    {
        // The controller is searched for under the top SteamVR camera's parent rig only while the
        // reference is unset or destroyed.
        if (!vrController)
        {
            SteamVR_Camera vrCamera = SteamVR_Render.Top();
            Transform vrCameraRig = vrCamera.transform.parent;
            vrController = vrCameraRig.GetComponentFromChildrenRecursive<SteamVR_TrackedController>();
        }
    }
    /// <summary>
    /// The first call while reeling records a start position and returns 1; later calls measure
    /// from that position until FishFight resets it to zero when reeling stops. The local
    /// rodMoveBonus hides the field of the same name.
    /// </summary>
    private float GetReelBonus(ref Vector3 prevPos)
    {
        float rodMoveBonus = 1f;
        if (Configure.Instance.VR)
        {
            if (prevPos == Vector3.zero)
            {
                CheckVRController();
                prevPos = vrController.transform.position;
            }
            else
            {
                // The amount we scale up reel speed when the controller goes above the average controller height.
                rodMoveBonus = 1f + Mathf.Clamp01(
                        0.75f * (controllerHeights[currentHeightIndex] - averageHeight) 
                        / vrController.transform.lossyScale.y
                    );
            }
        }
        else
        if (prevPos == Vector3.zero)
        {
            prevPos = Input.mousePosition;
        }
        else
        {
            // Raising the mouse a fifth of the screen height (216 px on a 1080 px screen) gives 1
            // + 2.5 * 0.2 = 1.5; moving down gives no penalty below 1.
            rodMoveBonus = 1f + Mathf.Clamp01(2.5f * (Input.mousePosition.y - prevPos.y) / Screen.height);
        }
        return rodMoveBonus;
    }

    IEnumerator VR_QTEFight(CaughtFish fish)
    {
        // Fight length grows with depth and fish size: the sink time is scaled by
        // (MEDIUM_HOLE_SIZE_LIMIT + size) / MEDIUM_HOLE_SIZE_LIMIT.
        float fishingTime = HookDepth / scene.rodMovement.MetersPerSecond * ((MEDIUM_HOLE_SIZE_LIMIT + fish.Size) / MEDIUM_HOLE_SIZE_LIMIT);

        // Random.Range with ints excludes the upper bound, so 1 or 2 pulls are added: 9 seconds
        // gives 4 + 1 or 4 + 2 pulls.
        int pulls = (int)(fishingTime / 2f) + UnityEngine.Random.Range(1, 3);
        float timer = fishingTime / pulls;
        float nibble = nibbleForce * (1f - scene.rodMovement.rodStifness);
        nibble *= 0.3f; // Scale back the nibble force to make things less difficult.
        float nibbleTimer = 0.01f + UnityEngine.Random.value * CACHE_HEIGHT_INTERVAL;
        // Each successful pull raises the hook by an equal share, so the last pull brings it to
        // the surface.
        float raiseAmount = clientHookDepth / pulls;

        scene.rodMovement.SetDepth(clientHookDepth - 1f);
        scene.depthMeter.OverrideHookDepth(clientHookDepth);
        float timePulled = float.MaxValue;

        // Each pull waits out the timer with random haptic pulses and rod tugs, then opens a
        // 3-second window for the player to pull.
        while (pulls > 0)
        {
            scene.rodMovement.mustRotate = true;
            while (timer > 0)
            {
                nibbleTimer -= Time.deltaTime;
                if (nibbleTimer <= 0f)
                {
                    nibbleTimer = 0.15f + UnityEngine.Random.value * CACHE_HEIGHT_INTERVAL;
                    scene.vrController.TriggerPulse(nibble * 0.25f * UnityEngine.Random.value, UnityEngine.Random.value * 0.15f);
                    scene.PullRod(nibble * UnityEngine.Random.value);
                }

                timer -= Time.deltaTime;
                yield return null;
            }
            // Later waits get up to one extra random second.
            timer = fishingTime / pulls + UnityEngine.Random.value;
            float pullNowTimer = 3f;
            bool pulled = false;

            scene.vrFishingArrow.ShowArrow(pullNowTimer);

            while (pullNowTimer > 0f && !pulled)
            {
                nibbleTimer -= Time.deltaTime;
                if (nibbleTimer <= 0f)
                {
                    nibbleTimer = 0.01f + UnityEngine.Random.value * CACHE_HEIGHT_INTERVAL;
                    scene.vrController.TriggerPulse(nibble, UnityEngine.Random.value * 0.3f);
                }
                scene.PullRod(nibble);

                // A pull counts when the controller rises 0.3 of its scale above the mean height,
                // or when the trigger is pressed.
                if (vrController.transform.position.y - vrController.transform.lossyScale.y * 0.3f > averageHeight || vrController.triggerPressed)
                {
                    pulled = true;
                    timePulled = Time.time;
                    scene.vrFishingArrow.PlayAnimation();
                }
                pullNowTimer -= Time.deltaTime;
                yield return null;
            }
            if (!pulled)
            {
                scene.vrFishingArrow.Hide();
                VRTutorial.Instance.Show("#YOU_WERE_TOO_SLOW", 1f, 0f);
                // Missing the window ends the fight with result 2, which the client-side handler
                // and Rpc_GotFish treat as a lost fish.
                EndFishFight(2, fish);
                yield break;
            }
            clientHookDepth -= raiseAmount;
            clientHookDepth = Mathf.Clamp(clientHookDepth, -999f, player.WaterDepth);
            scene.rodMovement.SetDepth(clientHookDepth);
            scene.depthMeter.OverrideHookDepth(clientHookDepth);
            pulls--;
            // Holds half a second after each pull before the next wait starts.
            while (timePulled + 0.5f > Time.time)
            {
                yield return null;
            }

        }

        //fishing complete
        EndFishFight(1, fish);
    }

    protected override IEnumerator FishFight(CaughtFish fish)
    {
        ItemManager.Item rod = ItemManager.Instance.GetItem(player.Inventory.EquippedRod);

        float rodStressResilience = 1f;
        bool tooBigFish = false;
        // Weight slows reeling and adds stress: a 2500 size fish gives 1.25.
        float fishWeightMultiplier = (10000f + fish.Size) / 10000;

        // Heavy rods reel faster as stiffness drops and take the least stress; medium and
        // ultralight rods snap at once on fish above their limit; other rods keep a resilience of
        // 1 and never snap here.
        if (rod.HasDetail("heavy"))
        {
            reelSpeed *= 2f * (1f - scene.rodMovement.rodStifness);
            rodStressResilience = 0.1f;
            fishWeightMultiplier *= 0.85f;
        }
        else if (rod.HasDetail("medium"))
        {
            rodStressResilience = 0.25f;
            tooBigFish = fish.Size > 2500f;
        }
        else if (rod.HasDetail("ultralight"))
        {
            rodStressResilience = 0.35f;
            tooBigFish = fish.Size > LINE_BREAK_ULTRALIGHT;
        }

        if (tooBigFish)
        {
            EndFishFight(4, fish); //LineBroke
            yield break;
        }

        // VR players get the pull-based fight instead of the stress loop below.
        scene.SetRodState(RodState.InTransition);
        if (Configure.Instance.VR)
        {
            fishFighting = true;
            yield return StartCoroutine(VR_QTEFight(fish));
            yield break;
        }
        scene.depthMeter.SetMoveSpeed(reelSpeed * 3f);
        float stress = 0f;
        float excessLine = 0f;
        float raiseAmount =  0f ;

        float reflexTime = 0f;
        float MAX_EXTRA_LINE = 10f;
        float nearSurfaceMultiplier = 1f;
        float startDepth = clientHookDepth;
        float stressMultiplier = 1f;
        float prevStressMultiplier = 1f;
        // The stress multiplier drifts from its current value toward a random target, changing how
        // fast stress builds or relaxes.
        float nextStressMultiplier = 0.5f + 3f * UnityEngine.Random.value;
        float stressTimer = 0f;
        float nibbleTimer = Time.time + UnityEngine.Random.value * 0.5f;
        float screenHeightMultiplier = Screen.height / 100000f;
        rodMoveBonus = 1f;
        float reelIncrement = 0f;
        int result = (int)FishingResult.GotFish;
        bool reeling = false;
        // The tension meter is only used for hard fights: resilience 0.25, size 1000, depth 10 and
        // speed 2 give 1250, above 30; easier fights reel in without stress.
        bool enableTensionMeter = rodStressResilience * fish.Size * clientHookDepth / reelSpeed > 30f;
        if (enableTensionMeter)
        {
            scene.Tension.Show(0f);
        }
        Vector3 prevPos = Vector3.zero;
        // The loop ends once the hook rises above the surface, that is, below zero depth.
        while (clientHookDepth >= 0f)
        {
            // reflexTime ramps from 0 to 1 over the first second; stress and raise are scaled by
            // its square, so at 0.5 s they reach a quarter.
            reflexTime = Mathf.Clamp01(reflexTime + Time.deltaTime);

            if (!Configure.Instance.VR)
            {
                scene.fishingRod.rotation = Quaternion.Euler(Mathf.Clamp(-50f * stress, -50f, 25f), 0f, 0f);
                reeling = Input.GetKey(KeyCode.Mouse0) == holdToReel;
            }
            else
            {
                reeling = GetControllerTrigger() || controllerHeights[currentHeightIndex] > averageHeight;
            }

            if (reeling)
            {
                rodMoveBonus = GetReelBonus(ref prevPos);
                // Clamp01 happens before the 1.25 factor, so reelIncrement builds up over about a
                // second and then stays at 1.25.
                reelIncrement = Mathf.Clamp01(reelIncrement + Time.deltaTime * 0.75f) * 1.25f;
            }
            else
            {
                prevPos = Vector3.zero;
                rodMoveBonus = 1f;
                reelIncrement = 0f;
            }

            stressTimer += Time.deltaTime * stressMultiplier * 2f;
            // Lerp clamps its t, so once stressTimer reaches 1 the value equals the target exactly
            // and a new target is drawn.
            stressMultiplier = Mathf.Lerp(prevStressMultiplier, nextStressMultiplier, stressTimer);
            if (stressMultiplier == nextStressMultiplier)
            {
                stressTimer = 0f;
                prevStressMultiplier = nextStressMultiplier;
                nextStressMultiplier = 0.5f + 2f * UnityEngine.Random.value * (1f + rodStressResilience);
            }
            
            raiseAmount = 0f;
            if (reeling || !enableTensionMeter)
            {
               
                // Without a tension meter the player always reels at full increment and stress
                // starts from zero each frame.
                if (!enableTensionMeter)
                {
                    excessLine = 0f;
                    stress = 0f;
                    reeling = true;
                    reelIncrement = 1f;
                }
                else if (!Configure.Instance.VR)
                {
                    //this controls the rod for the camera
                    scene.fishingRod.AddForce(((Vector3.up + (Input.mousePosition - prevPos) * screenHeightMultiplier)) * 15000f * (1f + Mathf.Clamp01(stress)) * Time.deltaTime);
                }
                float addedStress = Time.deltaTime * fishWeightMultiplier * rodStressResilience;
                if (excessLine > 0)
                {
                    excessLine -= Time.deltaTime * reelSpeed * fishWeightMultiplier;

                    // Slack line softens new stress in proportion: 5 of MAX_EXTRA_LINE 10 halves
                    // it.
                    addedStress *= 1f - excessLine / MAX_EXTRA_LINE;
                }
                addedStress *= stressMultiplier;
                // Stress builds faster near the surface: the factor is 1 at the start depth and 2
                // at the surface.
                nearSurfaceMultiplier = 2f - clientHookDepth / startDepth;
                stress += addedStress * nearSurfaceMultiplier;
                // Stress above 1 while reeling snaps the line.
                if (stress > 1f)
                {
                    EndFishFight(4, fish); //LineBroke
                    yield break;
                }
            }
            else
            {
                float relief = Time.deltaTime * 0.15f * fishWeightMultiplier * stressMultiplier;
                if (stress >= 0)
                {
                    // Not reeling relieves stress; at low stress the line goes slack and the hook
                    // sinks, and stress below -1 lets the fish escape.
                    relief += Time.deltaTime * reelSpeed * Mathf.Clamp01(stress + 0.1f) * 0.1f;
                }
                stress -= relief;
                if (stress <= -0.25f)
                {
                    excessLine = Mathf.Clamp(excessLine + Time.deltaTime * 20f * -stress, 0f, MAX_EXTRA_LINE);
                    raiseAmount = -Time.deltaTime * reelSpeed * 0.1f;
                }
                if (stress < -1f)
                {
                    EndFishFight(2, fish); //FishGotAway;
                    yield break;
                }
            }

            // Reeling only raises the hook when the line is not too slack; the raise shrinks as
            // stress moves away from zero, so stress 0.55 halves it.
            if (reeling && stress >= -0.25f)
            {
                raiseAmount = Time.deltaTime * reelSpeed / (fishWeightMultiplier);
                raiseAmount *= rodMoveBonus * reelIncrement * reelIncrement;

                raiseAmount *= 1f - Mathf.Clamp01(Mathf.Abs(stress) - 0.05f);
            }

            stress *= reflexTime * reflexTime;
            raiseAmount *= reflexTime * reflexTime;
            raiseAmount *= 0.5f;

            if (raiseAmount != 0f)
            {
                scene.rodMovement.PlayClip();
            }
            // Clamping happens after the break and escape checks so they see the unclamped stress.
            stress = Mathf.Clamp(stress, -1f, 1f);

            scene.rodMovement.audioSource.pitch = 1f + 0.5f * stress;
            clientHookDepth -= raiseAmount;
            clientHookDepth = Mathf.Clamp(clientHookDepth, -999f, player.WaterDepth);
            // The rod is drawn at the hook depth plus any slack line.
            scene.rodMovement.SetDepth(clientHookDepth + excessLine);
            scene.depthMeter.OverrideHookDepth(clientHookDepth);
            scene.Tension.SetTension(stress);

            if (nibbleTimer < Time.time)
            {
                scene.PullRod(nibbleForce);
                nibbleTimer = Time.time + UnityEngine.Random.value * 0.5f;
                if (Configure.Instance.VR)
                {
                    scene.vrController.TriggerPulse(nibbleForce, UnityEngine.Random.value * 0.3f);
                }
            }
            yield return null;
        }

      
        // A fish brought up through a hole too small for it ends as a struggle instead of a catch.
        if (HoleSize == 1 && fish.Size > 2500f || HoleSize == 2 && fish.Size > MEDIUM_HOLE_SIZE_LIMIT)
        {
            result = (int)FishingResult.Struggle;
        }

        EndFishFight(result, fish);
    }//FishFight

    [Client]
    protected override void EndFishFight(int result, CaughtFish fish)
    {
        // Result 4 plays the line snap; other results silence the reel and result 2 also plays a
        // sound.
        if (result == 4)
        {
            scene.rodMovement.PlayLineSnap(); //LineBroke
        }
        else
        {
            scene.rodMovement.audioSource.volume = 0f;
            if (result == 2)
            {
                UISoundEffects.Instance.PlayOneShot("return_game_area", true);
            }
        }
        if (Configure.Instance.VR)
        {
            ((LineControllerVR)scene.lineController).SetDistanceToWaterHeight(25f);
        }
        scene.depthMeter.overrideHookDepth = false;
        scene.Tension.Hide(0f);
        // Local UI is cleaned up before the server is told the result.
        CallCmd_EndFishFight(result);
    }

    public void CallCmd_EndFishFight(int result) { if (!SendCommand("Cmd_EndFishFight", result)) Cmd_EndFishFight(result); }

    [Command]
    protected void Cmd_EndFishFight(int result)
    {
        // The server clears the fight and nibble state before reporting, whatever the result.
        fishFighting = false;
        fishTimer = 0f;
        nibbleForce = -1f;
        switch (result)
        {
            // A catch is first recorded through GotFish and then reported with the player's last
            // caught fish; the other listed results report the nibbling fish, and any other value
            // sends no RPC.
            case (int)FishingResult.GotFish:
                GotFish(nibblingFish);
                CallRpc_GotFish(result, (int)player.LastCaughtFish.Type, player.LastCaughtFish.Size, player.LastCaughtFish.Scale);
                break;
            case (int)FishingResult.PulledUp:
            case (int)FishingResult.FishGotAway:
            case (int)FishingResult.Struggle:
            case (int)FishingResult.LineBroke:
                CallRpc_GotFish(result, (int)nibblingFish.Type, nibblingFish.Size, nibblingFish.Scale);
                break;
        }



        // The nibbling fish is cleared only after the RPCs have read its fields.
        ResetNibblingFish();
    }

    public override int GotFish(CaughtFish fish)
    {
        // With fights on, only the base class handles the catch because Cmd_EndFishFight sends the
        // RPC itself.
        if (fishFights)
        {
            return base.GotFish(fish);
        }
        else
        {
            // Without fights, base.GotFish receives nibblingFish while the RPC carries the
            // argument's fields; from Bite both are the same value.
            int fishingResult = base.GotFish(nibblingFish);
            CallRpc_GotFish(fishingResult, (int)fish.Type, fish.Size, fish.Scale);
            return fishingResult;
        }
    }

    #endregion QTE

    #region LURES

    public void OnUseLure()
    {
        // The lure is read from the configured user inventory, sent by index and consumed locally.
        ItemManager.Item lure = ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedLure);
        CallCmd_UseLure(lure.index);
        player.Inventory.UseConsumable(lure.id);
    }

    public void CallCmd_UseLure(int lureIndex) { if (!SendCommand("Cmd_UseLure", lureIndex)) Cmd_UseLure(lureIndex); }

    [Command]
    protected void Cmd_UseLure(int lureIndex)
    {
        ItemManager.Item lure = ItemManager.Instance.GetItem(ItemManager.LURE, lureIndex);
        SetMultipliers(ref lureMultipliers, lure);
        
        // Using a lure again within 25 seconds stops the earlier reset, so the multipliers last 25
        // seconds from the latest lure.
        if (resetLureCoroutine != null)
        {
            StopCoroutine(resetLureCoroutine);
        }

        resetLureCoroutine = StartCoroutine(ResetLures());
    }

    IEnumerator ResetLures()
    {
        yield return lureResetWait;
        // After 25 seconds the lure multipliers are normalized through NormalizeArray.
        NormalizeArray(ref lureMultipliers);
    }
    #endregion LURES

    private void ResetFishTimer(ItemManager.Item jig)
    {
        // Equipping a jig restarts the fish timer.
        fishTimer = 0f;
    }
}
