/*
 * Edits the desktop graphics options as working copies in private fields and shows them in label
 * texts. Nothing reaches Configure.Instance or Unity's QualitySettings and Screen until Save.
 * Screen.resolutions is split once into three static lists by aspect ratio, and these lists are
 * shared by all instances and by the static helpers. The aspect choice picks one of those lists
 * and resolutionIndex points into it, so changing the aspect re-clamps the resolution index. Each
 * On/Toggle handler changes one field, wraps it within its range and calls Refresh.
 */
using System.Collections.Generic;
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class SettingsGraphics : SettingsBase
{
	/// <summary>
	/// Numerator and denominator pairs, so aspectIndex takes only the values 0 (16:9), 2 (16:10)
	/// and 4 (4:3). Refresh reads slots aspectIndex and aspectIndex + 1 for the label.
	/// </summary>
	public static int[] aspectRatios = new int[6]
	{
		16,
		9,
		16,
		10,
		4,
		3
	};

	/// <summary>
	/// Sample counts indexed by antiAlias. Save passes the entry to QualitySettings.antiAliasing,
	/// and index 0 is shown as off.
	/// </summary>
	public static int[] antiAliasTable = new int[4]
	{
		0,
		2,
		4,
		8
	};

	/// <summary>
	/// Maximum anisotropic levels indexed by aniso. Index 0 turns filtering off in Save, and any
	/// other index enables it with this value as the upper limit.
	/// </summary>
	public static int[] anisoLevels = new int[5]
	{
		0,
		2,
		4,
		8,
		16
	};

	public static List<Resolution> resolutions169;

	public static List<Resolution> resolutions1610;

	public static List<Resolution> resolutions43;

	public Text labelAspect;

	public Text labelResolution;

	public Text labelFullScreen;

	public Text labelVSync;

	public Text labelAA;

	public Text labelAO;

	public Text labelTiltShif;

	public Text labelAniso;

	public Text labelTextureQuality;

	public Text labelShadowQuality;

	/// <summary>
	/// Even index into aspectRatios. The values 0, 2 and 4 also select resolutions169,
	/// resolutions1610 and resolutions43 in every switch below.
	/// </summary>
	private int aspectIndex;

	private int resolutionIndex;

	private int antiAlias;

	private int textureQuality;

	private int aniso;

	private int shadowQuality;

	private bool fullscreen;

	private bool vsync;

	private bool ambientOcculsion;

	private bool tiltShift;

	public override bool HasChanged
	{
		get
		{
			// True as soon as any of the ten working values differs from the stored configuration;
			// Save does nothing when this is false.
			if (resolutionIndex == Configure.Instance.ResolutionIndex && fullscreen == Configure.Instance.FullScreen && aspectIndex == Configure.Instance.AspectIndex && antiAlias == Configure.Instance.AntiAlias && textureQuality == Configure.Instance.TextureQuality && vsync == Configure.Instance.VSync && aniso == Configure.Instance.AnisoIndex && shadowQuality == Configure.Instance.ShadowQuality && ambientOcculsion == Configure.Instance.AmbientOcculsion)
			{
				return tiltShift != Configure.Instance.TiltShift;
			}
			return true;
		}
	}

	private void Awake()
	{
		InitResolutionLists();
	}

	/// <summary>
	/// The body runs only while any list is still null, so later calls from Awake and the static
	/// helpers keep the first classification. A ratio above 1.7 goes to 16:9 (1920x1080 gives
	/// 1.78), above 1.4 goes to 16:10 (1680x1050 gives 1.6), and anything else goes to 4:3
	/// (1280x1024 gives 1.25).
	/// </summary>
	private static void InitResolutionLists()
	{
		if (resolutions1610 == null || resolutions169 == null || resolutions43 == null)
		{
			resolutions1610 = new List<Resolution>();
			resolutions169 = new List<Resolution>();
			resolutions43 = new List<Resolution>();
			Resolution[] screenResolutions = Screen.resolutions;
			for (int i = 0; i < screenResolutions.Length; i++)
			{
				Resolution item = screenResolutions[i];
				float aspectRatio = (float)item.width / item.height;
				if (aspectRatio > 1.7f)
				{
					resolutions169.Add(item);
				}
				else if (aspectRatio > 1.4f)
				{
					resolutions1610.Add(item);
				}
				else
				{
					resolutions43.Add(item);
				}
			}
		}
	}

	private void Start()
	{
		// A negative index is replaced by the one that matches the current screen size.
		if (aspectIndex < 0)
		{
			aspectIndex = GetAspectRatioIndex(Screen.width, Screen.height);
		}
		if (resolutionIndex < 0)
		{
			resolutionIndex = GetResolutionIndex(aspectIndex, Screen.width, Screen.height);
		}
	}

	public void OnAspectRatio(int direction)
	{
		// Steps by 2 because each ratio takes two array slots, and wraps from below 0 to 4 and
		// from 6 to 0.
		aspectIndex += 2 * direction;
		if (aspectIndex < 0)
		{
			aspectIndex = aspectRatios.Length - 2;
		}
		else if (aspectIndex >= aspectRatios.Length)
		{
			aspectIndex = 0;
		}
		int resolutionCount = 0;
		switch (aspectIndex)
		{
		case 0:
			resolutionCount = resolutions169.Count;
			break;
		case 2:
			resolutionCount = resolutions1610.Count;
			break;
		case 4:
			resolutionCount = resolutions43.Count;
			break;
		}
		// Keeps the old position if the new list is long enough, otherwise moves to its last
		// entry. With an empty list, Mathf.Clamp(x, 0, -1) yields -1.
		resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutionCount - 1);
		Refresh();
	}

	public void OnResolution(int direction)
	{
		// On an empty list, stepping down gives -1 and stepping up gives 0.
		resolutionIndex += direction;
		int resolutionCount = 0;
		switch (aspectIndex)
		{
		case 0:
			resolutionCount = resolutions169.Count;
			break;
		case 2:
			resolutionCount = resolutions1610.Count;
			break;
		case 4:
			resolutionCount = resolutions43.Count;
			break;
		}
		if (resolutionIndex < 0)
		{
			resolutionIndex = resolutionCount - 1;
		}
		else if (resolutionIndex >= resolutionCount)
		{
			resolutionIndex = 0;
		}
		Refresh();
	}

	public void ToggleWindowed()
	{
		fullscreen = !fullscreen;
		Refresh();
	}

	public void ToggleVSync()
	{
		vsync = !vsync;
		Refresh();
	}

	public void ToggleAmbientOcculsion()
	{
		ambientOcculsion = !ambientOcculsion;
		Refresh();
	}

	public void ToggleTiltShift()
	{
		tiltShift = !tiltShift;
		Refresh();
	}

	public void OnAntiAlias(int direction)
	{
		antiAlias += direction;
		if (antiAlias < 0)
		{
			antiAlias = antiAliasTable.Length - 1;
		}
		else if (antiAlias >= antiAliasTable.Length)
		{
			antiAlias = 0;
		}
		Refresh();
	}

	public void OnAnistropic(int direction)
	{
		aniso += direction;
		if (aniso < 0)
		{
			aniso = anisoLevels.Length - 1;
		}
		else if (aniso >= anisoLevels.Length)
		{
			aniso = 0;
		}
		Refresh();
	}

	/// <summary>
	/// 0 is high and 2 is low because Save feeds this value straight into
	/// QualitySettings.masterTextureLimit, where each step halves texture size.
	/// </summary>
	public void OnTextureQuality(int direction)
	{
		textureQuality += direction;
		if (textureQuality < 0)
		{
			textureQuality = 2;
		}
		else if (textureQuality > 2)
		{
			textureQuality = 0;
		}
		Refresh();
	}

	/// <summary>
	/// 0 is off, 1 low, 2 medium and 3 high; Save maps these to a quality level and a shadow
	/// distance.
	/// </summary>
	public void OnShadowQuality(int direction)
	{
		shadowQuality += direction;
		if (shadowQuality < 0)
		{
			shadowQuality = 3;
		}
		else if (shadowQuality > 3)
		{
			shadowQuality = 0;
		}
		Refresh();
	}

	public override void Refresh()
	{
		base.Refresh();
		labelAspect.text = aspectRatios[aspectIndex] + ":" + aspectRatios[aspectIndex + 1];
		switch (aspectIndex)
		{
		case 0:
			// Clamps again because Load can set an index outside the selected list. The label
			// stays empty when the list has no entries.
			resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions169.Count - 1);
			labelResolution.text = (resolutions169.Count > 0) ? (resolutions169[resolutionIndex].width + "x" + resolutions169[resolutionIndex].height) : string.Empty;
			break;
		case 2:
			resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions1610.Count - 1);
			labelResolution.text = (resolutions1610.Count > 0) ? (resolutions1610[resolutionIndex].width + "x" + resolutions1610[resolutionIndex].height) : string.Empty;
			break;
		case 4:
			resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions43.Count - 1);
			labelResolution.text = (resolutions43.Count > 0) ? (resolutions43[resolutionIndex].width + "x" + resolutions43[resolutionIndex].height) : string.Empty;
			break;
		}
		labelFullScreen.text = NorvaDex.Translate.String((!fullscreen) ? "#OFF" : "#ON");
		labelVSync.text = NorvaDex.Translate.String((!vsync) ? "#OFF" : "#ON");
		labelAO.text = NorvaDex.Translate.String((!ambientOcculsion) ? "#OFF" : "#ON");
		labelTiltShif.text = NorvaDex.Translate.String((!tiltShift) ? "#OFF" : "#ON");
		// Index 0 in both tables means off, so the translated off text is shown instead of "0 X".
		if (antiAlias > 0)
		{
			labelAA.text = antiAliasTable[antiAlias] + " X";
		}
		else
		{
			labelAA.text = NorvaDex.Translate.String("#OFF");
		}
		if (aniso > 0)
		{
			labelAniso.text = anisoLevels[aniso] + " X";
		}
		else
		{
			labelAniso.text = NorvaDex.Translate.String("#OFF");
		}
		string arg = string.Empty;
		switch (textureQuality)
		{
		case 0:
			arg = "#HIGH";
			break;
		case 1:
			arg = "#MEDIUM";
			break;
		case 2:
			arg = "#LOW";
			break;
		}
		labelTextureQuality.text = NorvaDex.Translate.String(arg);
		switch (shadowQuality)
		{
		case 0:
			arg = "#OFF";
			break;
		case 1:
			arg = "#LOW";
			break;
		case 2:
			arg = "#MEDIUM";
			break;
		case 3:
			arg = "#HIGH";
			break;
		}
		labelShadowQuality.text = NorvaDex.Translate.String(arg);
	}

	public override void Save()
	{
		if (!HasChanged)
		{
			return;
		}
		Configure.Instance.AspectIndex = aspectIndex;
		Configure.Instance.ResolutionIndex = resolutionIndex;
		Configure.Instance.FullScreen = fullscreen;
		Configure.Instance.VSync = vsync;
		Configure.Instance.AntiAlias = antiAlias;
		Configure.Instance.AmbientOcculsion = ambientOcculsion;
		Configure.Instance.TiltShift = tiltShift;
		Configure.Instance.TextureQuality = textureQuality;
		Configure.Instance.AnisoIndex = aniso;
		Configure.Instance.ShadowQuality = shadowQuality;
		// SetQualityLevel replaces the active level's settings, so it runs before the texture,
		// antialiasing, vsync and anisotropic assignments. For the same reason, levels 0 and 1 set
		// their shadow distance after it: 0 means no shadows and 30 a short range. Choices 2 and 3
		// keep the shadow distance of quality levels 1 and 2.
		switch (shadowQuality)
		{
		case 0:
			QualitySettings.SetQualityLevel(0);
			QualitySettings.shadowDistance = 0f;
			break;
		case 1:
			QualitySettings.SetQualityLevel(0);
			QualitySettings.shadowDistance = 30f;
			break;
		case 2:
			QualitySettings.SetQualityLevel(1);
			break;
		case 3:
			QualitySettings.SetQualityLevel(2);
			break;
		}
		QualitySettings.masterTextureLimit = textureQuality;
		QualitySettings.antiAliasing = antiAliasTable[antiAlias];
		QualitySettings.vSyncCount = ((!vsync) ? 0 : 1);
		if (aniso > 0)
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			Texture.SetGlobalAnisotropicFilteringLimits(1, anisoLevels[aniso]);
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		}
		// GetResolution never returns less than 800x640, so both the stored and the applied size
		// have that floor.
		Vector2 resolution = GetResolution(aspectIndex, resolutionIndex);
		Configure.Instance.ScreenResolution = resolution;
		Screen.SetResolution((int)resolution.x, (int)resolution.y, fullscreen);
		base.Save();
	}

	public override void Load()
	{
		base.Load();
		aspectIndex = Configure.Instance.AspectIndex;
		resolutionIndex = Configure.Instance.ResolutionIndex;
		vsync = Configure.Instance.VSync;
		tiltShift = Configure.Instance.TiltShift;
		fullscreen = Configure.Instance.FullScreen;
		ambientOcculsion = Configure.Instance.AmbientOcculsion;
		shadowQuality = Configure.Instance.ShadowQuality;
		textureQuality = Configure.Instance.TextureQuality;
		aniso = Configure.Instance.AnisoIndex;
		antiAlias = Configure.Instance.AntiAlias;
		Refresh();
	}

	public override void Reset()
	{
		// The aspect and resolution follow the current screen. The other defaults are vsync and
		// fullscreen on, shadows high (3), full-size textures (0), and antialiasing and
		// anisotropic filtering off.
		aspectIndex = GetAspectRatioIndex(Screen.width, Screen.height);
		resolutionIndex = GetResolutionIndex(aspectIndex, Screen.width, Screen.height);
		vsync = true;
		tiltShift = false;
		fullscreen = true;
		ambientOcculsion = false;
		shadowQuality = 3;
		textureQuality = 0;
		aniso = 0;
		antiAlias = 0;
		base.Reset();
	}

	/// <summary>
	/// Returns -1 for an aspect index other than 0, 2 or 4. Otherwise it counts the leading entries
	/// that fit inside width and height and returns the last of them, or 0 if none fits. Example:
	/// for the list 1280x720, 1600x900, 1920x1080, 2560x1440 and a 1920x1080 screen, the loop stops
	/// at i = 3 and returns 2.
	/// </summary>
	public static int GetResolutionIndex(int aspectIndex, int width, int height)
	{
		InitResolutionLists();
		List<Resolution> list = null;
		switch (aspectIndex)
		{
		case 0:
			list = resolutions169;
			break;
		case 2:
			list = resolutions1610;
			break;
		case 4:
			list = resolutions43;
			break;
		}
		if (list == null)
		{
			return -1;
		}
		int i = 0;
		for (; i < list.Count && width >= list[i].width && height >= list[i].height; i++)
		{
		}
		return Mathf.Max(i - 1, 0);
	}

	/// <summary>
	/// Uses the same 1.7 and 1.4 thresholds as InitResolutionLists, so the result names the list
	/// the screen mode was sorted into.
	/// </summary>
	public static int GetAspectRatioIndex(int width, int height)
	{
		float aspectRatio = (float)width / height;
		if (aspectRatio > 1.7f)
		{
			return 0;
		}
		if (aspectRatio > 1.4f)
		{
			return 2;
		}
		return 4;
	}

	/// <summary>
	/// Reads the entry at resolutionIndex clamped to the list's range. A negative index, an unknown
	/// aspect index or an empty list leaves both sides at 0.
	/// </summary>
	public static Vector2 GetResolution(int aspectIndex, int resolutionIndex)
	{
		InitResolutionLists();
		float width = 0f;
		float height = 0f;
		if (aspectIndex >= 0 && resolutionIndex >= 0)
		{
			switch (aspectIndex)
			{
			case 0:
				if (resolutions169 != null && resolutions169.Count > 0)
				{
					resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions169.Count - 1);
					width = resolutions169[resolutionIndex].width;
					height = resolutions169[resolutionIndex].height;
				}
				break;
			case 2:
				if (resolutions1610 != null && resolutions1610.Count > 0)
				{
					resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions1610.Count - 1);
					width = resolutions1610[resolutionIndex].width;
					height = resolutions1610[resolutionIndex].height;
				}
				break;
			case 4:
				if (resolutions43 != null && resolutions43.Count > 0)
				{
					resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions43.Count - 1);
					width = resolutions43[resolutionIndex].width;
					height = resolutions43[resolutionIndex].height;
				}
				break;
			}
		}
		// Raises each side to at least 800 by 640, so the fallback case gives 800x640 and a
		// 640x480 entry also becomes 800x640.
		width = Mathf.Clamp(width, 800f, float.MaxValue);
		height = Mathf.Clamp(height, 640f, float.MaxValue);
		return new Vector2(width, height);
	}
}
