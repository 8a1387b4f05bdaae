/*
 * Hides or shows its object as the fishing scene is entered and left, by subscribing to
 * FishingScene's static events. hideWhenFishing disables the object on enter and enables it on
 * exit, and hideWhenOverworld does the opposite.
 */
using UnityEngine;

public class DisableOnFishingScene : MonoBehaviour {
    [SerializeField]
    bool hideWhenOverworld;

    [SerializeField]
    bool hideWhenFishing = true;

    void Start() {
        if (hideWhenFishing) {
            FishingScene.onEnterScene += Disable;
            FishingScene.onExitScene += Enable;
        }

        if (hideWhenOverworld) {
            FishingScene.onEnterScene += Enable;
            FishingScene.onExitScene += Disable;
        }
    }

    /// <summary>
    /// Unsubscribing with the same flags stops the static events from calling handlers on a
    /// destroyed object.
    /// </summary>
    void OnDestroy() {
        if (hideWhenFishing) {
            FishingScene.onEnterScene -= Disable;
            FishingScene.onExitScene -= Enable;
        }

        if (hideWhenOverworld) {
            FishingScene.onEnterScene -= Enable;
            FishingScene.onExitScene -= Disable;
        }
    }

    void Disable() {
        gameObject.SetActive(false);
    }

    void Enable() {
        gameObject.SetActive(true);
    }
}
