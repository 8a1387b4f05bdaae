/*
 * Boots the game from one persistent object. Awake enables VR when a headset is present and hides
 * the cursor. It starts crash reporting and creates the lobby, achievement, character setup,
 * network and sound objects as its children. It also loads saved data after the character setup
 * exists. Start sets drag sensitivity and either reports the VR headset or sets non-VR gravity.
 * The static properties hold the current competition, tournament and tutorial that other code
 * reads, including CompetitionStats when sorting.
 */
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.CrashLog;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using NorvaDex;
using System;

public class Game : MonoBehaviour
{	
	public const string public_version = "1.8.5";
	public const string version = "1.8.5";	//Store data version
	public Texture2D cursorTexture;
	KeyBindings keyBindings;
	AchievementManager achievementManager;
	public static CharacterSetup characterSetup;

	//Online competition/tournament
	static Competition currentCompetition;
	static Tournament ongoingTournament = null;

	public Game()
	{

	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Strips the dots and parses the rest, so 1.8.5 becomes 185. If parsing fails, it logs an
	/// error and returns 0.
	/// </summary>
	public static int version_int
	{
		get
		{
			int ver = 0;
			if (!int.TryParse(version.Replace(".", string.Empty), out ver))
				Debug.LogError("Failed to parse version:" + version);
			return ver;
		}
	}

	void Awake()
	{
		Debug.Log("Game version " + public_version + "(" + version + ")");

		if (VRDevice.isPresent)
			VRSettings.enabled = true;

		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		Cursor.visible = false;

		if (!Configure.Instance.Pirated)
			CrashReporting.Init("YOUR_CRASH_REPORTING_PROJECT_ID", Application.version, string.Empty);
		
		gameObject.AddComponent<MobileLobbyManager>();

		// A null-object achievement manager is added when none was assigned.
		if(achievementManager == null)
		{
			achievementManager = gameObject.AddComponent<NullAchievementManager>();
		}

        // The character setup is created before DataManager loads, since loading settings reads
        // its default colour.
        GameObject setup = (GameObject)Instantiate(Resources.Load("CharacterSetup"));
        characterSetup = setup.GetComponent<CharacterSetup>();
        characterSetup.transform.parent = transform;

		DataManager.Instance.Load();

		GameObject netManager = (GameObject)Instantiate(Resources.Load("MyNetworkManager"));   	
		MyNetworkManager networkManager = netManager.GetComponent<MyNetworkManager>();
		networkManager.transform.parent = transform;

		// Registers the spawned manager as the networking singleton so NetworkManager.singleton
		// refers to it.
		NetworkManager.singleton = networkManager;

		keyBindings = KeyBindings.Instance;

		// Removes ScreenManager's own audio listener and sound manager, then creates a replacement
		// SoundManager under this object.
		Destroy(ScreenManager.Instance.GetComponent<SoundManager>());
		Destroy(ScreenManager.Instance.GetComponent<AudioListener>());

		GameObject soundMan = new GameObject("SoundManager");
		soundMan.transform.parent = transform;
		soundMan.AddComponent<SoundManager>();

        GameObject soundPrefab = Instantiate(Resources.Load("SoundEffects") as GameObject);
        soundPrefab.transform.SetParent(transform, false);

        SoundTable.Instance.PlayMusic(0, 1f);
	}

	void Start()
	{
		try
		{
			if(ScreenManager.Instance.GetComponent<StandaloneInputModule>())
			{
				ScreenManager.Instance.GetComponent<StandaloneInputModule>().forceModuleActive = true;
				// Scales the drag threshold with screen size and density. A 1080-pixel screen at
				// 96 dpi gives 5*1080/96 = 56.25, truncated to 56.
				ScreenManager.Instance.EventSystem.pixelDragThreshold = (int)(5*Screen.height /Screen.dpi);
			}
		}
		catch
		{
			Debug.LogWarning("Failed to set ScreenManager EventSystem.");
		}
		
		if(Configure.Instance.VR)
		{
			if (Configure.Instance.Oculus)
				NorvaDex.Analytics.Event("VR", "VR", "Oculus");
			else
				NorvaDex.Analytics.Event("VR", "VR", "Vive");
		}
		else
		{
			// Gravity of -40 applies only outside VR.
			Physics.gravity = Vector3.up * -40.0f;
		}
	}

	public static Competition CurrentCompetition
	{
		get {
			// Created on first read, so CompareTo never sees a null competition.
			if(currentCompetition == null)
			{
				currentCompetition = new Competition();
			}
			return currentCompetition; 
		}
		set { currentCompetition = value; }
	}

	void Update()
	{
		// keyBindings is assigned in Awake, which Unity runs before the first Update.
		keyBindings.Update();
	}

	// Tournament

	// Get or set ongoing online tournament if any
	public static Tournament CurrentTournament {
		get{ return ongoingTournament; }
		set { ongoingTournament = value; }
	}

	// Store information about currently active tutorial if any
	public static ITutorial ActiveTutorial { get; set; }
}
