/*
 * Drives the setup screen for a single competition: the player picks a map, a competition type, a
 * bout length, a season and a time of day, and, when online, a server name, a player cap and an
 * optional password. Start fills the map and competition-type button lists, seeds the cyclers, and
 * for online play either loads the existing host's settings or applies defaults. Choosing a map
 * stores boutMap and crossfades two background images, with one coroutine running at a time and
 * the latest request queued. OnStart packs the choices into a Competition and then loads the level
 * offline, creates a host, or pushes changed settings to an existing lobby.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using NorvaDex;

public class SingleGameSetupScene : GameScreen
{
	#region Fields

	/// <summary>
	/// Bounds for the online player cap; every parse and step of playerAmount is clamped into
	/// 2..32.
	/// </summary>
	private const int MAX_ONLINE_PLAYERS = 32;
	private const int MIN_ONLINE_PLAYERS = 2;

	int boutSeasonIndex;
	int boutDaytimeIndex;
	int boutTypeIndex;
	int boutTime = 30;
	/// <summary>
	/// Empty means no map is chosen yet, and the start button stays disabled while it is empty.
	/// </summary>
	string boutMap = string.Empty;


	[Space(10)]
	[SerializeField]
	Text boutTimeLabel, boutSeasonLabel, boutDaytimeLabel, fishFightsLabel;
	[SerializeField]
	Text boutTimeLabel_vr, boutSeasonLabel_vr, boutDaytimeLabel_vr, fishFightsLabel_vr;
	[Space(10)]
	[SerializeField]
	Button btnStart;
	[SerializeField]
	LoadLevelMap mapImageLoader;
	[Space(10)]
	[SerializeField]
	Text titlebarLakeName;
	[SerializeField]
	Text competitionInfoBox;


	MapInformation[] maps;
	[Space(10)]
	[SerializeField]
	Transform mapList;
	[SerializeField]
	Transform competitionTypesList;
	[SerializeField]
	Toggle fishfightToggle;
	[SerializeField]
	Text labelVRFishfights;

	public GameObject mapSelectionButtonPrefab;



	[Space(10)]
	[SerializeField]
	Button btnNextTime, btnPrevTime, btnNextTime_vr;
	MyNetworkManager networkManager;
	/// <summary>
	/// Map id requested while a fade is still running; empty means nothing is waiting.
	/// </summary>
	string queuedFade = string.Empty;

	[SerializeField]
	Image background, background2, clouds;

	#region Online variables
	[SerializeField][Header("Online setup")]
	GameObject serverSetupContainer;

	[SerializeField]
	InputField serverNameInput;
	[SerializeField]
	InputField maxPlayersInput;
	[SerializeField]
	InputField passwordInput;
	[SerializeField]
	Toggle hasPassword;
	[SerializeField]
	Toggle showNotifications;
	[SerializeField]
	Button lessPlayers, morePlayers;
	[SerializeField]
	GameObject serverNameError;

	/// <summary>
	/// Both groups stay null until the Populate methods run, which OnActivate checks before
	/// reselecting.
	/// </summary>
	SelectableGroup selectableMap,selectableCompetition;

	/// <summary>
	/// Forced true offline, so only the map choice gates the start button; online it is set by
	/// ServerSettingsChanged.
	/// </summary>
	bool serverOK;
	/// <summary>
	/// Zero marks unparsable player text, which keeps serverOK false.
	/// </summary>
	uint playerAmount;

	/// <summary>
	/// Position in CompetitionSetup.BOUT_TIMES; the bout time is always read back through it.
	/// </summary>
	int timeIndex;
	float fadeTimer;
	Coroutine mapFadeRoutine;

	#endregion

	#endregion

	#region Methods

	#region Awake


	public void CreateOnlineServer(bool create)
	{
	}

	/// <summary>
	/// Awake runs before Start, so after this swap every label and button write in Start and later
	/// goes to the VR widgets.
	/// </summary>
	void Awake()
	{
		if (Configure.Instance.VR)
		{
			boutTimeLabel = boutTimeLabel_vr;
			boutDaytimeLabel = boutDaytimeLabel_vr;
			boutSeasonLabel = boutSeasonLabel_vr;
			btnNextTime = btnNextTime_vr;
			fishFightsLabel = fishFightsLabel_vr;
		}
	}
	#endregion
	#region UnityMethods

	public override void Start()
	{
		base.Start();

		networkManager = ((MyNetworkManager)NetworkManager.singleton);

		if(!Configure.Instance.IsOnline)
		{
			serverOK = true;
			serverSetupContainer.SetActive(false);
		}

		// PopulateMapSelection reads the maps again itself, so maps is current either way.
		ReadMapsData();
		PopulateMapSelection();
		PopulateCompetitionTypeSelection();
		if (fishfightToggle)
		{
			fishfightToggle.isOn = Configure.Instance.FishFights;
		}
		labelVRFishfights.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");

		// Get the defaults from CompetitionSetup
		boutTime = CompetitionSetup.Instance.competitionTime;
		// These indices are cast straight to Season and TimeOfDay in OnStart, so array order in
		// CompetitionSetup must match the enum order.
		boutSeasonIndex = 1;
		boutDaytimeIndex = 2; // Daytime

		// A zero step only wraps the index and renders the label. For time it also sets boutTime
		// to BOUT_TIMES[timeIndex] and writes it back to CompetitionSetup.
		OnBoutTimeChange(0);
		OnBoutSeasonChange(0);
		OnBoutDaytimeChange(0);

		if (fishFightsLabel) {
			fishFightsLabel.text = Translate.String ("#FISH_FIGHTS")+ " " + Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
		}

		if (Configure.Instance.IsOnline)
		{
			// While a lobby is open, the current host's settings are shown for editing and the
			// button becomes Save instead of Create.
			if (OnlineLobby.InLobby)
			{
				HostData host = networkManager.host;

				if (!string.IsNullOrEmpty(host.password))
				{
					passwordInput.text = host.password;
					hasPassword.isOn = true;
				}
				showNotifications.isOn = networkManager.ShowNotifications;

				playerAmount = (uint)host.maxPlayers;
				maxPlayersInput.text = playerAmount.ToString();
				btnStart.GetComponentInChildren<Text>().text =  Translate.String("#SAVE");
				serverNameInput.text = host.name;
			}
			else
			{
				ServerSettingsInit();
			}
		}
	}

	void ServerSettingsInit()
	{
		btnStart.GetComponentInChildren<Text>().text = Translate.String("#CREATE_GAME");
		serverNameInput.text = UserPlayerConfigure.UserName;
		maxPlayersInput.text = "8";

		// Validates the defaults at once; "8" parses inside 2..32, so only the name length decides
		// serverOK.
		ServerSettingsChanged(string.Empty);
	}

	public override void OnActivate()
	{
		base.OnActivate();

		if (selectableMap != null)
		{
			// Re-applies each group's stored selection when the screen is shown again.
			selectableMap.SelectObject (selectableMap.Selected);
			selectableCompetition.SelectObject (selectableCompetition.Selected);
		}
	}

	/// <summary>
	/// The argument is ignored; all state is read back from the input fields.
	/// </summary>
	public void ServerSettingsChanged(string s)
	{
		passwordInput.interactable = hasPassword.isOn;

		playerAmount	= ParsePlayersText(maxPlayersInput.text);

		// This parse replaces the result above. "50" becomes 32, "1" becomes 2, and "abc" gives 0,
		// which is then written back as "0".
		if (uint.TryParse(maxPlayersInput.text, out playerAmount))
		{
			playerAmount = (uint)Mathf.Clamp((float)playerAmount, (float)MIN_ONLINE_PLAYERS, (float)MAX_ONLINE_PLAYERS);

			maxPlayersInput.text = playerAmount.ToString();
		}
		else
		{
			playerAmount	= 0;
		}

		lessPlayers.interactable = (playerAmount > MIN_ONLINE_PLAYERS);
		morePlayers.interactable = (playerAmount < MAX_ONLINE_PLAYERS);

		maxPlayersInput.text = playerAmount.ToString();

		// The name must have 4 to 31 characters: "Lake" passes, "Bob" fails.
		serverOK = serverNameInput.text.Length > 3 && serverNameInput.text.Length < 32 && playerAmount >= MIN_ONLINE_PLAYERS;

		btnStart.interactable = (!boutMap.Equals(string.Empty) && serverOK);
		// The error object shows whenever start is disabled, including when no map is chosen.
		serverNameError.SetActive(!btnStart.interactable);
	}

	public void ChangePlayerAmount(int change)
	{
		// uint plus int widens to long, so stepping down from 0 gives -1, which clamps to 2; 32
		// plus 1 clamps back to 32.
		playerAmount = (uint)Mathf.Clamp((float)(playerAmount + change), (float)MIN_ONLINE_PLAYERS, (float)MAX_ONLINE_PLAYERS);

		maxPlayersInput.text = playerAmount.ToString();

		ServerSettingsChanged(string.Empty);
	}

	/// <summary>
	/// Same clamp as ServerSettingsChanged, returning 0 instead of a value when the text is not an
	/// unsigned number.
	/// </summary>
	uint ParsePlayersText(string str)
	{
		uint ret = 0;
		if (uint.TryParse(str, out ret))
		{
			ret = (uint)Mathf.Clamp((float)ret, (float)MIN_ONLINE_PLAYERS, (float)MAX_ONLINE_PLAYERS);
			return ret;
		}

		return 0;
	}

	public void OnStart()
	{
		// Indices are cast directly to enums; boutTypeIndex is the button position set in
		// OnCompetitionTypeSelected.
		Game.CurrentCompetition = new Competition(boutMap, (TimeOfDay)boutDaytimeIndex, (CompetitionType)boutTypeIndex, (Season)boutSeasonIndex, boutTime, false);

		Configure.Instance.ActiveLevel = boutMap;

		if (Configure.Instance.IsOnline)
		{
			HostData hostData = new HostData();

			hostData.dayTime        = boutDaytimeIndex.ToString();

			hostData.gameMode       = boutTypeIndex;
			hostData.map            = boutMap;
			hostData.name           = serverNameInput.text;
			hostData.season         = boutSeasonIndex.ToString();
			hostData.time           = boutTime.ToString();
			// int.Parse relies on ServerSettingsChanged having rewritten the field as a plain
			// number.
			hostData.maxPlayers     = int.Parse(maxPlayersInput.text);

			hostData.version        = Game.version_int;

			// Only line breaks are trimmed; spaces stay part of the password.
			string pw = passwordInput.text.Trim(new char[] { '\n', '\r' });

			networkManager.ShowNotifications = showNotifications.isOn;

			// A typed password is dropped when the toggle is off, so the host gets an empty
			// password.
			if (!string.IsNullOrEmpty(pw) && hasPassword.isOn)
			{
				hostData.password = pw;
			}
			else
			{
				hostData.password = string.Empty;
			}

			// Without an initiated lobby a new host is created; otherwise the running game's
			// settings are changed and the screen closes.
			if (!LobbyManager.Instance.Initiated)
			{
				networkManager.CreateHost(hostData);
			}
			else
			{
				networkManager.ChangeCompetitionSettings(hostData.map, boutDaytimeIndex, boutTypeIndex, boutSeasonIndex, boutTime, int.Parse(maxPlayersInput.text), hostData.password);

				OnBackButton();
			}
		}
		else
		{
			// Offline: show the loading screen, then replace the scene with the level named by the
			// map id.
			LoadingScene.Load();

			ScreenManager.Instance.ReplaceScene(Configure.Instance.ActiveLevel);
		}
	}

	public void OnBoutTimeChange(int direction) {
		// Wraps at both ends: with 4 times, index 3 plus 1 goes to 0, and 0 minus 1 goes to 3. Any
		// overshoot snaps to an end rather than wrapping modulo.
		timeIndex = timeIndex + direction;

		if(timeIndex >= CompetitionSetup.Instance.BOUT_TIMES.Length) {
			timeIndex = 0;
		} else if(timeIndex < 0) {
			timeIndex = CompetitionSetup.Instance.BOUT_TIMES.Length - 1;
		}

		boutTime = CompetitionSetup.Instance.BOUT_TIMES[timeIndex];
		if (boutTime == 1) {
			boutTimeLabel.text = string.Format ("{0} {1}", boutTime, Translate.String ("#MINUTE"));
		} else {
			boutTimeLabel.text = string.Format ("{0} {1}", boutTime, Translate.String ("#MINUTES"));
		}

		// Writes the choice back so CompetitionSetup keeps the last selected length.
		CompetitionSetup.Instance.competitionTime = boutTime;
	}

	public void OnBoutSeasonChange(int direction) {
		boutSeasonIndex = boutSeasonIndex + direction;

		if(boutSeasonIndex >= CompetitionSetup.Instance.SEASONS.Length) {
			boutSeasonIndex = 0;
		} else if(boutSeasonIndex < 0) {
			boutSeasonIndex = CompetitionSetup.Instance.SEASONS.Length - 1;
		}

		boutSeasonLabel.text = CompetitionSetup.Instance.SEASONS[boutSeasonIndex];
	}

	public void OnBoutDaytimeChange(int direction) {
		boutDaytimeIndex = boutDaytimeIndex + direction;

		if(boutDaytimeIndex >= CompetitionSetup.Instance.DAY_TIME.Length) {
			boutDaytimeIndex = 0;
		} else if(boutDaytimeIndex < 0) {
			boutDaytimeIndex = CompetitionSetup.Instance.DAY_TIME.Length - 1;
		}

		boutDaytimeLabel.text = CompetitionSetup.Instance.DAY_TIME[boutDaytimeIndex];
	}

	public void ToggleFishFights(bool value) {
		Configure.Instance.FishFights = value;
	}

	/// <summary>
	/// Flips the shared setting and refreshes the VR label, which the non-VR toggle handler does
	/// not do.
	/// </summary>
	public void ToggleFishFightsVR() {
		Configure.Instance.FishFights = !Configure.Instance.FishFights;
		labelVRFishfights.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
	}

	public void OnMapSelected(string mapID)
	{
		// Clicking the selected map again neither reloads the image nor restarts a fade.
		if (boutMap == mapID)
			return;

		boutMap = mapID;

		btnStart.interactable = boutMap != string.Empty && serverOK;

		mapImageLoader.LoadMapImage(mapID);

		// Unity cannot start a coroutine on an inactive object, so the fade is skipped while
		// hidden.
		if (gameObject.activeInHierarchy)
		{
			// Later requests overwrite the queue, so only the newest map is faded to after the
			// current fade.
			if (mapFadeRoutine != null)
			{
				queuedFade = mapID;
			}
			else
			{
				queuedFade = string.Empty;
				mapFadeRoutine = StartCoroutine(FadeBackgrounds(mapID));
			}
		}
	}

	/// <summary>
	/// Crossfades two stacked images. If background is transparent it receives the new sprite and
	/// fades toward 1 while background2 fades toward 0; otherwise the roles swap. fadeTimer
	/// advances twice per second, so a fade takes about half a second at steady frame rate.
	/// </summary>
	IEnumerator FadeBackgrounds(string mapID)
	{
		fadeTimer = 0f;
		float alpha = background.color.a;
		if (alpha == 0f)
		{
			background.LoadSpriteFromResources("Levels/Backgrounds/"+mapID);
		}
		else
		{
			background2.LoadSpriteFromResources("Levels/Backgrounds/"+mapID);
		}
		
		Color col1 = background.color;
		Color col2 = background2.color;
		while (fadeTimer < 1f)
		{
			fadeTimer = Mathf.Clamp01(fadeTimer + Time.deltaTime * 2f);
			col1.a = Mathf.Lerp(col1.a, 1f - alpha, fadeTimer);
			col2.a = Mathf.Lerp(col2.a, alpha, fadeTimer);
			background.color = col1;
			background2.color = col2;
			yield return null;
		}

		// Unloads the sprite of whichever image has just been faded out.
		if (alpha == 0f)
		{
			Resources.UnloadAsset(background2.sprite);
		}
		else
		{
			Resources.UnloadAsset(background.sprite);
		}

		// Snaps to exact end alphas, since Lerp from the moving current value may stop short.
		col1.a = 1f - alpha;
		col2.a = alpha;
		background.color = col1;
		background2.color = col2;

		// Chains straight into a queued fade, keeping mapFadeRoutine non-null so new requests keep
		// queuing.
		if (string.IsNullOrEmpty(queuedFade))
		{
			mapFadeRoutine = null;
		}
		else
		{
			mapFadeRoutine = StartCoroutine(FadeBackgrounds(queuedFade));
			queuedFade = string.Empty;
		}
	}

	public void ShowMapDetails()
	{
		if (string.IsNullOrEmpty(boutMap))
			return;

		PopupMapInfo info = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo", string.Empty, string.Empty, string.Empty);
		// For type 1 the popup gets 0 instead of a bout time.
		info.Initialize(boutMap, boutTypeIndex != 1 ? boutTime : 0);
	}

	void PopulateMapSelection()
	{
		if(mapList == null)
			mapList = transform.Find("Content");

		// Removes existing buttons from last to first so child indices stay valid while
		// destroying.
		for (int i=mapList.childCount-1; i>=0; i--)
		{
			Destroy(mapList.GetChild(i).gameObject);
		}

		ReadMapsData();
		// Each call adds another SelectableGroup component to the list object.
		selectableMap = mapList.gameObject.AddComponent<SelectableGroup>();
		// Sized with the full map count although indices 15 and 16 add no button.
		selectableMap.Init(maps.Length);

		for (var i = 0; i < maps.Length; i++)
		{
			if (i == 15 || i == 16) // Skips those maps that no longer exist.
				continue;

			//This is our button instantiated from the prefab
			var tempButton = Instantiate(mapSelectionButtonPrefab);
			selectableMap.Add(tempButton);
			var mapName = maps[i].mapId;
			var lakeName = Translate.String(maps[i].mapName);

			// Title
			tempButton.GetComponent<ListItemButton>().Label = lakeName;

			var btn = tempButton.GetComponent<Button>();
			btn.onClick.AddListener(() =>
			{
				titlebarLakeName.text = lakeName;
			});

			btn.onClick.AddListener(() =>
			{
				// Clouds are hidden only for "Level_Duck_Pond" and shown for every other map.
				clouds.enabled = mapName != "Level_Duck_Pond";

				OnMapSelected(mapName);
			});

			//here we set the button's parent to our scrollpanel
			tempButton.transform.SetParent(mapList);
			tempButton.transform.localScale = Vector3.one;
		}

		// Lets select the first map
		selectableMap.SubmitFirst();
	}

	void PopulateCompetitionTypeSelection()
	{
		for (int i=competitionTypesList.childCount-1; i>=0; i--)
		{
			Destroy(competitionTypesList.GetChild(i).gameObject);
		}

		selectableCompetition = competitionTypesList.gameObject.AddComponent<SelectableGroup> ();
		selectableCompetition.Init (CompetitionSetup.COMPETITION_TYPES_AMOUNT);
		for (int i=0; i<CompetitionSetup.COMPETITION_TYPES_AMOUNT; i++)
		{
			//This is our button instantiated from the prefab
			int type = i;
			var tempButton = Instantiate(mapSelectionButtonPrefab);
			selectableCompetition.Add (tempButton);

			tempButton.GetComponent<Button>().onClick.AddListener(() =>
			{
					OnCompetitionTypeSelected(type);
			});

			// Title
			tempButton.GetComponent<ListItemButton>().Label = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[i];

			//here we set the button's parent to our scrollpanel
			tempButton.transform.SetParent(competitionTypesList);
			tempButton.transform.localScale = Vector3.one;
		}

		// Lets select the first 
		selectableCompetition.SubmitFirst();
	}

	void OnCompetitionTypeSelected(int type)
	{
		boutTypeIndex = type;
		CompetitionSetup.Instance.competitionType = (CompetitionType)boutTypeIndex;

		competitionInfoBox.text = CompetitionSetup.Instance.COMPETITION_INFO_TRANSLATIONS[boutTypeIndex];

		bool vr = Configure.Instance.VR;
		vr = true; // The child images are greyed out in regular mode as well.
		if(type == 1) { // No bout time limit at practice, we grey this out for now.
			btnNextTime.interactable = false;
			btnNextTime.GetComponent<Image>().color = Color.gray;
			if (vr)
			{
				foreach (Image img in btnNextTime.GetComponentsInChildren<Image>())
				{
					img.color = Color.gray;
				}
			}
			if (btnPrevTime)
			{
				btnPrevTime.interactable = false;
				btnPrevTime.GetComponent<Image>().color = Color.gray;
			}
			boutTimeLabel.color = Color.gray;
		} else {
			// Only restores colours when the buttons were disabled, so switching between
			// non-practice types repaints nothing.
			if (btnNextTime && !btnNextTime.interactable) {
				btnNextTime.interactable = true;
				btnNextTime.GetComponent<Image>().color = Color.white;
				if (vr)
				{
					foreach (Image img in btnNextTime.GetComponentsInChildren<Image>())
					{
						img.color = Color.white;
					}
				}
				if (btnPrevTime)
				{
					btnPrevTime.interactable = true;
					btnPrevTime.GetComponent<Image>().color = Color.white;
				}
				boutTimeLabel.color = Color.white;
			}
		}
	}

	void ReadMapsData()
	{
		// Refreshes the cached map array from CompetitionSetup.
		maps = CompetitionSetup.Instance.GetMaps();
	}

	#region Interactions

	public override void OnBackButton()
	{
		base.OnBackButton();
	}
	#endregion
	#endregion
	#endregion
}
