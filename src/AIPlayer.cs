/*
 * Drives a computer-controlled competitor through a competition round. On Start it picks random
 * gear, a random hat and a random fishing area, and starts a timer coroutine. Each Update, while
 * the player is Running, CheckDestination watches the current path. When the player goes Idle,
 * FindNewPosition chooses a hole or an area point. On arrival, HasReachedDestination starts
 * drilling, and the Idle edge check stays quiet while startDrillingOnStop is set. Once
 * CheckRoundTime decides the remaining time only covers the walk back, hasTime turns false,
 * fishing is abandoned, and every later move leads to a random point inside the end area.
 */
using System.Collections;
using UnityEngine;

public class AIPlayer : Player
{
    #region STATE
    /// <summary>
    /// The level's start/end zone; CheckDestination and FindNewPosition use it to decide whether
    /// the player is already home after time runs out.
    /// </summary>
    protected StartEndArea endArea;
    /// <summary>
    /// Centre of the end zone at first; CheckRoundTime later shifts it to a random point inside the
    /// zone's radius.
    /// </summary>
    protected Vector3 endPosition;

    /// <summary>
    /// Index into FishingPosition's areas. It starts at -1 and Start replaces it with a random
    /// valid index before any use.
    /// </summary>
    protected int fishingAreaIndex = -1;
    /// <summary>
    /// Cleared once by CheckRoundTime. From then on FindNewPosition and CheckDestination only steer
    /// toward the end area.
    /// </summary>
    protected bool hasTime = true;

    /// <summary>
    /// Makes the drill and rod draw happen only on the first SetEquipment call, while bait is
    /// re-rolled on every call.
    /// </summary>
    private bool equipmentInitialized = false;

    /// <summary>
    /// A value of zero or below means "not set", so InitFishingLogic asks AIFishingLogic for one. A
    /// positive preset is kept.
    /// </summary>
    public float miscBonus = -1;

    public bool initialized = false;

    /// <summary>
    /// The state seen on the previous Update. It lets Update react only on the frame the state
    /// changes to Idle, not on every Idle frame.
    /// </summary>
    private PlayerState prevState = PlayerState.Disabled;

    /// <summary>
    /// Set when a move is meant to end in drilling. While it is set, Update's Idle edge skips
    /// FindNewPosition, so reaching the spot does not trigger a new search. Drill and the
    /// out-of-time path clear it.
    /// </summary>
    private bool startDrillingOnStop = false;

    /// <summary>
    /// Read through Activity, which keeps it in 1..3. It scales how often the AI changes area and
    /// how long it fishes.
    /// </summary>
    private int activity = 1;
    #endregion

    #region OPTIMIZATION
    /// <summary>
    /// Cached yields, so the coroutines do not allocate a new WaitForSeconds on each loop.
    /// </summary>
    protected WaitForSeconds checkRoundTimeInterval = new WaitForSeconds(3);
    private WaitForSeconds waitDrillingEnd = new WaitForSeconds(0.1f);
    #endregion

    #region UNITY

    /// <summary>
    /// The base Start runs first so the navigation agent and the other base members exist before
    /// the mask and equipment are set.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        this.endArea = Configure.Instance.CurrentLevel.gameObject.GetComponent<StartEndArea>();
        this.endPosition = endArea.position;
        // Random.Range with int arguments excludes the maximum, so the result is a valid index
        // from 0 to AreasAmount-1.
        this.fishingAreaIndex = UnityEngine.Random.Range(0, FishingPosition.Instance.AreasAmount);

        SetEquipment(this, PlayerState.Idle);
        StartCoroutine(CheckRoundTime());

        SetHat(UnityEngine.Random.Range(0, CharacterSetup.Instance.HatCount));

        // Clears bit 3 of the agent's area mask, so paths never cross nav-mesh area index 3.
        SetNavigationMask(navigation.areaMask & ~(1 << 3));

