/*
 * Decides, on the server, when a fish nibbles at a player's line and which fish it is, and syncs
 * rod, bait, hook and depth state over the network. The equip handlers fill per-fish multiplier
 * arrays that line up index by index with the level's fishArray, and PeekCaughtFish multiplies
 * them with each fish's depth bite chance to make a weighted pick. StartFishing starts a server
 * coroutine that raises fishTimer while the rod is down; past FISH_EAT_LIMIT a nibbling fish is
 * chosen, and PullUp then either bites or lifts the line. GotFish checks line and hole limits
 * before crediting the catch and updating the hole and school. The arrays only exist once
 * WaitForLevel has run, so equip and depth calls need the level loaded first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using NorvaDex;

/// <summary>
/// Player fishing logic script, holding different methods etc to initialize the different gear types of the player
/// </summary>
public class PlayerFishingLogic : NetworkBehaviour
{
    /// <summary>
    /// Rod position synced to all clients; FishTimerUpdate only advances the timer while this is
    /// Down.
    /// </summary>
    public enum RodState
    {
        Up,
        Down,
        InTransition,
        Disabled
    }
    /// <summary>
    /// fishTimer threshold for a nibble; FishTimerUpdate clamps the timer to twice this, 3.5.
    /// </summary>
    public const float FISH_EAT_LIMIT = 1.75f;
    public const float NIGHT_TIMER_MULTIPLIER = 0.5f;
    public const float FISH_SIZE_MULTIPLIER = 500f;
    public const float SMALL_HOLE_SIZE_LIMIT = 2500f;
    public const float MEDIUM_HOLE_SIZE_LIMIT = 5000f;
    public const float LINE_BREAK_ULTRALIGHT = 1500f;
    public const float LINE_BREAK_MEDIUM = 2500f;
    public const float NIBBLE_FISH_MIN_LIMIT = 50f;

    /// <summary>
    /// Result codes returned by GotFish and passed to EndFishFight.
    /// </summary>
    public const int NO_FISH = 0;
    public const int GOT_FISH = 1;
    public const int FISH_GOT_AWAY = 2;
    public const int HOLE_TOO_SMALL = 3;
    public const int LINE_BROKE = 4;

    protected Fish[] fishArray;
    /// <summary>
    /// -1 marks "no previous depth" and is restored by ExitFishing.
    /// </summary>
    protected float prevHookDepth = -1;
    protected SchoolOfFish.School fishSchool;
    
    [SyncVar]
    private RodState rodState;

    [SyncVar]
    protected bool fishFights = false;

    protected FishingScene scene;

    public PlayerFishingLogic.RodState MyRodState
    {
        get { return rodState; }

        set
        {
            // Only sends a command and never writes rodState locally, so the new value shows up
            // only once the command has run, directly when offline.
            if (MyRodState == value) return;
            if (!Configure.Instance.IsOnline || (isLocalPlayer && NetworkManager.singleton.client.isConnected))
            {
                CallCmd_SetRodState(value);
            }
        }
    }

    /// <summary>
    /// Sends the command when SendCommand accepts it; otherwise Cmd_SetRodState runs in place,
    /// which keeps offline play on the same path. The other CallCmd_ wrappers follow the same
    /// pattern.
    /// </summary>
    public void CallCmd_SetRodState(RodState state) { if (!SendCommand("Cmd_SetRodState", state)) Cmd_SetRodState(state); }
    [Command] private void Cmd_SetRodState(RodState state)
    {
        rodState = state;
    }

    /// <summary>
    /// The per-tick timer increase is the product of baseTimeIncrease, gearBonus and miscBonus, so
    /// while miscBonus stays 0 the timer does not advance.
    /// </summary>
    protected float gearBonus = 0.1f;
    protected float baseTimeIncrease = 0.03f;
    protected float fishTimer = 0f;
    protected float miscBonus = 0.0f;

    /// <summary>
    /// Each array has one slot per entry of fishArray, and index i always refers to fishArray[i].
    /// </summary>
    protected float[] jigMultipliers;
    protected float[] depthMultipliers;
    protected float[] hookMultipliers;
    protected float[] fishChances;
    protected float[] lureMultipliers;
    protected float[] baitMultipliers;

    /// <summary>
    /// Reusable buffers for PeekCaughtFish, holding the indices and chances of the two likeliest
    /// fish.
    /// </summary>
    protected int[] top2Fishes = new int[2];
    protected float[] top2Chances = new float[2];

    public float FishTimer
    {
        get { return fishTimer; }
    }

    private float hookDepth;
    /// <summary>
    /// Depth at which the current nibble started; moving the hook more than 4 units away from it
    /// drops the nibbling fish.
    /// </summary>
    private float nibbleHookDepth;

    private bool isFishing = false;

    protected ItemManager.Item equippedJig = null;
    protected ItemManager.Item equippedHook = null;

    [SyncVar] public int equippedBait = 0;
    [SyncVar] public int baitState = -1;
    [SyncVar] public int equippedJigType = 0;
    [SyncVar] public int equippedJigIndex = 0;
    [SyncVar] public int equippedHookIndex = 0;

    public bool drillingOldHole;

    protected CaughtFish nibblingFish;

    /// <summary>
    /// One cached 0.1 second wait shared by every yield in the fishing loop.
    /// </summary>
    WaitForSeconds fishingWaitInterval = new WaitForSeconds(0.1f);

    /// <summary>
    /// Derived from the nibbling fish's size; Rpc_LineUp sets it to -1 and ResetNibblingFish sets
    /// it back to 0.
    /// </summary>
    [SyncVar] protected float nibbleForce = 0f;
    [SyncVar, HideInInspector] public bool fishFighting = false;

    public float clientHookDepth;

	public Player player { get; protected set; }

    public bool IsFishing
    {
        get { return isFishing; }
        // Writes the local field before sending, so the getter reflects the change at once.
        protected set { if (isFishing == value) return; isFishing = value; CallCmd_SetIsFishing(value); }
    }

    public void CallCmd_SetIsFishing(bool value) { if (!SendCommand("Cmd_SetIsFishing", value)) Cmd_SetIsFishing(value); }

    [Command]
    protected void Cmd_SetIsFishing(bool value)
    {
        isFishing = value;
    }

    public int BaitState
    {
        get { return baitState; }
        set
        {
            if (baitState == value) return;
            baitState = value;
            CallCmd_SetBaitState(value);
        }
    }

    public int EquippedBait
    {
        get { return equippedBait; }
        set
        {
            if (equippedBait == value) return;
            equippedBait = value;
            CallCmd_SetEquippedBait(value);
        }
    }

    public float HookDepth
    {
        get { return hookDepth; }
        set
        {
            // The command runs before hookDepth is assigned, so when it runs in place its "same
            // depth" early return compares against the old depth and still updates the depth
            // multipliers.
            CallCmd_SetHookDepth(value);
            hookDepth = value;
            clientHookDepth = value;
        }
    }

    public int HoleSize { get; set; }

    public void CallCmd_SetEquippedBait(int baitIndex) { if (!SendCommand("Cmd_SetEquippedBait", baitIndex)) Cmd_SetEquippedBait(baitIndex); }
    [Command] protected void Cmd_SetEquippedBait(int baitIndex)
    {
        // Equipping a bait always sets the bait state to 1, which reloads baitMultipliers from the
        // new bait item.
        equippedBait = baitIndex;
        CallCmd_SetBaitState(1);
    }
    public void CallCmd_SetBaitState(int state) { if (!SendCommand("Cmd_SetBaitState", state)) Cmd_SetBaitState(state); }
    [Command] protected void Cmd_SetBaitState(int state)
    {
        baitState = state;

        // States above 10 reset every bait multiplier to 1, so the bait has no effect; lower
        // states take the multipliers from the equipped bait item.
        if (baitState > 10)
        {
            NormalizeArray(ref baitMultipliers);
        }
        else
        {
            SetMultipliers(ref baitMultipliers, 
                ItemManager.Instance.GetItem(ItemManager.BAIT, equippedBait));
        }
    }

    public void CallCmd_StartFishTimer() { if (!SendCommand("Cmd_StartFishTimer")) Cmd_StartFishTimer(); }
    private Coroutine fishTimerRoutine;

    [Command] private void Cmd_StartFishTimer()
    {
        // Restarts from zero and looks up the school at the player's current position.
        fishTimer = 0;
        fishSchool = SchoolOfFish.Instance.GetSchool(player.transform.position);
        // Stops any earlier timer coroutine so that only one loop is ever raising fishTimer.
        if (fishTimerRoutine != null) StopCoroutine(fishTimerRoutine);
        fishTimerRoutine = StartCoroutine(FishTimerUpdate());
    }

    public virtual void Awake()
    {
        StartCoroutine(WaitForLevel());
    }

    IEnumerator WaitForLevel()
    {
        while (!LevelScene.isLoaded) yield return null;

        // The arrays below are sized from this level's fish list, and all per-fish indexing
        // depends on that alignment.
        fishArray = Configure.Instance.CurrentLevel.FishArray;

        fishChances = new float[fishArray.Length];
        depthMultipliers = new float[fishArray.Length];
        jigMultipliers = new float[fishArray.Length];
        hookMultipliers = new float[fishArray.Length];
        lureMultipliers = new float[fishArray.Length];
        baitMultipliers = new float[fishArray.Length];

        // Lure and bait multipliers start at 1 as neutral values; the jig, hook, depth and chance
        // arrays stay at 0 until gear or a depth is set.
        for (int i = 0; i < lureMultipliers.Length; i++)
        {
            lureMultipliers[i] = 1f;
            baitMultipliers[i] = 1f;
        }
    }

    public virtual void Start()
    {
        fishSchool = null;
    }

    #region Player grabbing / event subscribing
    // Called from Player.cs to cassign this gameobjects fishinglocic component to the correct player class
    public void SetPlayer(Player player)
    {
        // Only the local player's instance subscribes to inventory equip events; the server
        // instance just keeps the player reference.
        if (player.isLocalPlayer)
        {
            this.player = player;
            if (player.Inventory == null)
            {
                player.Inventory = UserPlayerConfigure.Instance.UserInventory;
            }

            this.player.Inventory.onJigEquipped += OnJigEquipped;
            this.player.Inventory.onHookEquipped += OnHookEquipped;
            // OnHookEquipped runs before OnJigEquipped so that equippedHook is set when the jig
            // handler copies hook multipliers; the second hook call leaves hookMultipliers built
            // from the equipped hook whatever jig type was just applied.
            OnHookEquipped(ItemManager.Instance.GetItem(player.Inventory.EquippedHook));
            OnJigEquipped(ItemManager.Instance.GetItem(player.Inventory.EquippedJig));
            OnHookEquipped(ItemManager.Instance.GetItem(player.Inventory.EquippedHook));

        }
        else if (player.isServer)
        {
            this.player = player;
        }
    }
    #endregion

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
        // Unsubscribes only when a player was assigned, which SetPlayer does for the local or the
        // server instance.
        if (player != null)
        {
            player.Inventory.onJigEquipped -= OnJigEquipped;
            player.Inventory.onHookEquipped -= OnHookEquipped;
        }
    }

    public virtual void Update()
    {
        if (isLocalPlayer ||
            !Configure.Instance.IsOnline)
        {
            // Local or offline check run every frame: past the limit, Eat fires with probability
            // fishTimer % 1.75, for example a timer of 2.0 gives a 0.25 chance per frame.
            if (fishTimer > FISH_EAT_LIMIT)
            {
                if (UnityEngine.Random.value < (fishTimer % FISH_EAT_LIMIT))
                {
                    Eat();
                }
            }
        }
    }

	//// Handling item equipping
    public virtual void OnJigEquipped(ItemManager.Item item)
    {
        // These synced fields take their values before the multiplier arrays are rebuilt.
        equippedJigType = item.type;
        equippedJigIndex = item.index;

        //if no jig or a float is equipped, the hook is irrelevant (a mormyshka and a spinner take no separate hook)
        if (item.type == ItemManager.JIG_MORMUSHKA || item.type == ItemManager.JIG_SPINNER)
        {
            SetMultipliers(ref hookMultipliers, ItemManager.Instance.GetItem(ItemManager.HOOK, ItemManager.DEFAULT_HOOK));
        }
        else
        {
            SetMultipliers(ref hookMultipliers, equippedHook);
        }

        // Set after the hook multipliers are updated; SetMultipliers ignores a null item, which
        // leaves the previous values in place.
        equippedJig = item;
        SetMultipliers(ref jigMultipliers, item);
    }

    public virtual void OnHookEquipped(ItemManager.Item item)
    {
        // With no hook item the default hook's multipliers apply, and equippedHook is left as it
        // was.
        if (item == null)
        {
            SetMultipliers(ref hookMultipliers, ItemManager.Instance.GetItem(ItemManager.HOOK, ItemManager.DEFAULT_HOOK));
            return;
        }

        // Items of any other type are ignored, so a wrong-typed event changes nothing.
        if (item.type != ItemManager.HOOK)
            return;

        equippedHook = item;
        equippedHookIndex = item.index;

        SetMultipliers(ref hookMultipliers, item);
    }

    /// <summary>
    /// Sets each value of the array passed in to the multiplier of the item for the matching fish of the level.
    /// </summary>
    public virtual void SetMultipliers(ref float[] multipliers, ItemManager.Item item)
    {
        if (item == null) return;

        // Walks the multiplier array's own length but indexes fishArray, so both must have the
        // same size, as WaitForLevel guarantees.
        for (int i = 0; i < multipliers.Length; i++)
        {
             multipliers[i] = ItemManager.Instance.GetItemMultiplier(item, fishArray[i].FishType);
        }
    }

    /// <summary>
    /// Sets all values in the array passed in to 1
    /// </summary>
    public virtual void NormalizeArray(ref float[] multipliers)
    {
        for(int i = 0; i < multipliers.Length; i++)
        {
            multipliers[i] = 1f;
        }
    }

    public virtual void StartFishing(int holeSize)
    {
        // HoleSize is later read by GotFish: 1 caps fish size at 2500, 2 at 5000, and any other
        // value has no cap.
        HoleSize = holeSize;
        CallCmd_StartFishTimer();
    }

    protected virtual IEnumerator FishTimerUpdate()
    {
        // The loop, the timer and the fish choice all live only on the server; clients receive
        // rodState, nibbleForce and the other synced fields.
        if (!NetworkServer.active) // Double check
        {
            Debug.Log(player.playerName + " not on server, breaking fish timer update");
            yield break;
        }

        IsFishing = true;
        // ExitFishing clears IsFishing, which ends this loop at its next check.
        while (IsFishing)
        {
            // A hole that exists but holds no fish stalls the loop frame by frame; with no hole
            // assigned, fishing goes on.
            if (player.MyHole != null && player.MyHole.fishAmount <= 0) 
            {
                // don't do anything if the player has no hole to fish at
                yield return null;
                continue;
            }

            // Polls every 0.1 seconds until the rod is lowered.
            while (rodState != RodState.Down)
            {
                yield return fishingWaitInterval;
            }

            // Worked example: 0.03 × 0.1 × 1 (miscBonus) gives 0.003 per tick, halved to 0.0015 at
            // night, then scaled by the luck multiplier; at 0.003 it takes about 584 ticks,
            // roughly 58 seconds, to pass 1.75.
            float increase = (baseTimeIncrease * gearBonus) * miscBonus;
            increase *= Game.CurrentCompetition.timeOfDay == TimeOfDay.Night ? NIGHT_TIMER_MULTIPLIER : 1f;
            increase *= Configure.Instance.luckMultiplier;

            fishTimer = Mathf.Clamp(fishTimer + increase, 0f, FISH_EAT_LIMIT * 2f);

            // Once past the limit a fish is chosen and nibbles; a later roll of random + 0.2
            // against fishTimer % 1.75 may drop the timer by 0.35 to 0.45, for example a timer of
            // 2.25 gives a 30% chance per tick.
            if (fishTimer > FISH_EAT_LIMIT)
            {
                // fish is biting and nibbling at the bait
                if (nibblingFish.Size <= 0f) // don't check for nibbling fish because we might have lost it from lag
                {
                    nibblingFish = PeekCaughtFish();
                    // A size of 0 or less means no fish could be chosen, so the timer restarts
                    // from zero.
                    if (nibblingFish.Size <= 0)
                    {
                        fishTimer = 0f;
                        yield return fishingWaitInterval;
                        continue;
                    }

                    // Sizes below 50 count as 50, so the force is at least 0.25; a size of 1000
                    // gives 5.
                    nibbleForce = Mathf.Clamp(nibblingFish.Size, NIBBLE_FISH_MIN_LIMIT, float.MaxValue) / 200f;
                }

                // chance to fall back down and reset to the next bite after a moment of biting
                if (UnityEngine.Random.value + 0.2f < (fishTimer % FISH_EAT_LIMIT))
                    fishTimer -= UnityEngine.Random.Range(0.35f, 0.45f);
            }

            yield return fishingWaitInterval;
        }
    }

    protected virtual void Eat()
    {

    }

	/// <summary>
    /// Ends the fishing event for the local player
    /// </summary>
    public virtual void ExitFishing()
    {
        prevHookDepth = -1;
        MyRodState = RodState.Up;
        IsFishing = false;
        fishSchool = null;
    }

    /// <summary>
    /// Ends the fishing event with a completed catch
    /// </summary>
    public virtual void PullUp()
    {
        // A pull during a nibble halves the timer and starts the bite; otherwise the timer loses
        // 0.1 and every client raises the line.
        if (fishTimer > FISH_EAT_LIMIT)
        {
            //player caught a fish
            fishTimer *= 0.5f;
            Bite();
        }
        else
        {
            fishTimer -= 0.1f;
            CallRpc_LineUp();
        }
    }

    /// <summary>
    /// Unlike the command wrappers, this also calls Rpc_LineUp directly when SendRpc returns true.
    /// </summary>
    public void CallRpc_LineUp() { if (SendRpc("Rpc_LineUp")) Rpc_LineUp(); }
    [ClientRpc] private void Rpc_LineUp()
    {
        if (scene != null)
        {
            float delta = scene.PullUp(false);
            // The "too slow" message appears only when the last bite was under 1.5 seconds ago and
            // nothing is nibbling; lastBiteTime is then set to -1 so the message does not repeat.
            if (lastBiteTime + 1.5f > Time.time && nibbleForce == 0)
            {
                lastBiteTime = -1;
                if (Configure.Instance.VR)
                    VRTutorial.Instance.Show("#YOU_WERE_TOO_SLOW", 2f, delta);
                else
                    InfoPopupHandler.DisplayInfoMessage(Translate.String("#YOU_WERE_TOO_SLOW"), 2.5f, delta);
            }
        }

        // Set to -1 on every client call, whether or not a scene is present.
        nibbleForce = -1f;
    }

    /// <summary>
    /// Chooses a fish by weighted random pick without changing any catch state, except when no fish
    /// can be chosen.
    /// </summary>
    public CaughtFish PeekCaughtFish()
    {
        //calculate chance for each fish using dependencies of depth, jig, hook and bait
		for (int i = 0; i < fishChances.Length; i++)
		{
            //if the hole doesn't contain that fish, the chances are 0
            if (player.MyHole && (player.MyHole.fishMask & (int)fishArray[i].FishType) == 0)
            {
                fishChances[i] = 0f;
                continue;
            }

            // Starts from the fish's own depth-based bite chance at the current hook depth, and
            // the school and gear multipliers then scale it.
            fishChances[i] = fishArray[i].BiteChance(HookDepth);

            if (fishSchool != null && fishSchool.isEnabled)
            {
                if (fishArray[i].FishType == fishSchool.type)
                {
                    fishChances[i] *= fishSchool.multiplier;
                }
            }

            // Bait multipliers apply for every bait state below 999.
            if (BaitState < 999)
            {
                fishChances[i] *= baitMultipliers[i];
            }

            fishChances[i] *= jigMultipliers[i] * hookMultipliers[i] * lureMultipliers[i];
        }

        //10% chance for all other fish than the top 2 be 0
        bool twoFishes = UnityEngine.Random.value < 0.9f;

        //find top 2
        top2Chances[0] = 0f;
        // Both slots are cleared on each call; if every chance is 0 both indices stay 0.
        top2Chances[1] = 0f;

        top2Fishes[0] = 0;
        top2Fishes[1] = 0;
        
        // Only a strictly greater value replaces a slot, so on ties the earlier fish keeps its
        // place.
        for (int i = 0; i < fishArray.Length; i++)
        {
            if (fishChances[i] > top2Chances[0])
            {
                top2Chances[1] = top2Chances[0];
                top2Chances[0] = fishChances[i];
                top2Fishes[1] = top2Fishes[0];
                top2Fishes[0] = i;
            }
            else if (fishChances[i] > top2Chances[1])
            {
                top2Chances[1] = fishChances[i];
                top2Fishes[1] = i;
            }
        }

        float totalChances = 0f;
        for (int i = 0; i < fishArray.Length; i++)
        {
            // In the 90% case only the top two fish keep their chances, so the total and the draw
            // below cover just those two.
            if (twoFishes && i != top2Fishes[0] && i != top2Fishes[1])
            {
                fishChances[i] = 0f;
            }

            totalChances += fishChances[i];
        }

        //add them together and calculate which fish number would have been caught
        float randomValue = UnityEngine.Random.Range(0f, totalChances);

        // Walks the chances, subtracting each one from the draw until the draw falls below a
        // chance. Example: chances [0, 0.5, 0.3] and a draw of 0.6 skip index 0, leave 0.1 after
        // index 1, and pick index 2.
        int j = 0;
        float size = 0f;
        for (; j < fishChances.Length; j++)
        {
            // A fish with zero chance can never match here, because the draw is never negative.
            if (randomValue < fishChances[j])
            {
                size = fishArray[j].FishSize(HookDepth);

                if (Configure.Instance.Pirated)
                {
                    if (GetType() == typeof(UserPlayerFishingLogic))
                    {
                        size *= 0.85f;
                    }
                    else
                    {
                        size *= Configure.Instance.luckSizeMultiplier;
                        size *= 1.15f;
                    }
                }

                CaughtFish theCaughtFish = new CaughtFish(fishArray[j].FishType, fishArray[j].Weight(size), size);

                return theCaughtFish;
            }

            randomValue -= fishChances[j];
        }

        // Reached when the total is 0, since a draw of 0 matches no fish; the nibble state resets
        // and a sentinel fish of size -1 is returned.
        ResetNibblingFish();
        lastBiteTime = 0f;
        return new CaughtFish(Fishes.Asp, -1f, -1f);
    }

    [Server]
    protected virtual void Bite()
    {
        // Reuses the fish that has been nibbling, and peeks a new one only when none is held.
        if (nibblingFish.Size <= 0f) nibblingFish = PeekCaughtFish();
        StartCoroutine(FishFight(nibblingFish));
    }

    public void CallRpc_StartFight(float fishSize, Fishes type) { if (SendRpc("Rpc_StartFight", fishSize, type)) Rpc_StartFight(fishSize, type); }
    [ClientRpc] protected void Rpc_StartFight(float fishSize, Fishes type)
    {
        // Only the owning client runs its fight coroutine.
        if (!isLocalPlayer)
            return;

        CaughtFish fish = new CaughtFish(type, fishSize, FishStats.GetFish(type).Scale(fishSize));

        if (!Configure.Instance.VR)
            scene.fishingRod.isKinematic = false;

        StartCoroutine(FishFight(fish));
    }

    [Client]
    protected virtual IEnumerator FishFight(CaughtFish fish)
    {
        // The base fight waits one frame and always reports a catch; subclasses can override
        // FishFight for real fights.
        yield return null;

        EndFishFight(GOT_FISH, fish); 
    }

    [Client]
    protected virtual void EndFishFight(int result, CaughtFish fish)
    {
    }

    [Server] // Only gets called internally from server
    public virtual int GotFish(CaughtFish fish)
    {
        // While fishFights is set, all size checks are skipped and the fish is credited directly.
        if (!fishFights)
        {
            float lineBreakLimit = float.MaxValue;
            // Rods marked "ultralight" break above 1500, "medium" above 2500, and any other rod
            // never breaks.
            ItemManager.Item rodItem = ItemManager.Instance.GetItem(player.Inventory.EquippedRod);

            if (rodItem.HasDetail("ultralight"))
            {
                lineBreakLimit = LINE_BREAK_ULTRALIGHT;
            }
            else if (rodItem.HasDetail("medium"))
            {
                lineBreakLimit = LINE_BREAK_MEDIUM;
            }

            // The line check comes first, so a 3000 fish on a medium rod returns LINE_BROKE even
            // in a small hole.
            if (fish.Size > lineBreakLimit)
            {
                ResetNibblingFish();
                return LINE_BROKE; 
            }

            if ((HoleSize == 1 && fish.Size > SMALL_HOLE_SIZE_LIMIT) ||
                 HoleSize == 2 && fish.Size > MEDIUM_HOLE_SIZE_LIMIT)
            {
                ResetNibblingFish();
                return HOLE_TOO_SMALL;
            }            

            // Negative sizes come from the sentinel returned by PeekCaughtFish.
            if (fish.Size < 0f)
            {
                ResetNibblingFish();
                return NO_FISH;
            }
        }

        player.AddCaughtFish(fish);
        
        if (player.MyHole)
        {
            // Decreases the hole's count without going below 0; when it reaches 0 the hole starts
            // restocking.
            player.MyHole.fishAmount = (byte)Mathf.Clamp(player.MyHole.fishAmount - 1, 0, 255);

            if (player.MyHole.fishAmount == 0)
                player.MyHole.StartIncreaseFishes();
        }

        // A catch of the school's type counts against the school, and the reference is dropped
        // once the school turns disabled.
        if (fishSchool != null && fishSchool.type == fish.Type)
        {
            fishSchool.GotFish();

            if (!fishSchool.isEnabled)
                fishSchool = null;
        }

        //remove pike or sturgeon from hole
        if ((bool)player.MyHole)
        {
            // Pike and sturgeon are removed from the hole after one catch.
            if (fish.Type == Fishes.Pike || fish.Type == Fishes.Sturgeon)
            {
                player.MyHole.SetFishAvailability(fish.Type, false);
            }
        }

        ResetNibblingFish();
        return GOT_FISH;
    }

    protected void ResetNibblingFish()
    {
        // During a fight the nibbling state is kept, so every reset path is skipped until the
        // fight ends.
        if (fishFighting)
            return;

        fishTimer = 0f;
        nibbleForce = 0f;
        // Size -1 is the marker that the timer loop and Bite read as "no nibbling fish".
        nibblingFish.Size = -1f;
    }

    public void CallCmd_SetHookDepth(float depth) { if (!SendCommand("Cmd_SetHookDepth", depth)) Cmd_SetHookDepth(depth); }
    [Command] public virtual void Cmd_SetHookDepth (float depth)
    {
        // An unchanged depth skips the nibble check and the depth multiplier update.
        if (hookDepth == depth)
            return;

        // Example: a nibble that started at depth 10 survives a move to 13, but a move to 15 drops
        // it and makes 15 the new reference.
        if (Mathf.Abs(nibbleHookDepth - depth) > 4f)
        {
            nibbleHookDepth = depth;
            nibblingFish.Size = -1f;
            nibbleForce = 0f;
        }

        hookDepth = depth;
        // Refreshes each fish's depth-based bite chance, which relies on fishArray being loaded.
        for (int i = 0; i < depthMultipliers.Length; i++)
        {
            depthMultipliers[i] = fishArray[i].BiteChance(hookDepth);
        }
    }

    /// <summary>
    /// Starts at -1 so the "too slow" check in Rpc_LineUp fails before any bite.
    /// </summary>
    protected float lastBiteTime = -1f;
}
