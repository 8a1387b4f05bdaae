/*
 * Base for settings panels: Save raises the static onSettingsSaved event, Reset refreshes and then
 * saves, and the other members do nothing unless overridden.
 */
using UnityEngine;
using NorvaDex;

public class SettingsBase : MonoBehaviour
{

    public delegate void SettingsEvent();
    public static SettingsEvent onSettingsSaved;

    public GameObject myPanel;

    /// <summary>
    /// Alternates language code and display name.
    /// </summary>
    public static string[] languageTable = new string[] { "en", "ENGLISH", "fi", "FINNISH", "de", "GERMAN", "kr", "KOREAN" };

    public virtual void Refresh()
    {

    }

    public virtual void Load()
    {

    }

    

    public virtual void Save()
    {
        if(onSettingsSaved != null) onSettingsSaved();
    }

    public virtual void Reset()
    {
        Refresh();
        Save();
    }

    public virtual bool HasChanged
    {
        get { return false;}
    }
}
