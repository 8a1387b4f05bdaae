/*
 * Shows a level's map sprite loaded from Resources, plus an optional depth-gradient sprite layered
 * over it. Toggling switches the depth layer and which of the two map buttons is visible. While
 * enabled, the component follows the shared depth-map toggle event. It also reports the map's
 * texture resolution and on-screen size.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLevelMap : MonoBehaviour {

	public Image image;
	public Image depthImage, btnDefaultMap, btnDepthMap;
	public bool getDepthMap = true;

	Sprite defaultMap;
	Sprite depthMap;

	bool initialized = false;

	/// <summary>
	/// An empty argument falls back to the active level, and if that is also empty nothing changes.
	/// Each sprite and texture it replaces is destroyed or unloaded first, so repeated calls do not
	/// pile them up.
	/// </summary>
	public void LoadMapImage(string map = "") {
		if(string.IsNullOrEmpty(map)) {
			map = Configure.Instance.ActiveLevel;
		}
		if(string.IsNullOrEmpty(map)) {
			return;
		}

		image.color = Color.white;
		Texture2D tex = GetMapImage(map);
		if(tex == null) {
			Debug.Log("Cannot find map " + map);
            return;
		}

		if(defaultMap) {
			Destroy(defaultMap);
		}
		defaultMap = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        if(image.sprite) {
            UnityEngine.Resources.UnloadAsset(image.sprite.texture);
        }

        image.sprite = defaultMap;
        if(!depthImage)
            return;

        if(!getDepthMap) {
            depthImage.enabled = false;
            return;
        }

		// The depth texture uses the map name plus a suffix. If it is missing, a blank 512×512
		// texture stands in so a depth sprite still exists.
		tex = GetMapImage(map + "_depthGradient");
		if(tex == null) {
			tex = new Texture2D(512, 512);
		}

		if(depthImage.sprite) {
            UnityEngine.Resources.UnloadAsset(depthImage.sprite.texture);
        }

		if(depthMap) {
			Destroy(depthMap);
		}
		depthMap = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		depthImage.sprite = depthMap;
		
		// Matches the shared toggle state instead of keeping the image's previous state.
		Toggle(DepthMapButton.ShowingDepthMap);
	}

	void OnEnable() {
		// Subscribes only when a depth image exists, since both Toggle overloads use it.
		if(depthImage) {
			DepthMapButton.onDepthMapToggle += Toggle;
		}
	}

	void OnDisable() {
		DepthMapButton.onDepthMapToggle -= Toggle;
	}

	/// <summary>
	/// Flips the depth layer. The default-map button is visible while depth is shown, and the depth
	/// button is visible while it is hidden.
	/// </summary>
	public void Toggle() {
		depthImage.enabled = !depthImage.enabled;
		btnDefaultMap.enabled = depthImage.enabled;
		btnDepthMap.enabled = !depthImage.enabled;
	}

	public void Toggle(bool showDepthMap) {
		depthImage.enabled = showDepthMap;
		btnDefaultMap.enabled = showDepthMap;
		btnDepthMap.enabled = !showDepthMap;
	}

	public static Texture2D GetMapImage(string map) {
		return Resources.Load("Levels/Maps/" + map) as Texture2D;
	}

	/// <summary>
	/// Falls back to 512, the same size as the blank depth texture.
	/// </summary>
	public int MapResolution() {
		if(image == null || image.sprite == null || image.sprite.texture == null) {
			return 512;
		}
		return image.sprite.texture.width;
	}

    /// <summary>
    /// In RectTransform units of the image, not texture pixels.
    /// </summary>
    public float MapWidth {
        get {
            return image.rectTransform.rect.width;
        }
    }

	public float MapHeight {
		get {
			return image.rectTransform.rect.height;
		}
	}
}
