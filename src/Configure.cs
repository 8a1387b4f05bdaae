/*
 * Holds the player's settings and session flags as one lazily created instance. The constructor
 * sets the language, the character prefab path and the piracy flag. Load reads every preference
 * from PlayerPrefs with defaults, runs any migration for a changed stored version, and then forces
 * several quality settings. Save writes the preferences back and stamps the current Game.version
 * into the binary storage, which the next Load compares against. Several setters have side
 * effects: RTSCamera raises onRTSCameraEnable and Language reloads translations, so assigning them
 * during Load notifies listeners.
 */
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.Analytics;
using UnityEngine.CrashLog;
using NorvaDex;
using System;

public class Configure
{
	private const string CHAR_PREFABS_PATH = "Prefabs/Characters/Fisherman";

	private bool vr;
	public delegate void SetupChangeEvent(bool enabled);
	public SetupChangeEvent onRTSCameraEnable;

	private string activeChar;
	private int activeCharIndex = -1;
	private string language;
	/// <summary>
	/// Starts as an empty action so the Language setter can invoke it without a null check.
	/// </summary>
	public System.Action onLanguageChanged = () => { };
	private bool rtsCamera;
	private bool manualDrilling;

	public Configure()
	{
		Language = PlayerPrefs.GetString("Language", "en");
		Translate.Load(Language);
		ActiveCharacter = CHAR_PREFABS_PATH;
		ActiveLevel = string.Empty;
		Dedicated = false;
		// Pirated is set to false before the check so that an exception inside the try leaves it
		// false. The empty catch drops any failure from the check or from analytics.
		try
		{
			Pirated = false;
			Pirated = CheckPirated();
			if (Pirated)
				UnityEngine.Analytics.Analytics.CustomEvent("pirated", null);
		}
		catch (System.Exception)
		{
		}
	}

