/*
 * Places a VR world-space panel in front of the headset at a distance and height scaled by the
 * headset's world scale, turned to face along the view. In VR only, the first placement request
 * starts Initialize, which waits for a rendering head and the local player before placing the
 * panel; later teleports re-place it at once. On scene entry or exit, it waits for the camera head
 * to change and then either pins the panel to a fixed pose inside the hut or resumes placing it in
 * front of the head. While the panel is pinned, placement calls leave it alone.
 */
using UnityEngine;

public class VRIngameUI : MonoBehaviour
{
    [SerializeField]
    private float height = 20f;

    [SerializeField]
    private float distance = 20f;

    [SerializeField]
    private float scale = 0.01f;

    [SerializeField]
    private float speed = 0.03f;

    /// <summary>
    /// Replaced by the main camera's far clip plane in OnEnable, so the forward distance does not
    /// exceed what the camera draws.
    /// </summary>
    private float maxDistance = 700f;
    /// <summary>
    /// Holds the last scale applied; the starting value of -1 forces the first placement to write
    /// localScale.
    /// </summary>
    private float previousScale = -1f;

    private Transform goggles;

    public WeatherIndicator weatherIndicator;

    private Player player;
    private bool initialized;
    private bool useHutPosition;

    [SerializeField]
    private Vector3 positionInHut = new Vector3(-64.13f, 26, -85.8f);
    [SerializeField]
    private Vector3 rotationInHut = new Vector3(0, 90, 0);
    [SerializeField]
    private float scaleInHut = 0.03f;

    private void Awake()
    {
        if (!Configure.Instance.VR)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (!Configure.Instance.VR)
        {
            return;
        }

        // Keeps the current world position while becoming a child of the level.
        transform.SetParent(Configure.Instance.CurrentLevel.transform, true);
        FishingScene.onEnterScene += ChangeTarget;
        FishingScene.onExitScene += ChangeTarget;
        TeleportMe();
    }

    private void OnEnable()
    {
        weatherIndicator.enabled = Configure.Instance.VR;
        if (Configure.Instance.VR)
        {
            maxDistance = Camera.main.farClipPlane;
            FollowCamera.onTeleport += TeleportMe;
        }
    }

    private void OnDisable()
    {
        if (Configure.Instance.VR)
        {
            FollowCamera.onTeleport -= TeleportMe;
        }
    }

    private void OnDestroy()
    {
        if (Configure.Instance.VR)
        {
            FishingScene.onEnterScene -= ChangeTarget;
            FishingScene.onExitScene -= ChangeTarget;
        }
    }

    private void TeleportMe()
    {
        // Until the headset and player are found, requests only start the wait; Initialize calls
        // back here once both exist.
        if (!initialized)
        {
            StartCoroutine(Initialize());
            return;
        }

        if (useHutPosition)
        {
            return;
        }

        if (!goggles)
        {
            return;
        }

        Vector3 targetDirection = goggles.forward;

        // Filter out above/below
        targetDirection.y = 0;

        // Make sure it's normalised
        targetDirection = targetDirection.normalized;

        // Create some local variables
        Vector3 goggleScale = goggles.lossyScale * scale;
        if (previousScale != goggleScale.y)
        {
            transform.localScale = goggleScale;
            previousScale = transform.localScale.y;
        }
        // Example: a headset scale of 1 and a distance of 20 give 20, while a scale of 0.02 gives
        // 0.4, which is raised to the minimum of 1.
        float targetDistance = Mathf.Clamp(goggles.lossyScale.y * distance, 1f, maxDistance);

        // Find the required position
        targetDirection = goggles.forward;
        targetDirection.y = 0;
        targetDirection = targetDirection.normalized;

        // Height is also multiplied by the headset scale, so the panel's offset grows and shrinks
        // with the rig.
        transform.position = goggles.position
            + targetDirection.normalized * targetDistance
            + Vector3.up * goggles.lossyScale.y * height;

        // Look at target
        transform.LookAt(transform.position + (transform.position - goggles.position).normalized);
    }

    private System.Collections.IEnumerator Initialize()
    {
        // Set before waiting, so further TeleportMe calls during the wait do not start another
        // Initialize; they return at the goggles check instead.
        initialized = true;
        while (!goggles)
        {
            yield return null;
            goggles = SteamVR_Render.Top() ? SteamVR_Render.Top().head : null;
        }

        while (!player)
        {
            yield return null;
            player = Configure.Instance.CurrentLevel.LocalPlayer;
        }
        TeleportMe();
    }

    private System.Collections.IEnumerator WaitForPlayer()
    {
        while (!goggles)
        {
            yield return null;
            goggles = SteamVR_Render.Top().head;
        }

        while (!player)
        {
            yield return null;
            player = Configure.Instance.CurrentLevel.LocalPlayer;
        }

        StartCoroutine(FollowPlayer());
    }

    private void ChangeTarget()
    {
        StartCoroutine(WaitForCameraChange());
    }

    private System.Collections.IEnumerator WaitForCameraChange()
    {
        // Skips two frames, then waits until a rendering camera exists whose head differs from the
        // one in use.
        yield return null;
        yield return null;

        while (!SteamVR_Render.Top() || goggles == SteamVR_Render.Top().head)
        {
            yield return null;
        }

        goggles = SteamVR_Render.Top().head;

        while (!player)
        {
            yield return null;
            player = Configure.Instance.CurrentLevel.LocalPlayer;
        }

        // If the hut pose is already in use, a further camera change clears it and returns to
        // following the head.
        if (player.IsInHut && !useHutPosition)
        {
            SetHutPosition();
        }
        else
        {
            useHutPosition = false;
            TeleportMe();
        }
    }

    private System.Collections.IEnumerator FollowPlayer()
    {
        Vector3 targetDirection = goggles.forward;
        targetDirection.y = 0;
        targetDirection = targetDirection.normalized;
        Vector3 prevDirection = targetDirection;
        Vector3 goggleScale = Vector3.zero;

        while (gameObject.activeInHierarchy)
        {
            if (useHutPosition)
            {
                yield return null;
            }
            else
            {
                goggleScale = goggles.lossyScale * scale;
                if (previousScale != goggleScale.y)
                {
                    transform.localScale = goggleScale;
                    previousScale = transform.localScale.y;
                }

                float targetDistance = Mathf.Clamp(goggles.lossyScale.y * distance, 1f, maxDistance);

                // Find the required position
                targetDirection = goggles.forward;
                targetDirection.y = 0;
                targetDirection = targetDirection.normalized;
                // Eases toward the new heading by unscaled time times speed; with a speed of 0.03
                // at 60 frames per second, each frame moves about 0.0005 of the way.
                targetDirection = Vector3.Lerp(prevDirection, targetDirection, Time.unscaledDeltaTime * speed).normalized;

                transform.position = goggles.position
                    + targetDirection.normalized * targetDistance
                    + Vector3.up * goggles.lossyScale.y * height;

                // Look at target
                transform.LookAt(transform.position + (transform.position - goggles.position).normalized);

                prevDirection = targetDirection;
                yield return null;
            }
        }
    }

    private void SetHutPosition()
    {
        transform.position = positionInHut;
        transform.rotation = Quaternion.Euler(rotationInHut);
        transform.localScale = Vector3.one * scaleInHut;

        // While this is set, TeleportMe returns early and FollowPlayer only waits, so the fixed
        // hut pose stays.
        useHutPosition = true;
    }
}
