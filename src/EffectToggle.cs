using UnityEngine;

public class EffectToggle : MonoBehaviour {

    public MonoBehaviour SSAO;
    public MonoBehaviour tiltShift;
    public bool disableTiltshiftIn3rdPerson = false;
    private static System.Action onRefresh;

    private void Start() {
        SettingsBase.onSettingsSaved += RefreshSettings;
        onRefresh += RefreshSettings;
        RefreshSettings();
    }

    private void OnDestroy() {
        SettingsBase.onSettingsSaved -= RefreshSettings;
        onRefresh -= RefreshSettings;
    }

    public static void Refresh() {
        if (onRefresh != null) {
            onRefresh();
        }
    }

    private void RefreshSettings() {
        if (SSAO) {
            SSAO.enabled = false;
        }
        if (tiltShift) {
            tiltShift.enabled = false;
        }
        Camera c = GetComponent<Camera>();
        if (c) {
            c.depthTextureMode = DepthTextureMode.None;
        }
    }

}
