/*
 * Shows and removes a single loading overlay, created from a Resources prefab and tracked through
 * static Instance and IsLoading. The overlay shows the current competition map's background and a
 * randomly chosen translated tip. Load must run before Hide has anything to remove.
 */
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour {
    public static LoadingScene Instance { get; private set; }
    public static bool IsLoading { get; protected set; }

    private GameObject canvas;
    private string tip;

    public Text tipLabel;
    public Image background;

	// Use this for initialization
	private void Awake() {
        // Runs during the Instantiate call in Load. Tip is empty on a fresh instance, so a random
        // one is picked here.
        Extensions.LoadSpriteFromResources(background, "Levels/Backgrounds/" + Game.CurrentCompetition.mapInfo.mapId);

        if(string.IsNullOrEmpty(tip)) {
            tip = RandomTip();
        }
        tipLabel.text = Translate.String("#TIP") + ": " + Translate.String(tip);
    }

    private void Start() {
        // Start runs after Load's Translate.Children pass, so the label is set again after that
        // pass.
        tipLabel.text = Translate.String("#TIP") + ": " + Translate.String(tip);
    }

    /// <summary>
    /// Does nothing while an overlay exists. In VR it first detaches the SoundManager from its
    /// parent and removes the VR background. The new overlay is parented under the ScreenManager.
    /// </summary>
    public static void Load() {
        if(Instance != null) {
            return;
        }

        if(Configure.Instance.VR) {
            SoundManager.Instance.transform.parent = null;
            BackgroundVR bgVR = ScreenManager.Instance.GetComponent<BackgroundVR>();
            if(bgVR)
                bgVR.Remove();
        }

        GameObject newLoading = Instantiate(Resources.Load("Popups/PopupLoading")) as GameObject;

        IsLoading = true;
        Translate.Children(newLoading);
        Instance = newLoading.GetComponent<LoadingScene>();
        Instance.canvas = newLoading;
        Instance.gameObject.transform.parent = ScreenManager.Instance.transform;
    }

    /// <summary>
    /// Picks one key with the #PROTIP prefix; the upper bound is exclusive for ints. It returns an
    /// empty string if there are none.
    /// </summary>
    private static string RandomTip() {
        List<string> protips = Translate.GetKeysStartingWith("#PROTIP");
        if(protips.Count > 0) {
            return protips[Random.Range(0, protips.Count)];
        }
        return string.Empty;
    }

    /// <summary>
    /// Clears Instance so the next Load creates a fresh overlay.
    /// </summary>
    public static void Hide() {
        if(Instance == null)
            return;
        IsLoading = false;
        Instance.canvas.SetActive(false);
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
