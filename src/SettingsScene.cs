/*
 * Settings popup that shows the mobile panel, switches between tab panels, and runs the reset,
 * save and back flows through confirmation popups. Saving calls SettingsMobile.Save and then
 * DataManager.Save. When SettingsMobile reports that a restart is required, a notice popup is also
 * shown. When ActiveLevel is empty, the language selection is offered. In that case, if the
 * language changed, going back replaces the scene with the main menu instead of only closing the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;

/// <summary>
/// Manage the display and populate of Settings screen.
/// </summary>
public class SettingsScene : PopupScreen 
{
    public GameObject firstOpenPanel;
    public GameObject pcOptions;        ///< PC panel
    public GameObject mobileOptions;    ///< Mobile settings panel

    /// <summary>
    /// The panel currently shown by DisplaySettingsTab; it is null until the first tab is chosen.
    /// </summary>
    GameObject activePanel;
    
    [SerializeField]
    GameObject languageSelection;
    SettingsMobile mobileSettings;
    
    [SerializeField]
    GameObject saveAnimIcon;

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

    public override void OnDisable()
    {
        base.OnDisable();
        UISoundEffects.Instance.PlayOneShot("general_menu_change_1_end", true);
    }

    void Awake () 
    {
        mobileSettings = GetComponent<SettingsMobile>();
        
        // The PC panel is hidden and the mobile panel shown unconditionally.
        pcOptions.SetActive(false);
        mobileOptions.SetActive(true);

        // Language selection is only offered while ActiveLevel is empty.
        languageSelection.SetActive(string.IsNullOrEmpty(Configure.Instance.ActiveLevel));
        if (saveAnimIcon)
        {
            saveAnimIcon.SetActive(false);
        }
    }

    public override void Start () {
        base.Start();
        mobileSettings.Load();
    }

    public void DisplaySettingsTab(GameObject panel)
    {
        // Choosing the tab already shown, or a null panel, does nothing, so the current panel is
        // never hidden and then shown again.
        if (panel == activePanel || panel == null)
        {
            return;
        }

        if (activePanel)
        {
            activePanel.SetActive(false);
        }
        activePanel = panel;
        activePanel.SetActive(true);
    }

    public void OnReset()
    {
        var popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESET_SETTINGS", "#POPUP_RESET_SETTINGS", string.Empty);
        popup.OnClose += delegate(bool ok) 
        {
            if (ok)
            {
                mobileSettings.Reset();
            }
        };
    }

    public void OnResetStatistics()
    {
        var popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_STATS_RESET", "#POPUP_STATS_RESET", string.Empty);
        popup.OnClose += delegate (bool ok)
        {
            if (ok)
            {
                DatabaseConnection db = DatabaseConnection.GetConnection("FishStatistics.db", true);
                db.ClearDB();
            }
        };
    }
    
    bool CheckGameReset()
    {
        if (mobileSettings.requireRestart)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Save the settings.
    /// </summary>
    public void OnSave()
    {
        if (saveAnimIcon)
        {
            // Turning the icon off and then on makes it enabled afresh on every save, even if it
            // is already showing.
            saveAnimIcon.SetActive(false);
            saveAnimIcon.SetActive(true);
        }

        mobileSettings.Save();
        if (CheckGameReset())
        {
            ScreenManager.Instance.PushPopup("PopupOk", string.Empty, "#POPUP_RESET_GAME_APPLY_CHANGES", string.Empty);            
        }
        DataManager.Instance.Save();
    }

    /// <summary>
    /// Handle the back button from mobile screens.
    /// </summary>
    public override void OnBackButton()
    {
        // Without unsaved changes, the popup is left with no prompt.
        if (mobileSettings.HasChanged)
        {
            var popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_SAVE_SETTINGS", "#POPUP_SAVE_SETTINGS", string.Empty);
            popup.OnClose += delegate (bool ok)
            {
                if (ok)
                {
                    // This value is captured before Save runs, so the decision uses the language
                    // state from before saving.
                    bool toMainMenu = string.IsNullOrEmpty(Configure.Instance.ActiveLevel) && mobileSettings.LanguageChanged;
                    mobileSettings.Save();
                    DataManager.Instance.Save();
                    if (CheckGameReset())
                    {
                        var prompt = ScreenManager.Instance.PushPopup("PopupOk", string.Empty, "#POPUP_RESET_GAME_APPLY_CHANGES", string.Empty);
                        // When the restart notice is shown, leaving waits until that notice
                        // closes, whichever way it is closed.
                        prompt.OnClose += delegate (bool ok2)
                        {
                            if (toMainMenu)
                            {
                                ScreenManager.Instance.ReplaceScene("MainMenuScene");
                            }
                            else
                            {
                                ExitScene();
                            }
                        };
                    }
                    else if (toMainMenu)
                    {
                        ScreenManager.Instance.ReplaceScene("MainMenuScene");
                    }
                    else
                    {
                        ExitScene();
                    }
                }
                else
                {
                    // Cancel leaves the screen without saving.
                    ExitScene();
                }
            };
        }
        else if (string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
        {
            GoToMainMenu();
        }
        else
        {
            ExitScene();
        }
    }

    /// <summary>
    /// Bail out of screen.
    /// </summary>
    void ExitScene()
    {
        // Calls the base back handling directly, because this class's override would raise the
        // save prompt again.
        base.OnBackButton();
    }

    /// <summary>
    /// Return to the Main Menu for first time users.
    /// </summary>
    void GoToMainMenu()
    {
        bool languageChanged = mobileSettings.LanguageChanged;

        if (languageChanged)
        {
            ScreenManager.Instance.ReplaceScene("MainMenuScene");
        }
        else
        {
            base.OnBackButton();
        }
    }
}