	static Configure instance = null;
	public static Configure Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new Configure();
			}
			return instance;
		}
	}

	/// <summary>
	/// Only PlayerPrefs and the version stamp are written. The version written here is what Load
	/// reads next time to decide whether CheckVersionChanges runs.
	/// </summary>
	public void Save(BinaryStorage storage)
	{
		PlayerPrefs.SetFloat("Volume", AudioVolume);
		PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
		PlayerPrefs.SetInt("AudioEnabled", AudioEnabled ? 1 : 0);
		PlayerPrefs.SetString("Language", Language);

		PlayerPrefs.SetInt("WeightInLBs", WeightInLBs ? 1 : 0);
		PlayerPrefs.SetInt("DistanceInFeet", DistanceInFeet ? 1 : 0);
		PlayerPrefs.SetInt("TemperatureInFahrenheit", TemperatureInFahrenheit ? 1 : 0);
		PlayerPrefs.SetInt("MusicIngame", MusicIngame ? 1 : 0);
		PlayerPrefs.SetInt("FishFights", FishFights ? 1 : 0);
		PlayerPrefs.SetInt("RodMoveToggle", RodMoveToggle ? 1 : 0);
		PlayerPrefs.SetInt("Tutorials", Tutorials ? 1 : 0);
		PlayerPrefs.SetInt("TimeFormatIndex", TimeFormatIndex);
		PlayerPrefs.SetInt("ChatTimeout", ChatTimeout);

		PlayerPrefs.SetInt("AntiAlias", AntiAlias);
		PlayerPrefs.SetInt("AmbientOcculsion", AmbientOcculsion ? 1 : 0);
		PlayerPrefs.SetInt("TiltShift", TiltShift ? 1 : 0);
		PlayerPrefs.SetInt("TextureQuality", TextureQuality);
		PlayerPrefs.SetInt("AnisoIndex", AnisoIndex);
		PlayerPrefs.SetInt("ShadowQuality", ShadowQuality);
		PlayerPrefs.SetFloat("ZoomSpeed", ZoomSpeed);
		PlayerPrefs.SetInt("RTSCamera", RTSCamera ? 1 : 0);
		PlayerPrefs.SetInt("MouseSecondary", MouseSecondary);
		PlayerPrefs.SetInt("MobileQuality", MobileQuality);
		PlayerPrefs.SetInt("Accelerometer", Accelerometer ? 1 : 0);
		PlayerPrefs.SetInt("HighResolution", HighResolution ? 1 : 0);
		PlayerPrefs.SetInt("Limit30fps", Limit30fps ? 1 : 0);
		PlayerPrefs.SetString("CharacterColorHex", CharacterColorHex);
		PlayerPrefs.SetInt("CharacterHatIndex", CharacterHatIndex);
		PlayerPrefs.SetInt("RodTutorialSeen", RodTutorialSeen);
		PlayerPrefs.SetInt("ManualDrilling", manualDrilling ? 1 : 0);

		PlayerPrefs.Save();

		// The second Seek argument selects write mode, matching the read-mode Seek in Load.
		storage.Seek("game_config", true);
		storage.Write(Game.version);
		storage.Flush();
	}

	/// <summary>
	/// Reads the stored version first so migrations run before any preference is read.
	/// </summary>
	public void Load(BinaryStorage storage)
	{
		storage.Seek("game_config", false);
		string previousVersion = storage.ReadString(string.Empty);
		if(previousVersion != Game.version)
		{
			CheckVersionChanges(previousVersion);
		}

		AudioVolume = PlayerPrefs.GetFloat("Volume", 0.5f);
		MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.25f);
		AudioEnabled = PlayerPrefs.GetInt("AudioEnabled", 1) == 1;
		Language = PlayerPrefs.GetString("Language", "en");

		WeightInLBs = PlayerPrefs.GetInt("WeightInLBs", 0) == 1;
		DistanceInFeet = PlayerPrefs.GetInt("DistanceInFeet", 0) == 1;
		TemperatureInFahrenheit = PlayerPrefs.GetInt("TemperatureInFahrenheit", 0) == 1;
		MusicIngame = PlayerPrefs.GetInt("MusicIngame", 0) == 1;
		FishFights = PlayerPrefs.GetInt("FishFights", 1) == 1;
		RodMoveToggle = PlayerPrefs.GetInt("RodMoveToggle", 0) == 1;
		Tutorials = PlayerPrefs.GetInt("Tutorials",1) == 1;
		TimeFormatIndex = PlayerPrefs.GetInt("TimeFormatIndex", 0);
		// The timeout is clamped to at least 5, so a stored 2 loads as 5.
		ChatTimeout = Mathf.Clamp(PlayerPrefs.GetInt("ChatTimeout", 20), 5, int.MaxValue);

		AntiAlias = PlayerPrefs.GetInt("AntiAlias", 3);
		AmbientOcculsion = PlayerPrefs.GetInt("AmbientOcculsion", 1) == 1;
		TiltShift = PlayerPrefs.GetInt("TiltShift", 1) == 1;
		TextureQuality = PlayerPrefs.GetInt("TextureQuality", 0);
		AnisoIndex = PlayerPrefs.GetInt("AnisoIndex", 4);
		ShadowQuality = PlayerPrefs.GetInt("ShadowQuality", 3);
		ZoomSpeed = PlayerPrefs.GetFloat("ZoomSpeed", 5f);
		RTSCamera = PlayerPrefs.GetInt("RTSCamera", 1) == 1;
		MouseSecondary = PlayerPrefs.GetInt("MouseSecondary", 1);
		MobileQuality = PlayerPrefs.GetInt("MobileQuality", 1);

		// The default is 1 when the screen is shorter than 1080 pixels. A 720-pixel screen
		// therefore defaults to HighResolution true unless a value was saved.
		int screenGreaterThan1080p = Screen.height < 1080f ? 1 : 0;
		HighResolution = PlayerPrefs.GetInt("HighResolution", screenGreaterThan1080p) == 1;
		Limit30fps = PlayerPrefs.GetInt("Limit30fps", 1) == 1;
		AppRated = PlayerPrefs.GetInt("AppRated", 0) == 1;
		// Applies the frame cap right away: 30 when Limit30fps is on, otherwise 60.
		Application.targetFrameRate = Limit30fps ? 30 : 60 ;

		Accelerometer = PlayerPrefs.GetInt("Accelerometer", 1) == 1;
		CharacterColorHex = PlayerPrefs.GetString("CharacterColorHex");
		// An empty colour or one starting with #FFFFFF is replaced by colour 0 from
		// CharacterSetup, so CharacterSetup.Instance must exist before Load runs.
		if (string.IsNullOrEmpty(CharacterColorHex) || CharacterColorHex.StartsWith("#FFFFFF"))
		{
			string debugLog = "Wrong character color["+CharacterColorHex+"], reset to default:";
			CharacterColorHex = CharacterSetup.Instance.GetColor(0).ToHex();
			debugLog +=CharacterColorHex;
			Debug.Log(debugLog);
		}
		CharacterHatIndex = PlayerPrefs.GetInt("CharacterHatIndex", 0);

		RodTutorialSeen = PlayerPrefs.GetInt("RodTutorialSeen", 0);
		ManualDrilling = PlayerPrefs.GetInt("ManualDrilling", 1) > 0;

		// These lines override the stored values just read. AO and tilt shift end up false, and
		// the next Save persists false.
		QualitySettings.SetQualityLevel(MobileQuality, true);
		QualitySettings.antiAliasing = 0;
		QualitySettings.vSyncCount = 0;
		AmbientOcculsion = false;
		TiltShift = false;

		// The property keeps the count from before this launch, while the stored value is raised
		// by one. The first launch reads 0 and stores 1.
		GameStartedCount = PlayerPrefs.GetInt("GameStartedCount", 0);
		PlayerPrefs.SetInt("GameStartedCount", GameStartedCount + 1);
		PlayerPrefs.Save();

		Translate.Load(Language);
	}

	void CheckVersionChanges(string previousVersion)
	{
		// Only saves from 1.5.3 are migrated: MoneyEarned is rebuilt as money spent plus the money
		// currently held.
		if (previousVersion == "1.5.3")
		{
			//update achievement MoneyEarned
			AchievementManager.Instance.MoneyEarned = AchievementManager.Instance.MoneyUsed + UserPlayerConfigure.Instance.UserInventory.Money;
		}
	}

	public string ActiveCharacter
	{
		// The getter appends the index to the prefab path. The index stays at -1 until a value is
		// assigned, and after that it is always at least 1.
		get { return activeChar + ActiveCharacterIndex; }
		private set { activeChar = value; }
	}
	public int ActiveCharacterIndex
	{
		get { return activeCharIndex; }
		set { activeCharIndex = Mathf.Clamp(value, 1, int.MaxValue); }
	}
	public int CharacterHatIndex { get; set; }
	public string CharacterColorHex { get; set; }
	public string ActiveLevel { get; set; }	// What level is loaded in the game process now (empty if no level)
	public float PlayerLocationDepth { get; set; }	// Where in (top-bottom) the boat is located
	public LevelScene CurrentLevel { get; set; }
	public bool IsOnline { get; set; }
	public bool AudioEnabled { get; set; }
	public bool FullScreen { get; set; }
	public bool VSync { get; set; }
	public bool AmbientOcculsion { get; set; }
	public bool TiltShift { get; set; }
	public bool Accelerometer { get; set; }
	public bool WeightInLBs { get; set; }
	public bool DistanceInFeet { get; set; }
	public bool TemperatureInFahrenheit { get; set; }
	public bool MusicIngame { get; set; }
	public bool RTSCamera
	{
		get { return rtsCamera; }
		// Every assignment, including the one in Load, calls the listener with the new value.
		set
		{
			rtsCamera = value;
			if (onRTSCameraEnable != null)
				onRTSCameraEnable(rtsCamera);
		}
	}
	public bool FishFights { get; set; }
	public bool RodMoveToggle { get; set; }
	public bool Tutorials { get; set; }
	public float MusicVolume { get; set; }
	public float AudioVolume { get; set; }
	public float ZoomSpeed { get; set; }
	public int AspectIndex { get; set; }
	public int ResolutionIndex { get; set; }
	public int AntiAlias { get; set; }
	public int TextureQuality { get; set; }
	public int AnisoIndex { get; set; }
	public int ShadowQuality { get; set; }
	public int MobileQuality { get; set; }
	public int MouseSecondary { get; set; }
	public int TimeFormatIndex { get; set; }	// 0=12h AM/PM | 1=24h
	public int ChatTimeout { get; set; }
	public int RodTutorialSeen { get; set; }
	public string Language
	{
		// The getter returns zh-cn whatever was assigned.
		get 
		{ 
			return "zh-cn";
		}
		// Each assignment stores zh-cn, reloads translations and calls onLanguageChanged, which
		// can fire during construction and during Load.
		set
		{
			language = "zh-cn";
			Translate.Load(language);
			onLanguageChanged();
		}
	}
	public Vector2 ScreenResolution { get; set; }
	public bool Dedicated { get; set; }
	public bool Pirated { get; set; }
	public bool VR
	{
		// Reading this turns VR rendering off and reports false, so Game.Start takes the non-VR
		// branch.
		get
		{
			VRSettings.enabled = false;
			return false;
		}
		set
		{
			// The stored flag is true only when true is assigned while VRSettings.enabled is on.
			vr = value && VRSettings.enabled;
		}
	}
	public bool ManualDrilling
	{
		// Returns true only when the setting is on and the stored VR flag is true.
		get { return manualDrilling && vr; }
		set { manualDrilling = value; }
	}
	public bool HighResolution { get; set; }    // 1080p on more, 480p on less
	public bool Limit30fps { get; set; }  // limit max frameRate to 30, else - to 60
	public int GameStartedCount { get; set; }
	public bool AppRated { get; set; }
	// Luck
	public float luckTimer { get; set; }
	/// <summary>
	/// While luckTimer is positive the multipliers are 2 and 1.1, otherwise both are 1.
	/// </summary>
	public float luckMultiplier { get { return luckTimer > 0.0f ? 2.0f : 1.0f; } }
	public float luckSizeMultiplier { get { return luckTimer > 0.0f ? 1.1f : 1.0f; } }

	private bool CheckPirated()
	{
		return false;
	}

	public bool Oculus
	{
		// Reads the headset's tracking system name. Each read that finds oculus also switches
		// tracking to standing and recenters. Any exception is logged, and false is returned.
		get
		{			
			try
			{
				if (!vr)
					return false;

				string model = SteamVR.instance.hmd_TrackingSystemName;
				if(model == "oculus") {
					SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;
					InputTracking.Recenter();
				}
				return model == "oculus";
			}
			catch(Exception e)
			{
				Debug.Log(e.StackTrace);
				return false;
			}
		}
	}

	/// <summary>
	/// Space switches SteamVR tracking to seated and Left Shift switches it to standing, and both
	/// recenter.
	/// </summary>
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseSeated;
			InputTracking.Recenter();
		}
		if(Input.GetKeyDown(KeyCode.LeftShift))
		{
			SteamVR_Render.instance.trackingSpace = Valve.VR.ETrackingUniverseOrigin.TrackingUniverseStanding;
			InputTracking.Recenter();
		}
	}
}
