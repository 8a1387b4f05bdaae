/*
 * Shows a full-screen level map that fades in and out on key presses, with markers for the local
 * player, the market, the start area and other players. Start loads the level's map and
 * depth-gradient textures and records the terrain width that WorldToMap uses to turn world X/Z
 * into map coordinates. Display shows the panel and runs ShowMapWindow, which waits for the local
 * player and then moves the markers every frame until HideAnim clears updatePlayerPosition.
 * Display, Hide and ShowMapWindow share inTransition, so a new show or hide is ignored until the
 * current one settles.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapPanelController : MonoBehaviour
{
    [SerializeField]
    private bool smoothing = false;

    [SerializeField]
    private Image mapImage;
    [SerializeField]
    private Image depthMapImage;

    [SerializeField]
    private Image buttonMap;
    [SerializeField]
    private Image buttonDepthMap;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image playerPointer;

    [SerializeField]
    private RectTransform marketMarker;

    [SerializeField]
    private RectTransform startMarker;

    [SerializeField]
    private GameObject enemyMarkerPrefab;
    /// <summary>
    /// Parallel arrays: enemyMarkers[i] is the UI marker that follows enemies[i]. An empty enemies
    /// slot leaves its marker where it is.
    /// </summary>
    private RectTransform[] enemyMarkers;
    private Transform[] enemies;
    
    public Animator mapAnimator;

    private bool initialized = false;
    /// <summary>
    /// Keeps ShowMapWindow's per-frame loop running; HideAnim clears it to end that loop.
    /// </summary>
    private bool updatePlayerPosition = false;

    /// <summary>
    /// Set at the start of a show or hide and cleared once the animator settles (show) or the 0.1 s
    /// delay ends (hide).
    /// </summary>
    private bool inTransition = false;

    private Sprite depthMapSprite;

    private Transform player;

    /// <summary>
    /// Terrain size along X, used by WorldToMap to scale both the X and the Z world axes.
    /// </summary>
    private float terrainRes;

    private void Awake()
    {
        // The map starts invisible; ToggleDisplay and Hide treat alpha 0 as hidden.
        canvasGroup.alpha = 0f;
    }

    void OnEnable()
    {
        // Key handlers follow the enable state, so a disabled panel ignores these keys. Drill and
        // escape only ever hide the map.
        KeyBindings.Instance.GetKey("map").onTriggered += ToggleDisplay;
        KeyBindings.Instance.GetKey("drill").onTriggered += Hide;
        KeyBindings.Instance.GetKey("escape").onTriggered += Hide;
    }

    void OnDisable()
    {
        KeyBindings.Instance.GetKey("map").onTriggered -= ToggleDisplay;
        KeyBindings.Instance.GetKey("drill").onTriggered -= Hide;
        KeyBindings.Instance.GetKey("escape").onTriggered -= Hide;
    }
    // Use this for initialization
    void Start()
    {
        Texture2D tex;

        // Load map image
        tex = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel) as Texture2D;
        mapImage.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        // Load depth map image
        tex = Resources.Load("Levels/Maps/" + Configure.Instance.ActiveLevel + "_depthGradient") as Texture2D;
        depthMapImage.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        // The overlay stays off until Toggle below applies the current depth-map setting.
        depthMapImage.enabled = false;

        terrainRes = Terrain.activeTerrain.terrainData.size.x;

        // Caches the local player in the background; the player pointer cannot be placed until
        // this finishes.
        StartCoroutine(WaitForInitialization());
        updatePlayerPosition = true;

        DepthMapButton.onDepthMapToggle += Toggle;
        // Applies the state DepthMapButton already holds, since the handler only hears later
        // changes.
        Toggle(DepthMapButton.ShowingDepthMap);
        marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
        startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);

        // enemies
        if (Configure.Instance.IsOnline)
        {
            LevelScene.onPlayerJoined += AddEnemy;
            LevelScene.onPlayerleft += RemoveEnemy;

            // One marker per opponent slot, the match size minus the local player: matchSize 4
            // gives three markers. AddEnemy fills enemies later.
            enemyMarkers = new RectTransform[((MyNetworkManager)UnityEngine.Networking.NetworkManager.singleton).matchSize - 1u];
            for (int i = 0; i < enemyMarkers.Length; i++)
            {
                GameObject go = Instantiate<GameObject>(enemyMarkerPrefab);
                go.transform.SetParent(playerPointer.transform.parent, false);
                // Parks the marker 10000 units below the map, out of view until it has a player to
                // follow.
                go.transform.localPosition = Vector3.up * -10000;
                // As the first sibling it is drawn before, and so beneath, the pointer and the
                // other map elements under that parent.
                go.transform.SetAsFirstSibling();
                enemyMarkers[i] = go.GetComponent<RectTransform>();
            }

            enemies = new Transform[enemyMarkers.Length];
        }
        else
        {
            // Offline, markers are built once the level reports that its AI players exist.
            LevelScene.OnAIPlayersCreated += MakeAIMarkers;
        }
    }

    public void ShowMapDetails()
    {
        if (string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
            return;

        Competition com = Game.CurrentCompetition;
        PopupMapInfo popup = (PopupMapInfo)NorvaDex.ScreenManager.Instance.PushPopup("PopUpMapInfo", string.Empty, string.Empty, string.Empty);
        // Free competitions pass a time of 0; other types pass the competition's time.
        popup.Initialize(Configure.Instance.ActiveLevel, com.competitionType != CompetitionType.Free ? com.competitionTime : 0);
    }

    private void OnDestroy()
    {
        // These handlers were added in Start, so they are removed on destroy. Removing one that
        // was never added, such as the online pair in an offline game, has no effect.
        DepthMapButton.onDepthMapToggle -= Toggle;
        LevelScene.OnAIPlayersCreated -= MakeAIMarkers;
        LevelScene.onPlayerJoined -= AddEnemy;
        LevelScene.onPlayerleft -= RemoveEnemy;
    }

    private void MakeAIMarkers()
    {
        Player[] itemsActive = Configure.Instance.CurrentLevel.Players;

        enemyMarkers = new RectTransform[itemsActive.Length];
        enemies = new Transform[enemyMarkers.Length];

        // Index 0 is not filled, so both arrays keep null there and the update loop skips it.
        // Slots 1 and up follow the same index of the level's Players array.
        for (int i = 1; i < enemyMarkers.Length; i++)
        {
            GameObject go = Instantiate<GameObject>(enemyMarkerPrefab);
            go.transform.SetParent(playerPointer.transform.parent, false);
            go.transform.localPosition = Vector3.up * -10000;
            enemyMarkers[i] = go.GetComponent<RectTransform>();

            go.transform.SetAsFirstSibling();

            enemies[i] = itemsActive[i].transform;
        }
    }

    IEnumerator WaitForInitialization()
    {
        if (initialized) yield break;

        // Polls once per frame until the level has a local player. A later call returns at once
        // after the first has finished.
        while (!Configure.Instance.CurrentLevel.LocalPlayer)
            yield return null;

        player = Configure.Instance.CurrentLevel.LocalPlayer.transform;

        initialized = true;
    }

    public void ToggleDisplay()
    {
        // Hidden means transparent or inactive, so in either case the first toggle shows the map.
        if (canvasGroup.alpha == 0f || !gameObject.activeSelf)
        {
            Display();
        }
        else
        {
            Hide();
        }
    }

    public void Display()
    {
        // Ignored while a show or hide is running; ShowMapWindow clears the flag once the animator
        // settles.
        if (inTransition) return;

        inTransition = true;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Gives keyboard or controller focus to the depth-map button, unless the event system is
        // already selecting.
        if (!NorvaDex.ScreenManager.Instance.EventSystem.alreadySelecting)
        {
            NorvaDex.ScreenManager.Instance.EventSystem.SetSelectedGameObject(buttonDepthMap.gameObject);
        }

        mapAnimator.Play("Show", 0, 0f);
        updatePlayerPosition = true;
        StartCoroutine(ShowMapWindow());
    }

    IEnumerator ShowMapWindow()
    {
        // make sure we are initialized
        if (!initialized)
        {
            // Waits for player, because WorldToMap(player.transform.position) below needs it.
            yield return StartCoroutine(WaitForInitialization());
        }

        // set player position.
        playerPointer.rectTransform.localPosition = WorldToMap(player.transform.position);
        if (marketMarker)
        {
            marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
        }
        startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);
        // fade in the window
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        // Runs once per frame until HideAnim sets updatePlayerPosition to false.
        while (updatePlayerPosition)
        {
            playerPointer.rectTransform.localPosition = WorldToMap(player.transform.position);
            // Aims the pointer's up axis along the player's horizontal facing, with world X and Z
            // mapped to map X and Y. Its forward stays on +Z, so it turns only within the map
            // plane.
            playerPointer.transform.LookAt(playerPointer.transform.position + Vector3.forward, new Vector3(player.forward.x, player.forward.z, 0).normalized);
            
            if (enemyMarkers != null && enemyMarkers.Length > 0)
            {
                for (int i = 0; i < enemyMarkers.Length; i++)
                {
                    if (enemies[i] != null)
                    {
                        // Markers with an empty enemy slot are not moved, so removed players stay
                        // parked off the map.
                        enemyMarkers[i].localPosition = WorldToMap(enemies[i].position);
                    }
                }
            }

            // The show counts as finished once layer 0 stops blending, which lets Hide act again.
            if (!mapAnimator.IsInTransition(0))
                inTransition = false;
            
            yield return null;
        }
    }

    private void Toggle(bool showDepthMap)
    {
        // With the depth map on, the plain-map button is shown to switch back, and the other way
        // round.
        depthMapImage.enabled = showDepthMap;
        buttonMap.enabled = showDepthMap;
        buttonDepthMap.enabled = !showDepthMap;
    }

    public void Hide()
    {
        if (canvasGroup.alpha == 0f || inTransition)
            return;

        inTransition = true;
        StartCoroutine(HideAnim());
    }

    IEnumerator HideAnim()
    {
        // Stops the ShowMapWindow loop first, so the markers freeze while the Hide clip plays.
        updatePlayerPosition = false;
        // Input stops at once; raycasts stay blocked until the alpha drops after 0.1 s of scaled
        // time.
        canvasGroup.interactable = false;
        mapAnimator.Play("Hide", 0, 0f);
        // quick wait before hide finish
        yield return new WaitForSeconds(0.1f);
        // hide the window
        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;
        inTransition = false;
    }

    public void AddEnemy(Player enemy)
    {
        // Uses the first empty slot; if every slot is taken, the player gets no marker.
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] == null)
            {
                enemies[i] = enemy.transform;
                return;
            }
        }
    }

    public void RemoveEnemy(Player enemy)
    {
        // Clears every slot holding this player's transform and parks the matching marker off the
        // map.
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] == enemy.transform)
            {
                enemies[i] = null;

                if (enemyMarkers[i])
                {
                    enemyMarkers[i].localPosition = Vector3.up * -10000;
                }
            }
        }
    }

    Vector3 WorldToMap(Vector3 worldPos)
    {
        float mapWidth = mapImage.rectTransform.rect.width;
        float mapHeight = mapImage.rectTransform.rect.height;

		// Maps X and Z linearly onto the image, centred on its middle. With terrainRes 1000 and a
		// map 500 wide, x 250 gives 250/1000*500 - 250 = -125, and x 0 gives -250, the left edge.
		Vector3 mapPos = new Vector3((worldPos.x / terrainRes) * mapWidth - (mapWidth / 2), (worldPos.z / terrainRes) * mapHeight - (mapHeight / 2), 0);

        return mapPos;
    }
}