        // Re-rolls bait each time a fishing session ends. OnDestroy unsubscribes, so the delegate
        // does not keep calling a destroyed player.
        onExitFishing += this.SetEquipment;
    }

    void OnDestroy()
    {
        onExitFishing -= this.SetEquipment;
    }

    /// <summary>
    /// Picks gear for the current competition. A drill and rod are chosen at random once. After
    /// that, every call rolls one of five baits at 20% each, then competition rules may override
    /// the roll. The best item of that bait type for the wanted fish is equipped, plus a best hook
    /// for the balance, spoon and vertical types.
    /// </summary>
    private void SetEquipment(Player player, PlayerState state)
    {
        if (!equipmentInitialized)
        {
            equipmentInitialized = true;

            // The integer Range excludes its maximum, so the +1 makes item numbers run from 1 to
            // AmountOfDrills inclusive. The rod draw uses the same pattern.
            this.drill.EquipDrill(UnityEngine.Random.Range(1, ItemManager.Instance.AmountOfDrills + 1));
            Inventory.EquipItem(ItemManager.Instance.GetItemID(ItemManager.ROD, UnityEngine.Random.Range(1, ItemManager.Instance.AmountOfRods + 1)));
        }

        float rand = UnityEngine.Random.value;
        int bait = 0;
        // Example: a roll of 0.55 fails the 0.2 and 0.4 tests and passes 0.6, so the spoon is
        // chosen.
        if (rand < 0.2f)
        {
            bait = ItemManager.JIG_MORMUSHKA;
        }
        else if (rand < 0.4f)
        {
            bait = ItemManager.JIG_BALANCE;
        }
        else if (rand < 0.6f)
        {
            bait = ItemManager.JIG_SPOON;
        }
        else if (rand < 0.8f)
        {
            bait = ItemManager.JIG_VERTICAL;
        }
        else
        {
            bait = ItemManager.JIG_SPINNER;
        }

        // Bait-restricted competitions replace the random roll, whatever it was.
        if (Game.CurrentCompetition.competitionType == CompetitionType.Only_Mormushka)
        {
            bait = ItemManager.JIG_MORMUSHKA;
        }
        else if (Game.CurrentCompetition.competitionType == CompetitionType.Only_Balanced)
        {
            bait = ItemManager.JIG_BALANCE;
        }

        Fishes wantedFish = GetWantedFish();
        ItemManager.Item item = GetBestItem(bait, wantedFish);

        // These three bait types get a hook as well, and it is equipped before the bait item.
        switch (bait)
        {
            case ItemManager.JIG_BALANCE:
            case ItemManager.JIG_SPOON:
            case ItemManager.JIG_VERTICAL:
                ItemManager.Item feeder = GetBestItem(ItemManager.HOOK, wantedFish);
                Inventory.EquipItem(feeder.id);
                break;
            default:
                break;
        }

        Inventory.EquipItem(item.id);
    }

    /// <summary>
    /// A linear scan for the item with the highest multiplier for the wanted fish. The comparison
    /// is strict, so on a tie the earliest item in the list wins. An empty list throws at index 0.
    /// </summary>
    private ItemManager.Item GetBestItem(int itemType, Fishes wantedFish)
    {
        System.Collections.Generic.List<ItemManager.Item> bestItems = ItemManager.Instance.GetItemList(itemType);
        ItemManager.Item chosenItem = bestItems[0];
        float multiplier = ItemManager.Instance.GetItemMultiplier(chosenItem, wantedFish);
        for (int j = 1; j < bestItems.Count; j++)
        {
            float chosenMultiplier = ItemManager.Instance.GetItemMultiplier(bestItems[j], wantedFish);
            if (chosenMultiplier > multiplier)
            {
                multiplier = chosenMultiplier;
                chosenItem = bestItems[j];
            }
        }

        return chosenItem;
    }

    /// <summary>
    /// Places the AI on the nav mesh before the round starts. It first snaps to terrain height in
    /// Disabled state. It then keeps toggling the agent, lifting the body 0.5 above the terrain and
    /// sampling the nav mesh within 5 units until the agent reports it is on the mesh. Finally it
    /// plans a path to the chosen fishing area at zero speed and sets initialized once the path
    /// exists.
    /// </summary>
    public IEnumerator SetStartDestination()
    {
        transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position), transform.position.z);

        WaitForSeconds wait = new WaitForSeconds(0.05f);
        myState = PlayerState.Disabled;
        yield return wait;
        // The obstacle is turned off before the agent is turned on, so the agent does not start
        // inside its own carving obstacle.
        navObstacle.enabled = false;
        navigation.enabled = true;

        while (!navigation.isOnNavMesh)
        {
            navigation.enabled = !navigation.enabled;
            transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position) + 0.5f, transform.position.z);
            NavMeshHit hit;
            if (NavMesh.SamplePosition(transform.position, out hit, 5.0f, NavMesh.AllAreas))
            {
                transform.position = hit.position + Vector3.up * 0.5f;// NavMesh.SamplePosition gives the position in Nav Mesh if it’s near the old position
            }
            yield return wait;
        }

        navigation.enabled = true;
        // With speed 0 the path is planned but the player does not move. OnCompetitionStart later
        // switches to Running when a path exists.
        navigation.speed = 0f;
        myState = PlayerState.Disabled;
        destinationPosition = FishingPosition.Instance.GetPosition(fishingAreaIndex);
        navigation.SetDestination(destinationPosition);
        while (!navigation.hasPath)
        {
            yield return wait;
        }
        this.initialized = true;
    }

    protected override void Update()
    {
        // While Disabled, even the base Update is skipped, so setup in SetStartDestination is not
        // disturbed.
        if (myState == PlayerState.Disabled)
        {
            return;
        }
        base.Update();

        if (myState == PlayerState.Running)
        {
            CheckDestination();
        }

        // This is true only on the first Idle frame after some other state. Example: Running then
        // Idle triggers one FindNewPosition, and Idle then Idle does nothing.
        if (myState == PlayerState.Idle && myState != prevState)
        {
            if (!startDrillingOnStop)
            {
                FindNewPosition();
            }
        }

        // This must stay last, so the edge checks above compare against the previous frame.
        prevState = myState;
    }

    protected override void InitFishingLogic()
    {
        if (miscBonus <= 0)
        {
            miscBonus = AIFishingLogic.GetMiscBonus();
        }
        fishingLogic = AIFishingLogic.AttachToPlayer(this, miscBonus);
    }

    /// <summary>
    /// Refuses to move while Disabled, Drilling or Fishing and returns false. Otherwise it releases
    /// any claimed hole first so other players can take it.
    /// </summary>
    public override bool SetDestination(Vector3 newDestination)
    {
        if (myState == PlayerState.Disabled || myState == PlayerState.Drilling || myState == PlayerState.Fishing)
        {
            return false;
        }

        if (MyHole != null)
        {
            MyHole.Occupied = false;
        }

        StartRunning(newDestination);
        return true;
    }

    /// <summary>
    /// Picks the next target. When time is up it heads to the end point, unless the player is
    /// already inside the end area. Otherwise it may shift to a nearby area, then tries for a free
    /// hole there, and falls back to the area's own position. A result of Vector3.zero means no
    /// position, and the player stops.
    /// </summary>
    protected virtual void FindNewPosition()
    {
        if (myState == PlayerState.Disabled || myState == PlayerState.Drilling)
        {
            return;
        }

        if (MyHole != null)
        {
            MyHole.Occupied = false;
        }

        if (!hasTime)
        {
            startDrillingOnStop = false;

            if (!endArea.EndAreaContains(transform.position))
            {
                StartRunning(endPosition);
            }

            return;
        }
        startDrillingOnStop = true;
        // The chance to change area is 25% per Activity level: 25% at 1 and 75% at 3.
        if (UnityEngine.Random.Range(0f, 1f) < 0.25f * Activity)
        {
            // The shift is truncated toward zero. With Activity 3, a roll of -0.7 gives
            // (int)(-2.1) = -2.
            fishingAreaIndex += (int)(UnityEngine.Random.Range(-1f, 1f) * Activity);

            // Wraps the index once. Example: with 5 areas, index 6 becomes 1 and index -1 becomes
            // 4.
            if (fishingAreaIndex >= FishingPosition.Instance.AreasAmount)
            {
                fishingAreaIndex -= FishingPosition.Instance.AreasAmount;
            }
            else if (fishingAreaIndex < 0)
            {
                fishingAreaIndex += FishingPosition.Instance.AreasAmount;
            }
        }

        // A 15% chance to skip holes entirely and walk to the open area position.
        DrillHole newHole = UnityEngine.Random.Range(0f, 1f) < 0.15f ? null : FishingPosition.Instance.GetAvailableHole(fishingAreaIndex);
        // Drawing the hole the player already had counts as no hole, so the player moves on to the
        // area position instead of staying put.
        if (newHole != null && newHole == MyHole)
        {
            MyHole = null;
        }
        else {
            MyHole = newHole;
        }

        if (MyHole == null)
        {
            destinationPosition = FishingPosition.Instance.GetPosition(fishingAreaIndex);
        }
        else {
            // Stops 0.1 units short of the hole centre, on the line from the player toward the
            // hole.
            destinationPosition = MyHole.transform.position - (MyHole.transform.position - myTransform.position).normalized * 0.1f;
        }

        if (destinationPosition != Vector3.zero)
        {
            StartRunning(destinationPosition);
        }
        else
        {
            StopRunning();
        }
    }

    /// <summary>
    /// Runs each frame while Running. It re-plans when the path is lost, when the target hole gets
    /// taken, or when the destination is no longer near the nav mesh. When the agent is within
    /// stopping distance, it either settles in the end area (out of time) or, within 1 unit of the
    /// destination, calls HasReachedDestination.
    /// </summary>
    protected virtual void CheckDestination()
    {
        if (prevState == PlayerState.Running && !navigation.hasPath)
        {
            FindNewPosition();
            myState = PlayerState.Idle;
        }
        
        // Another player claimed the hole first, so the claim is dropped and a new target is
        // chosen.
        if (MyHole != null && MyHole.Occupied)
        {
            MyHole = null;
            FindNewPosition();
            return;
        }

        destinationDistance = Vector3.Distance(destinationPosition, myTransform.position);

        NavMeshHit navHit2;
        // The destination must have nav mesh within 0.5 units on any area. If not, or if the path
        // is invalid, a new target is chosen.
        if (!NavMesh.SamplePosition(destinationPosition, out navHit2, 0.5f, int.MaxValue)
            || navigation.pathStatus == NavMeshPathStatus.PathInvalid)
        {
            MyHole = null;
            FindNewPosition();
        }

        if (navigation.enabled)
        {
            if (navigation.remainingDistance <= navigation.stoppingDistance)
            {
                if (!hasTime)
                {
                    if (!endArea.EndAreaContains(transform.position))
                    {
                        FindNewPosition();
                    }
                    else
                    {
                        StopRunning();
                    }
                    return;
                }

                // The agent's own stopping test can pass while the stored destination is still
                // more than 1 unit away, so arrival waits for the real distance.
                if (destinationDistance > 1.0f)
                {
                    return;
                }
                HasReachedDestination();
            }
        }
    }

    /// <summary>
    /// Ends the walk. With no hole, it drills only where the water is deeper than MIN_WATER_DEPTH,
    /// and turns the agent off first. Otherwise it clears the flag, so Update can search again on
    /// the next Idle edge. With a hole, it drills only if this move was meant to end in drilling.
    /// Listeners are then told the resulting state.
    /// </summary>
    protected virtual void HasReachedDestination()
    {
        StopRunning();

        if (MyHole == null)
        {
            waterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(myTransform.position.x, myTransform.position.z);
            if (waterDepth > MIN_WATER_DEPTH)
            {
                navigation.enabled = false;
                Drill();
            }
            else
            {
                startDrillingOnStop = false;
            }
        }
        else if(startDrillingOnStop)
        {
            Drill();
        }

        if (onReachedDestination != null)
            onReachedDestination(this, this.myState);
    }

    /// <summary>
    /// Every 3 seconds it compares the time left with 85% of the straight-line distance to the end
    /// point. Example: 40 units away gives a threshold of 34 seconds. When time runs out it waits
    /// for drilling to finish, clears the animation flags, frees the hole and exits fishing. It
    /// then waits for Idle or Running and runs to a random point within EndRadius of the end area's
    /// centre.
    /// </summary>
    protected virtual IEnumerator CheckRoundTime()
    {
        while (hasTime)
        {
            float timeLeft = Game.CurrentCompetition.timeLeft;
            if (timeLeft <= Vector3.Distance(transform.position, this.endPosition) * 0.85f)
            {
                hasTime = false;
            }
            yield return this.checkRoundTimeInterval;
        }

        if (myState == PlayerState.Drilling)
        {
            while (myState == PlayerState.Drilling)
            {
                yield return waitDrillingEnd;
            }
        }
        animator.SetBool("Drilling", false);
        animator.SetBool("Fishing", false);
        if (MyHole != null)
        {
            MyHole.Occupied = false;
            MyHole = null;
        }

        ExitFishing();
        while (this.myState != PlayerState.Idle && this.myState != PlayerState.Running)
        {
            yield return null;
        }
        // The forward vector is rotated by a random angle around the vertical axis, which gives a
        // flat unit direction for the offset.
        Vector3 endPositionOffset = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;

        this.endPosition += endPositionOffset * UnityEngine.Random.Range(0f, this.endArea.EndRadius);
        StartRunning(endPosition);
    }

    public override void Drill()
    {
        // The flag is cleared before drilling starts, so Update's Idle edge resumes searching for
        // positions after this session.
        startDrillingOnStop = false;
        base.Drill();
    }

    public override void EnterFishing() 
    {
        base.EnterFishing();
        // Schedules the end of fishing after 50–200 seconds divided by Activity. At Activity 2
        // that is 25–100 seconds.
        Invoke("ExitFishing", UnityEngine.Random.Range(50f, 200f) / this.Activity);
    }

    protected override void OnCompetitionStart()
    {
        // A path planned by SetStartDestination at zero speed means the player can simply switch
        // to Running.
        if (navigation.enabled && navigation.hasPath)
        {
            myState = PlayerState.Running;
        }
        else
        {
            base.OnCompetitionStart();
        }
    }
    #endregion

    #region GAME LOGIC
    public Fishes WantedFish { get; private set; }

    /// <summary>
    /// Maps the competition type to the fish the AI aims for and stores it in WantedFish. Mixed
    /// competitions pick at random. Single-species competitions fix the fish. Bait-restricted ones
    /// pick from the small or big groups.
    /// </summary>
    private Fishes GetWantedFish()
    {
        Fishes fish = Fishes.Perch;
        switch (Game.CurrentCompetition.competitionType)
        {
            case CompetitionType.Total_Weight:
            case CompetitionType.Total_Amount:
            case CompetitionType.Most_Species:
                {
                    fish = RandomFish();
                    break;
                }
            case CompetitionType.Only_Smelt:
            case CompetitionType.Total_Amount_Smelt:
                {
                    fish = Fishes.Smelt;
                    break;
                }
            case CompetitionType.Only_Perch:
            case CompetitionType.Only_Perch_Quantity:
                {
                    fish = Fishes.Perch;
                    break;
                }
            case CompetitionType.Only_Ruffe_Quantity:
                {
                    fish = Fishes.Ruffe;
                    break;
                }
            case CompetitionType.Only_Pike:
            case CompetitionType.Only_Pike_Quantity:
                {
                    fish = Fishes.Pike;
                    break;
                }
            case CompetitionType.Only_Perch_Bass:
                {
                    switch(UnityEngine.Random.Range(0, 3))
                    {
                        case 0:
                            fish = Fishes.Perch;
                            break;
                        case 1:
                            fish = Fishes.Largemouth_Bass;
                            break;
                        case 2:
                            fish = Fishes.Smallmouth_Bass;
                            break;
                    }
                    break;
                }
            case CompetitionType.Only_Trout:
                {
                    switch (UnityEngine.Random.Range(0, 4))
                    {
                        case 0:
                            fish = Fishes.Brown_Trout;
                            break;
                        case 1:
                            fish = Fishes.Brook_Trout;
                            break;
                        case 2:
                            fish = Fishes.Rainbow_Trout;
                            break;
                        case 3:
                            fish = Fishes.Salmon;
                            break;
                    }
                    break;
                }
            case CompetitionType.Biggest_Fish:
            case CompetitionType.Three_Biggest:
                {
                    fish = RandomBigFish();
                    break;
                }
            case CompetitionType.Only_Mormushka:
                {
                    fish = RandomSmallFish();
                    break;
                }
            case CompetitionType.Only_Balanced:
                {
                    fish = RandomBigFish();
                    break;
                }
            default:
                {
                    fish = RandomFish();
                    break;
                }
        }
        this.WantedFish = fish;
        return fish;
    }

    private Fishes RandomBigFish()
    {
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                return Fishes.Pike;
            case 1:
                return Fishes.Rainbow_Trout;
            case 2:
                return Fishes.Salmon;
            case 3:
                return Fishes.Sturgeon;
            default:
                return Fishes.Pike;
        }
    }

    private Fishes RandomSmallFish()
    {
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                return Fishes.Rudd;
            case 1:
                return Fishes.Roach;
            case 2:
                return Fishes.Ruffe;
            case 3:
                return Fishes.Smelt;
            default:
                return Fishes.Ruffe;
        }
    }

    private Fishes RandomFish()
    {
        // Each fish value here is a single bit. A draw of 2 gives (Fishes)4, and draws run from 0
        // to FISH_TYPE_COUNT-1.
        Fishes fish = (Fishes)(1 << UnityEngine.Random.Range(0, FishStats.FISH_TYPE_COUNT));
        return fish;
    }
    #endregion

    #region ACCESSORS
    public virtual int Activity
    {
        get
        {
            return this.activity;
        }
        set
        {
            // Assignments outside 1..3 are clamped. Setting 0 gives 1 and setting 7 gives 3.
            this.activity = Mathf.Clamp(value, 1, 3);
        }
    }
    #endregion
}
