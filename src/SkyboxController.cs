/*
 * Shows or hides a sky layer by fading its material's alpha, depending on whether this object's
 * layer number is below a received sky value. The fade animates when the object is active and
 * snaps when it is inactive. Awake clears the scene's skybox.
 */
using UnityEngine;
using System.Collections;

public class SkyboxController : MonoBehaviour {

    public float verticalOffset;
    public float fadeTime;
    private Material skyMat;
    [SerializeField]
    private bool inFishingScene;
    public int layer;

    

    /// <summary>
    /// Joins the sky layers of the local player's scene to the game's sky-change event, each
    /// fading its own renderer's material.
    /// </summary>
    public static void Init(Player localPlayer) {
        foreach(SkyboxController s in FindObjectsOfType<SkyboxController>()) {
            s.skyMat = s.GetComponent<Renderer>().material;
            OnlineGameManager.onSkyChange += s.OnSkyChange;
        }
    }

    void OnDestroy() {
        OnlineGameManager.onSkyChange -= OnSkyChange;
    }

    void Awake() {
        RenderSettings.skybox = null;
    }
    private void OnSkyChange(short sky) {        
        if(gameObject.activeInHierarchy) {
            // For example, layer 2 fades in for sky 3 and fades out for sky 2 or lower.
            StartCoroutine(FadeSky(layer < sky));
        } else {
            Color c = skyMat.color;
            c.a = layer < sky ? 1 : 0;
            skyMat.color = c;
        }
    }
    private IEnumerator FadeSky(bool active) {
        Color c = skyMat.color;
        float timer = 0;
        float startA = c.a,
            targetA = active ? 1 : 0;
        while(timer < 1) {
            // Each frame adds its share of fadeTime, so the fade takes about fadeTime seconds.
            // Lerp clamps, so the last frame lands exactly on the target.
            timer += Time.deltaTime / fadeTime;
            c.a = Mathf.Lerp(startA, targetA, timer);
            skyMat.color = c;
            yield return null;
        }
    }

    
}
