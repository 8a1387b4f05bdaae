/*
 * Lets the player find and join networked games: on enable it waits for the network manager
 * singleton, then refreshes the host list and starts LAN discovery as a client. Hosts arrive from
 * LAN discovery events and from the lobby manager's fetch callback, and each becomes a list entry
 * whose click selects it and whose quick second click joins it. OnJoin checks the selected host's
 * address, version and player count before connecting directly or asking for a password first.
 * Joins by typed IP and port skip the list. The selected host is shared state that OnEnable and
 * Refresh reset to an empty entry.
 */
using System.Collections;
using System.Collections.Generic;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OnlineMenu : GameScreen
{
    public GameObject hostsList;
    public GameObject topBar;

    public GameObject hostPrefab;

    public Button btn_join;

    public InputField filterInput;

    [SerializeField]
    private Button refreshBtn;

    [SerializeField]
    private Button hostBtn;

    /// <summary>
    /// Host that OnJoin and StartConnecting act on; it is reset to a null IP and port -1, which
    /// OnJoin treats as nothing selected.
    /// </summary>
    private HostData selectedHost;
    private HostListObject selectedHLO;
    private MyNetworkManager networkManager;

    /// <summary>
    /// Time of the last click that selected an entry; a second click on the same entry within
    /// doubleClickTime (0.5 s) joins that host.
    /// </summary>
    private float lastHLOClick = 0;
    public InputField directJoinIP;
    public InputField directJoinPort;
    float doubleClickTime = 0.5F;

    private PopupScreen connectingPopup = null;

    /// <summary>
    /// Port text that doesn't parse as an integer ends the call without connecting; otherwise it
    /// connects with no password.
    /// </summary>
    public void DirectJoin()
    {
        selectedHost.ip = directJoinIP.text;
        int port;
        if (!int.TryParse(directJoinPort.text, out port))
            return;
        selectedHost.port = port;
        StartConnecting(string.Empty);
    }

    void Awake()
    {
        if (topBar) topBar.SetActive(false);
    }

    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    public override void Start()
    {
        base.Start();

        // Clears whatever children the list holds at start, so only hosts added at runtime are
        // shown.
        for (int i = 0; i < hostsList.transform.childCount; ++i)
        {
            Destroy(hostsList.transform.GetChild(i).gameObject);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Shuts down existing clients before browsing and clears the selection, so OnJoin refuses
        // until a host is picked.
        NetworkClient.ShutdownAll();
        selectedHost = new HostData(null, -1);
        StartCoroutine(InitNetworkManager());

        // Both subscriptions are removed in OnDisable, so re-enabling the menu doesn't add
        // duplicate handlers.
        NetworkDiscovery.onHostDataReceived += AddHostToList;
        LobbyManager.onHostDataReceived += AddHostToList;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        NetworkDiscovery.onHostDataReceived -= AddHostToList;
        LobbyManager.onHostDataReceived -= AddHostToList;
    }

    private IEnumerator InitNetworkManager()
    {
        // Waits a frame at a time until the network manager singleton exists, since Refresh and
        // the discovery calls below need it.
        while (NetworkManager.singleton == null)
            yield return null;

        networkManager = (MyNetworkManager)NetworkManager.singleton;
        networkManager.discovery.Initialize();
        Refresh();

        networkManager.discovery.StartAsClient();
    }

    public override void OnBackButton()
    {
        // Stops LAN discovery, started in InitNetworkManager, before leaving the menu.
        networkManager.discovery.Stop();
        base.OnBackButton();
    }

    public void Refresh()
    {
        // The button stays off until WaitForRefresh turns it back on; both the shown list and
        // discovery's list are emptied before lobbies are fetched asynchronously into
        // PopulateHostList.
        refreshBtn.interactable = false;
        StartCoroutine(WaitForRefresh());
        ClearHostList();
        networkManager.discovery.ResetList();

        // fetch lobbies
        if (LobbyManager.Instance)
            LobbyManager.Instance.FetchLobbies(PopulateHostList);

        selectedHost = new HostData(null, -1);
        selectedHLO = null;
    }

    private IEnumerator WaitForRefresh()
    {
        // The cooldown ends 5 s from now. The loop always waits at least 2 s (while coolDown
        // exceeds now plus 3), then keeps waiting while the lobby manager exists and reports it
        // can't refresh, up to the 5 s mark. E.g. at t=10, coolDown is 15: the button stays off
        // until 12, and until 15 at most if CanRefresh stays false.
        float coolDown = Time.time + 5f;
        while (coolDown > Time.time + 3f || LobbyManager.Instance && !LobbyManager.Instance.CanRefresh && coolDown > Time.time)
        {
            yield return null;
        }
        refreshBtn.interactable = true;
    }

    private void ClearHostList()
    {
        int childCount = hostsList.transform.childCount;
        // Destroy takes effect at the end of the frame, so childCount and the GetChild indices
        // stay stable through the loop.
        for (int i = 0; i < childCount; i++)
        {
            Destroy(hostsList.transform.GetChild(i).gameObject);
        }
    }

    private void PopulateHostList(List<HostData> hosts)
    {
        Debug.Log("Populating host list");

        // The group is created on demand here and in AddHostToList, so either can run first.
        var groupComponent = hostsList.GetComponent<SelectableGroup>();
        if (!groupComponent)
            groupComponent = hostsList.AddComponent<SelectableGroup>();
        groupComponent.Clear(-1);

        for (int i = 0; i < hosts.Count; ++i)
        {
            HostData current = hosts[i];
            AddHostToList(current);
        }
    }

    public void AddHostToList(HostData current)
    {
        Debug.Log("AddHostToList[" + current + "]");

        // The prefab must carry a HostListObject; if not, the instance is destroyed and the host
        // is skipped with an error.
        GameObject hostObj = (GameObject)GameObject.Instantiate(hostPrefab);
        HostListObject hlo = hostObj.GetComponent<HostListObject>();
        if (!hlo)
        {
            Destroy(hostObj);
            Debug.LogError("Instantiated gameobject doesn't contain HostListObject");
            return;
        }

        // Passing false keeps the prefab's local layout rather than its world position when
        // parenting it under the list.
        hostObj.transform.SetParent(hostsList.transform, false);

        var groupComponent = hostsList.GetComponent<SelectableGroup>();
        if (!groupComponent)
            groupComponent = hostsList.AddComponent<SelectableGroup>();
        groupComponent.Add(hostObj);

        hlo.SetHost(current);
        hlo.button.onClick.AddListener(() =>
        {
            // The lambda captures this entry's hlo and host data, so each entry selects its own
            // host. A click joins only if the same entry was selected less than doubleClickTime
            // ago; otherwise it selects the entry, restarts the timer and sets the active level to
            // the host's map.
            if (lastHLOClick + doubleClickTime > Time.time && selectedHLO == hlo)
            {
                OnJoin();
            }
            else
            {
                lastHLOClick = Time.time;
                selectedHLO = hlo;
                Configure.Instance.ActiveLevel = current.map;

                selectedHost = current;
            }
        });
    }

    public void OnChangeGameMode(int index)
    {
        index--;

        if (index >= 1)
        {
            index++;
        }
    }

    public void OnHost()
    {
        Configure.Instance.IsOnline = true;
        // Discovery is stopped before the game settings scene is pushed in online mode.
        networkManager.discovery.Stop();
        string menu = "Mobile_SingleGameSettings";
        ScreenManager.Instance.PushScene(menu, false, false);
    }

    public void OnJoin()
    {
        // An empty IP or a non-positive port means nothing is selected, as after a refresh sets
        // port -1.
        if (string.IsNullOrEmpty(selectedHost.ip) || selectedHost.port <= 0)
            return;

        // Joining needs an exact version match, and a local version of zero or less blocks every
        // join.
        if (selectedHost.version != Game.version_int || Game.version_int <= 0)
        {
            ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_DIFFERENT_VERSION", "#POPUP_DIFFERENT_SERVER_VERSION", string.Empty);
            return;
        }

        // The host counts as full once players reaches maxPlayers, e.g. 4 of 4.
        if (selectedHost.players >= selectedHost.maxPlayers)
        {
            ScreenManager.Instance.PushPopup("PopupOk", "#POPUP_TITLE_SERVER_FULL", "#POPUP_SERVER_FULL", string.Empty);
            return;
        }

        // Password-protected hosts go through the password popup, which calls StartConnecting with
        // the typed text.
        if (string.IsNullOrEmpty(selectedHost.password))
            StartConnecting(string.Empty);
        else
            OpenPasswordDialog();
    }

    public void OpenIPConnectDialog()
    {
        var popup = (PopupIPConnect)ScreenManager.Instance.PushPopup("PopupIP_Join", string.Empty, string.Empty, string.Empty);

        // Prefills the popup with the address saved in PlayerPrefs by the last accepted submit.
        var previousIP = PlayerPrefs.GetString("PreviousHostIP");
        var previousPort = PlayerPrefs.GetString("PreviousHostPort");

        if (!string.IsNullOrEmpty(previousIP))
            popup.ipText.text = previousIP;
        if (!string.IsNullOrEmpty(previousPort))
            popup.portText.text = previousPort;

        // On OK with a non-empty IP and an integer port, the trimmed IP and the port are saved for
        // next time and a client is created straight from the network manager with an empty
        // password, instead of joining through the lobby manager.
        popup.OnClose += delegate (bool ok)
        {
            if (ok)
            {
                var ip = popup.ipText.text;
                if (string.IsNullOrEmpty(ip))
                    return;

                int port = -1;
                if (!int.TryParse(popup.portText.text, out port))
                    return;

                selectedHost.port = port;
                selectedHost.ip = ip.Trim();
                PlayerPrefs.SetString("PreviousHostIP", selectedHost.ip);
                PlayerPrefs.SetString("PreviousHostPort", selectedHost.port.ToString());
                PlayerPrefs.Save();

                Configure.Instance.IsOnline = true;
                MyNetworkManager man = (MyNetworkManager)NetworkManager.singleton;
                var host = new HostData()
                {
                    ip = selectedHost.ip,
                    port = port
                };
                LobbyManager.Instance.OpenConnectingPopup();
                man.clientPassword = string.Empty;
                man.CreateClient(host);
            }
        };
    }

    void OpenPasswordDialog()
    {
        PopupInput popup = (PopupInput)ScreenManager.Instance.PushPopup("PopupInput", "#POPUP_TITLE_GIVE_PASSWORD", "#POPUP_GIVE_PASSWORD", string.Empty);
        popup.input.contentType = InputField.ContentType.Password;
        popup.OnClose += delegate (bool ok)
        {
            if (ok)
            {
                string password = popup.input.text;

                // An empty password ends the join without any message.
                if (string.IsNullOrEmpty(password))
                    return;

                StartConnecting(password);
            }
        };
    }

    /// <summary>
    /// Shared by DirectJoin, OnJoin and the password popup: records the host on the lobby manager,
    /// stores the password on the network manager, then joins through the lobby manager.
    /// </summary>
    void StartConnecting(string password)
    {
        Debug.Log("Connecting " + selectedHost + ", ip:" + selectedHost.ip);
        LobbyManager.Instance.currentHost = selectedHost;
        Configure.Instance.IsOnline = true;
        networkManager.clientPassword = password;
        LobbyManager.Instance.JoinLobby(selectedHost);
    }
}
