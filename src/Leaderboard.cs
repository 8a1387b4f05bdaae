/*
 * Drives the leaderboard screen: a left-hand list of selection buttons (one per fish species plus
 * "All", or one per map) picks which board to show, and the tab, page and selection are kept in
 * fields. Button clicks and page or tab changes all go through RefreshBoard. RefreshBoard asks
 * LeaderboardManager.Instance for a board name and page and passes OnLeaderboardReceived as the
 * callback. The callback starts the PopulateBoard coroutine, which adds one row to itemList every
 * two frames and then sets the page buttons. Any fill still running is stopped before a new
 * request or result, so rows from two boards never mix.
 */
using NorvaDex;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : GameScreen
{
    /// <summary>
    /// Used only for the FRIENDS tab, which PopulateBoard slices locally into pages of this size.
    /// </summary>
    public const int ITEMS_PER_PAGE = 10;
    /// <summary>
    /// Board type codes, also passed to LeaderboardListItem.SetEntry to choose whether a row's
    /// middle column shows the map or the fish.
    /// </summary>
    public const int FISH = 0;
    public const int MAP = 1;
    public const int ALL = 2;

    [SerializeField]
    private Transform fishList;
    [SerializeField]
    private Transform itemList;
    [SerializeField]
    private GameObject fishButtonPrefab;
    [SerializeField]
    private GameObject listItemPrefab;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private Button nextPageButton;
    [SerializeField]
    private Button prevPageButton;

    private SelectableGroup fishButtonGroup;
    [SerializeField]
    private Text boardTypeText;

    private LeaderboardType selectedTab;
    private Fishes selectedFish;
    private string selectedMap = string.Empty;
    private int currentBoardType = FISH;
    private int currentPage = 0;

    /// <summary>
    /// Handle to the running PopulateBoard coroutine, or null when none is running.
    /// </summary>
    private Coroutine populatingBoard;

    void Awake()
    {
        // Shows the loading indicator and removes any rows from the scene before the first
        // download.
        ClearBoard();
    }

    public override void Start()
    {
        base.Start();
        PopulateSelectionButtons(FISH);
    }

    void ClearBoard()
    {
        loading.SetActive(true);
        // Destroy is deferred to the end of the frame, so the children stay in place while the
        // loop runs and each index stays valid.
        for (int i = 0, count = itemList.childCount; i < count; i++)
        {
            Destroy(itemList.GetChild(i).gameObject);
        }
    }

    public void SetLeaderboardType(int type)
    {
        // The int comes from UI events. Any value other than the three tabs is logged and ignored,
        // and all state is left unchanged.
        LeaderboardType leaderboardType = (LeaderboardType)type;
        switch (leaderboardType)
        {
            case LeaderboardType.GLOBAL:
            case LeaderboardType.AROUND:
            case LeaderboardType.FRIENDS:
                break;
            default:
                Debug.LogWarning("Invalid tab type " + type);
                return;
        }
        // A page index from the previous tab has no meaning in the new one, so paging restarts.
        currentPage = 0;
        selectedTab = leaderboardType;
        RefreshBoard(currentBoardType);
    }

    public void ToggleSelectedGroup()
    {
        // From MAP this goes to FISH. From FISH or ALL it goes to MAP: for example, ALL (2) is not
        // MAP, so it becomes MAP.
        currentBoardType = currentBoardType == MAP ? FISH : MAP;
        PopulateSelectionButtons(currentBoardType);
    }

    public void PopulateSelectionButtons(int buttonGroup)
    {
        ClearSelectionButtons();
        // Reuses a SelectableGroup already on fishList, or adds one the first time.
        fishButtonGroup = fishList.gameObject.GetComponent<SelectableGroup>();
        if (!fishButtonGroup)
        {
            fishButtonGroup = fishList.gameObject.AddComponent<SelectableGroup>();
        }
        fishButtonGroup.Clear(-1);

        currentBoardType = buttonGroup;
        currentPage = 0;
        boardTypeText.text = Translate.String(currentBoardType == MAP ? "#MAPS" : "#SPECIES");

        // Any other value, such as ALL, leaves the selection list empty.
        switch (buttonGroup)
        {
            case FISH:
                PopulateFishSelection();
                break;
            case MAP:
                PopulateMapSelection();
                break;
        }
    }

    void ClearSelectionButtons()
    {
        for (int i = 0, count = fishList.childCount; i < count; i++)
        {
            Destroy(fishList.GetChild(i).gameObject);
        }
    }

    void PopulateFishSelection()
    {
        for (int i = 0; i < FishStats.FISH_TYPE_COUNT; i++)
        {
            GameObject buttonObject = CreateFishButton(i);
            fishButtonGroup.Add(buttonObject);
        }

        // The extra "All" button is created last but moved to the top, and it is the one selected
        // first.
        GameObject writeNickname = GameObject.Instantiate(fishButtonPrefab);
        writeNickname.GetComponent<ListItemButton>().Label = Translate.String("#ALL");
        Button writeNicknameButton = writeNickname.GetComponent<Button>();

         writeNicknameButton.onClick.AddListener(() => 
        {
            // Leaves selectedFish and selectedMap untouched, so switching back to a species or map
            // board reuses the earlier choice.
            currentBoardType = ALL;
            RefreshBoard(currentBoardType);
        });

        writeNickname.transform.SetParent(fishList, false);
        writeNickname.transform.SetAsFirstSibling();
        fishButtonGroup.Add(writeNickname);

        fishButtonGroup.SubmitObjectSelection(writeNickname);
    }

    void PopulateMapSelection()
    {
        MapInformation[] maps = CompetitionSetup.Instance.GetMaps();
        for (int i = 0; i < maps.Length; i++)
        {
            GameObject buttonObject = CreateMapButton(maps[i]);
            fishButtonGroup.Add(buttonObject);
        }
        // Selects the first map button. An empty map array adds no buttons.
        fishButtonGroup.SubmitFirst();
    }

    GameObject CreateFishButton(int fishIndex)
    {
        GameObject buttonObject = GameObject.Instantiate(fishButtonPrefab);
        buttonObject.GetComponent<ListItemButton>().Label = FishStats.fishNames[fishIndex];
        Button button = buttonObject.GetComponent<Button>();
        
        // The lambda captures this call's fishIndex, so each button keeps its own index.
        button.onClick.AddListener(() =>
       {
          
           currentBoardType = FISH;
           // Turns the index into a single-bit Fishes value. For example, index 3 gives 1 << 3 =
           // 8, and GetBoardName uses that value's enum name.
           selectedFish = (Fishes)(1 << fishIndex);
           RefreshBoard(currentBoardType);
       });
        buttonObject.transform.SetParent(fishList, false);
        return buttonObject;
    }

    GameObject CreateMapButton(MapInformation map)
    {
        GameObject buttonObject = GameObject.Instantiate(fishButtonPrefab);
        buttonObject.GetComponent<ListItemButton>().Label = map.mapName;
        Button button = buttonObject.GetComponent<Button>();

        button.onClick.AddListener(() =>
        {
            selectedMap = map.mapId;
            currentBoardType = MAP;
            RefreshBoard(currentBoardType);
        });
        buttonObject.transform.SetParent(fishList, false);
        return buttonObject;
    }

    /// <summary>
    /// The direction is added to currentPage as given, so -1 and +1 each step one page.
    /// </summary>
    public void ChangePage(int changePageDirection)
    {
        RefreshBoard(currentBoardType, changePageDirection);
    }

    public void RefreshBoard(int boardType, int changePageDirection = 0)
    {
        if (populatingBoard != null)
        {
            StopCoroutine(populatingBoard);
        }

        // The page buttons stay off until PopulateBoard finishes, so no further page change can be
        // made during a load.
        DisablePageButtons();

        currentPage += changePageDirection;
        // Negative pages are kept only on the AROUND tab. For example, page 0 plus -1 becomes 0 on
        // GLOBAL but stays -1 on AROUND and is sent that way.
        if (currentPage < 0 && selectedTab != LeaderboardType.AROUND)
        {
            currentPage = 0;
        }

        ClearBoard();
        string leaderboardName = string.Empty;
        // FISH uses the enum name of selectedFish, MAP uses the map id and ALL uses a fixed name.
        // An unknown type returns here with the board cleared and the loading indicator still
        // showing.
        switch (boardType)
        {
            case FISH:
                leaderboardName = LeaderboardManager.GetBoardName(selectedFish);
                break;
            case MAP:
                leaderboardName = LeaderboardManager.GetBoardName(selectedMap);
                break;
            case ALL:
                currentBoardType = ALL;
                leaderboardName = LeaderboardManager.GetBoardName("ALL_FISHES");
                break;
            default:
                return;
        }

        // The LeaderboardManager shown here calls the callback at once, so OnLeaderboardReceived
        // can run before this call returns.
        LeaderboardManager.Instance.DownloadLeaderboard(leaderboardName, OnLeaderboardReceived, selectedTab, currentPage);
    }

    public void OnLeaderboardReceived(LeaderboardEntry[] entries, int listMaximum)
    {
        // Unity's overloaded == is true for a destroyed component, so a reply that arrives after
        // the screen is gone is dropped. An inactive object is skipped as well, since it cannot
        // start coroutines.
        if (this == null)
        {
            return;
        }
        if (!gameObject || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (populatingBoard != null)
        {
            StopCoroutine(populatingBoard);
            populatingBoard = null;
        }
        ClearBoard();
        loading.SetActive(false);
        // An empty result leaves the list empty and both page buttons disabled.
        if (entries.Length == 0)
        {
            return;
        }
       
           populatingBoard = StartCoroutine(PopulateBoard(entries, listMaximum));
    }

    IEnumerator PopulateBoard(LeaderboardEntry[] entries, int listMaximum)
    {
        bool hasPrevPage = false;
        bool hasNextPage = false;
        int i = 0;
        int count = entries.Length;
        // On FRIENDS the full list is paged locally. For example, page 1 with 25 entries shows
        // indices 10 to 19 and has a next page; with 15 entries it shows 10 to 14 and has none. On
        // GLOBAL and AROUND the reply is one page, judged by rank: ranks 11 to 20 out of 50 enable
        // both buttons.
        switch (selectedTab)
        {
            case LeaderboardType.FRIENDS:
                i = currentPage * ITEMS_PER_PAGE;
                count = Mathf.Clamp(i + ITEMS_PER_PAGE, i, entries.Length);
                hasPrevPage = (currentPage > 0);
                hasNextPage = (entries.Length > count);
                break;
            case LeaderboardType.GLOBAL:
                hasPrevPage = (entries[0].rank > 1);
                hasNextPage = (entries[entries.Length - 1].rank < listMaximum);
                break;
            case LeaderboardType.AROUND:
                hasPrevPage = (entries[0].rank > 1);
                hasNextPage = (entries[entries.Length - 1].rank < listMaximum);
                break;
        }

        
        while (i < count)
        {
            AddEntry(entries[i]);
            // Once the player's own row is shown on AROUND, the page resets to 0, so the next
            // ChangePage steps from 0.
            if (selectedTab == LeaderboardType.AROUND && entries[i].isMe)
            {
                currentPage = 0;
            }
            // Two yields per entry make one row appear every two frames.
            yield return null;
            yield return null;
            i++;
        }

        // These run only if the fill completes. A stopped fill leaves both buttons disabled until
        // the next fill finishes.
        prevPageButton.interactable = hasPrevPage;
        nextPageButton.interactable = hasNextPage;
    }

    void DisablePageButtons()
    {
        prevPageButton.interactable = false;
        nextPageButton.interactable = false;
    }

    void AddEntry(LeaderboardEntry entry)
    {
        GameObject listItem = GameObject.Instantiate(listItemPrefab);
        LeaderboardListItem script = listItem.GetComponent<LeaderboardListItem>();
        // currentBoardType is read when each row is added.
        script.SetEntry(entry, currentBoardType);
        listItem.transform.SetParent(itemList, false);
    }
    
}
