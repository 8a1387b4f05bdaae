/*
 * Sets up the VR scene's background. It makes sure a skybox exists and spawns the background
 * prefab under the screen manager. It caches that prefab's two controllers and gives its SteamVR
 * camera to SteamVR as the external camera. One frame later it turns the camera rig so the
 * headset's facing lands at a fixed angle. Remove tears down both this component on the screen
 * manager and the spawned background.
 */
using UnityEngine;
using System.Collections;
using NorvaDex;
using Valve.VR;
/**
* Used for setting up the skybox and loading background from files
* 
*/
public class BackgroundVR : MonoBehaviour
{
    GameObject bg;
    GameObject controllerRight;
    GameObject controllerLeft;
    /// <summary>
    /// Static, so one instantiated copy of the sky material is made once and reused by every
    /// BackgroundVR; changing it changes the sky everywhere.
    /// </summary>
    static Material skyInstance; // shared sky material copy

    void Start()
    {
        if (RenderSettings.skybox == null) //load the sky material if there is none
        {
            var mat = Resources.Load("VR/VR_Sky") as Material;
            if (mat == null)
                Debug.LogError("Missing sky material, tried loading VR/VR_Sky");
            else
                RenderSettings.skybox = mat;
        }

        bg = Instantiate(Resources.Load<GameObject>("VR/VR_Background")); // background object
        bg.transform.SetParent(ScreenManager.Instance.transform);
        controllerLeft = bg.GetComponent<VRControllerHolder>().controllerLeft; // cached controller
        controllerRight = bg.GetComponent<VRControllerHolder>().controllerRight; // cached controller
        if (skyInstance == null)
        {
            var sky = Resources.Load<Material>("VR/VR_Sky");
            if (sky != null)
                skyInstance = Instantiate(sky);
        }
        // Assigned after the fallback above, so the private copy replaces whatever skybox was set
        // before.
        if (skyInstance != null)
            RenderSettings.skybox = skyInstance;
        SteamVR_Render.instance.SetExternalCamera(bg.transform.GetComponentFromChildrenRecursive<SteamVR_Camera>());
        StartCoroutine(RotateCameraRig());

	}

    IEnumerator RotateCameraRig()
    {
        // Waits one frame before reading the rig and head transforms.
        yield return null;
        Transform camerarig = SteamVR_Render.Top().origin;
        Transform goggles =   SteamVR_Render.Top().head;
        Vector3 goggleForward = goggles.forward;
        goggleForward.y = 0f;
        // Vector3.Angle is unsigned (0 to 180), so the sign comes from x. Example: a head turned
        // 30 degrees right gives angle 30, so the rig turns by -30 + 25 = -5 and the head ends up
        // 25 degrees right of forward.
        var angle = Vector3.Angle(goggleForward, Vector3.forward);
        if (goggleForward.x < 0)
            angle = -angle;
        camerarig.Rotate(0, -angle + 25, 0);
    }

    public void Remove()
    {
        // If Start never created the background, nothing is destroyed, not even this component.
        if (!bg)
        {
            return;
        }
        Destroy(ScreenManager.Instance.GetComponent<BackgroundVR>());
        Destroy(bg);
    }
}
