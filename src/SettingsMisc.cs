/*
 * Holds working copies of the language, unit, camera, mouse, time-format, chat-timeout, drilling
 * and tutorial options plus a zoom slider, and shows them in translated labels. Save writes them
 * to Configure.Instance and reloads the translation for the chosen language. languageTable,
 * inherited from SettingsBase, stores pairs of language code and display key, so languageIndex
 * takes only even values. Load copies the stored values in and calls Refresh, and each handler
 * changes one value, wraps it and calls Refresh.
 */
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMisc : SettingsBase
{
	/// <summary>
	/// Values of mouseSecondaryMode. ToggleMouseSecondary cycles from 0 to 2, and Refresh labels
	/// the values none, drill and move.
	/// </summary>
	public const int MOUSE_SECONDARY_DRILL = 1;

	public const int MOUSE_SECONDARY_MOVE = 2;

	public const int MOUSE_SECONDARY_NONE = 0;

	public Text labelLanguage;

	public Text labelWeight;

	public Text labelDistance;

	public Text labelCameraMode;

	public Text labelTemperature;

	public Text labelMouseSecondary;

	public Text labelTimeFormat;

	public Text labelChatTimeout;

	public Text labelManualDrilling;

	public Text labelTutorials;

	public Slider zoomSlider;

	private bool weightInLBs;

	private bool distanceInFeet;

	private bool rtsCamera;

	private bool tempInFahrenheit;

	private int mouseSecondaryMode;

	private int languageIndex;

	private int timeFormatIndex;

	private int chatTimeout;

	private string languageOnStart;

	private bool manualDrilling;

	private bool tutorials;

	public bool LanguageChanged
	{
		get
		{
			// Compares with the language read in Start, not with the last saved value.
			return languageTable[languageIndex] != languageOnStart;
		}
	}

	public override bool HasChanged
	{
		get
		{
			// True if any working value, including the zoom slider, differs from
			// Configure.Instance; Save does nothing when this is false.
			if (languageTable[languageIndex] == Configure.Instance.Language && Configure.Instance.ZoomSpeed == zoomSlider.value && weightInLBs == Configure.Instance.WeightInLBs && distanceInFeet == Configure.Instance.DistanceInFeet && rtsCamera == Configure.Instance.RTSCamera && tempInFahrenheit == Configure.Instance.TemperatureInFahrenheit && mouseSecondaryMode == Configure.Instance.MouseSecondary && timeFormatIndex == Configure.Instance.TimeFormatIndex && chatTimeout == Configure.Instance.ChatTimeout && manualDrilling == Configure.Instance.ManualDrilling)
			{
				return tutorials != Configure.Instance.Tutorials;
			}
			return true;
		}
	}

	private void Start()
	{
		languageOnStart = Configure.Instance.Language;
	}

	public void OnZoomSpeed(int direction)
	{
		// Relies on the Slider to keep the value between its own minimum and maximum.
		zoomSlider.value += 0.1f * direction;
	}

	public void OnLanguage(int direction)
	{
		// Steps by 2 to stay on language codes, wrapping from past the last pair to 0 and from
		// below 0 to the last pair.
		languageIndex += 2 * direction;
		if (languageIndex < 0)
		{
			languageIndex = languageTable.Length - 2;
		}
		else if (languageIndex > languageTable.Length - 2)
		{
			languageIndex = 0;
		}
		Refresh();
	}

	public override void Save()
	{
		if (!HasChanged)
		{
			return;
		}
		Configure.Instance.ZoomSpeed = zoomSlider.value;
		Configure.Instance.Language = languageTable[languageIndex];
		Configure.Instance.DistanceInFeet = distanceInFeet;
		Configure.Instance.WeightInLBs = weightInLBs;
		Configure.Instance.RTSCamera = rtsCamera;
		Configure.Instance.TemperatureInFahrenheit = tempInFahrenheit;
		Configure.Instance.MouseSecondary = mouseSecondaryMode;
		Configure.Instance.TimeFormatIndex = timeFormatIndex;
		Configure.Instance.ChatTimeout = chatTimeout;
		// Loads strings for the code just stored, so later Translate.String calls use the new
		// language.
		Translate.Load(languageTable[languageIndex]);
		Configure.Instance.ManualDrilling = manualDrilling;
		Configure.Instance.Tutorials = tutorials;
		base.Save();
	}

	public override void Refresh()
	{
		// The odd entry after a code is the key of that language's display name.
		labelLanguage.text = Translate.String(languageTable[languageIndex + 1]);
		labelDistance.text = ((!distanceInFeet) ? Translate.String("#METER") : Translate.String("#FEET"));
		labelWeight.text = ((!weightInLBs) ? Translate.String("#KILOGRAM") : Translate.String("#POUND"));
		labelCameraMode.text = Translate.String((!rtsCamera) ? "#THIRD_PERSON_CAMERA" : "#ISOMETRIC_CAMERA");
		labelTemperature.text = Translate.String((!tempInFahrenheit) ? "#CELSIUS" : "#FAHRENHEIT");
		switch (mouseSecondaryMode)
		{
		case 0:
			labelMouseSecondary.text = Translate.String("#NONE");
			break;
		case 1:
			labelMouseSecondary.text = Translate.String("#DRILL");
			break;
		case 2:
			labelMouseSecondary.text = Translate.String("#MOVE");
			break;
		}
		switch (timeFormatIndex)
		{
		case 0:
			labelTimeFormat.text = "24h";
			break;
		case 1:
			labelTimeFormat.text = "12h";
			break;
		}
		labelChatTimeout.text = chatTimeout + " " + Translate.String("#SECONDS");
		labelManualDrilling.text = Translate.String((!manualDrilling) ? "#OFF" : "#ON");
		labelTutorials.text = Translate.String((!tutorials) ? "#OFF" : "#ON");
	}

	public override void Load()
	{
		// Finds the even index of the stored code; if no code matches, languageIndex keeps its
		// previous value.
		for (int i = 0; i < languageTable.Length - 1; i += 2)
		{
			if (languageTable[i] == Configure.Instance.Language)
			{
				languageIndex = i;
				break;
			}
		}
		// While Configure.Instance.ActiveLevel is non-empty, the whole language row is hidden, so
		// the language cannot be switched here.
		if (!string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
		{
			((Component)labelLanguage.transform.parent).gameObject.SetActive(false);
		}
		zoomSlider.value = Configure.Instance.ZoomSpeed;
		weightInLBs = Configure.Instance.WeightInLBs;
		distanceInFeet = Configure.Instance.DistanceInFeet;
		rtsCamera = Configure.Instance.RTSCamera;
		tempInFahrenheit = Configure.Instance.TemperatureInFahrenheit;
		mouseSecondaryMode = Configure.Instance.MouseSecondary;
		timeFormatIndex = Configure.Instance.TimeFormatIndex;
		// Limits the stored value to 5..20. A value such as 7 is kept, then steps to 12, 17 and
		// 22, and 22 wraps to 5.
		chatTimeout = Mathf.Clamp(Configure.Instance.ChatTimeout, 5, 20);
		manualDrilling = Configure.Instance.ManualDrilling;
		tutorials = Configure.Instance.Tutorials;
		Refresh();
	}

	public void OnWeightUnitToggle()
	{
		weightInLBs = !weightInLBs;
		Refresh();
	}

	public void OnDistanceUnitToggle()
	{
		distanceInFeet = !distanceInFeet;
		Refresh();
	}

	public void ToggleCameraMode()
	{
		rtsCamera = !rtsCamera;
		Refresh();
	}

	public void ToggleTemperatureUnits()
	{
		tempInFahrenheit = !tempInFahrenheit;
		Refresh();
	}

	public void ToggleMouseSecondary(int direction)
	{
		mouseSecondaryMode += direction;
		if (mouseSecondaryMode < 0)
		{
			mouseSecondaryMode = 2;
		}
		else if (mouseSecondaryMode > 2)
		{
			mouseSecondaryMode = 0;
		}
		Refresh();
	}

	public void ToggleDateFormat(int direction)
	{
		timeFormatIndex += direction;
		// The range comes from Formatter.timeFormats, while Refresh has labels only for 0 (24h)
		// and 1 (12h).
		if (timeFormatIndex < 0)
		{
			timeFormatIndex = Formatter.timeFormats.Length - 1;
		}
		else if (timeFormatIndex >= Formatter.timeFormats.Length)
		{
			timeFormatIndex = 0;
		}
		Refresh();
	}

	public void ToggleChatTimeout(int direction)
	{
		// Steps of 5 cycle through 5, 10, 15 and 20 and wrap at both ends.
		chatTimeout += 5 * direction;
		if (chatTimeout < 5)
		{
			chatTimeout = 20;
		}
		else if (chatTimeout > 20)
		{
			chatTimeout = 5;
		}
		Refresh();
	}

	public void ToggleManualDrilling()
	{
		manualDrilling = !manualDrilling;
		Refresh();
	}

	public void ToggleTutorials()
	{
		tutorials = !tutorials;
		Refresh();
	}

	public override void Reset()
	{
		// Only these values get defaults; camera mode, temperature unit, mouse mode and time
		// format keep their current values.
		weightInLBs = false;
		distanceInFeet = false;
		languageIndex = 0;
		zoomSlider.value = 0.5f;
		chatTimeout = 20;
		manualDrilling = true;
		tutorials = true;
		base.Reset();
	}
}
