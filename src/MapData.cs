/*
 * Keeps one MapData object that also runs in edit mode and serves the lake depth colour gradient,
 * the snapshot light and the daytime light refresh through static calls. Each static accessor
 * first resolves the instance: it uses the live one, finds one in the scene, or creates one from
 * the Levels/MapData resource. The gradient is always read from that resource prefab.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapData : MonoBehaviour {

	public Gradient depthGradient;
	public GameObject snapshotLight;

	private DaytimeLightController daytimeLights;

	private static MapData instance;

	public void OnEnable() {
		// A second MapData destroys its own object, so the first enabled one stays the instance.
		if (instance != null && instance != this) {
			if (Application.isPlaying) {
				Destroy(gameObject);
			} else {
				DestroyImmediate(gameObject);
			}
		} else {
			instance = this;
			instance.RefreshGradient();
			daytimeLights = GetComponent<DaytimeLightController>();
		}
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public static Color DepthColor(float depthValue) {
		LoadInstance();
		return instance.depthGradient.Evaluate(depthValue);
	}

	public static Gradient DepthGradient() {
		LoadInstance();
		return instance.depthGradient;
	}

	public static MapData Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// When no instance is set, it searches the scene and then falls back to spawning the prefab.
	/// When one is set, it reloads the gradient on every call instead.
	/// </summary>
	private static void LoadInstance() {
		if (instance == null) {
			instance = GameObject.FindObjectOfType<MapData>();
			if (!instance) {
				GameObject test = Instantiate(Resources.Load("Levels/MapData")) as GameObject;
				instance = test.GetComponent<MapData>();
				test.name = "MapData";
			}
		} else {
			instance.RefreshGradient();
		}
	}

	public static void RefreshDaytimeLights() {
		LoadInstance();
		instance.daytimeLights.RefreshDaytimeLights();
	}

	public void RefreshGradient() {
		if (instance == null) {
			instance = this;
		}

		// Overwrites the instance's gradient with the one stored on the prefab asset, so edits to
		// that asset show up on the next access.
		instance.depthGradient = (Resources.Load("Levels/MapData") as GameObject).GetComponent<MapData>().depthGradient;
	}

	public static void SnapshotLightActive(bool active) {
		LoadInstance();
		instance.snapshotLight.SetActive(active);
	}
}
