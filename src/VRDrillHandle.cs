/*
 * Drives one of two paired VR drill handles. While idle, the handle blinks, shows a rotation arrow
 * and pulses the controller stored by an earlier hold. When a trigger collider enters it, a hold
 * coroutine runs until that collider moves past a distance limit or the hole is drilled. Handle 1
 * reports being held through scene.handle1, and handle 2 reports each frame's controller movement
 * through scene.lowerHandleRotation and lowerHandleTarget. The two handles read each other's
 * controllerTouchingMe and controller so one controller cannot hold both. Outside VR the object
 * destroys itself in Awake.
 */
using UnityEngine;

public class VRDrillHandle : MonoBehaviour
{
    [SerializeField]
    private FishingScene scene;

    [SerializeField]
    private int handleNumber;

    [SerializeField]
    private GameObject rotationArrow;

    private MeshRenderer meshRenderer;
    private Material myMat;

    private new Animation animation;
    private bool shouldBlink;

    private Coroutine blinking;
    private VRControllerBase controller;

    /// <summary>
    /// The running HoldingHandle coroutine; while it is non-null, a further trigger entry cannot
    /// start a second hold.
    /// </summary>
    private Coroutine c = null;

    [HideInInspector]
    public Transform controllerTouchingMe = null;

    [SerializeField]
    private VRDrillHandle otherHandle;

    private Vector3 prevPos = Vector3.zero;

    private float distanceFromOtherHandle;

    private void Awake()
    {
        if (!Configure.Instance.VR)
        {
            if (rotationArrow)
            {
                rotationArrow.SetActive(false);
            }
            Destroy(gameObject);
            return;
        }

        meshRenderer = GetComponent<MeshRenderer>();
        animation = GetComponent<Animation>();

        // Gives this handle its own material copy so changes to it do not reach other renderers
        // sharing the asset.
        myMat = Instantiate(meshRenderer.sharedMaterial);
        meshRenderer.material = myMat;
    }

    private void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("VRDrillHandle");
    }

    private void OnEnable()
    {
        // Without manual drilling, the handle stays enabled but invisible and never starts
        // blinking.
        if (!Configure.Instance.ManualDrilling || !Configure.Instance.VR)
        {
            if (rotationArrow)
            {
                rotationArrow.SetActive(false);
            }
            if (meshRenderer)
            {
                meshRenderer.enabled = false;
            }
            return;
        }

        // Resets what the scene reads from the handles before blinking starts.
        scene.handle1 = false;
        scene.lowerHandleRotation = 0;
        scene.lowerHandleTarget = Vector3.zero;

        PlayBlink();
    }

    /// <summary>
    /// Starts the blink animation and blink coroutine.
    /// </summary>
    private void PlayBlink()
    {
        controllerTouchingMe = null;
        if (c != null)
        {
            StopCoroutine(c);
        }
        c = null;

        if (rotationArrow)
        {
            rotationArrow.SetActive(true);
        }

        meshRenderer.enabled = true;
        animation.Play();

        if (blinking != null)
        {
            StopCoroutine(blinking);
        }
        blinking = StartCoroutine(BlinkCoroutine());
    }

    private System.Collections.IEnumerator BlinkCoroutine()
    {
        shouldBlink = true;

        float vibrateTimer = 0f;
        while (shouldBlink)
        {
            if (controller)
            {
                // Pulses about once every 1.5 seconds while blinking, but only once a controller
                // has been stored by an earlier hold.
                if (vibrateTimer <= 0f)
                {
                    controller.TriggerPulse(2, 0.05f, 0.05f, 0.1f);
                    vibrateTimer = 1.5f;
                }
                vibrateTimer -= Time.deltaTime;
            }

            if (scene.HoleDrilled)
            {
                shouldBlink = false;
                if (rotationArrow)
                {
                    rotationArrow.SetActive(false);
                }
            }
            yield return null;
        }

        StopBlink();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Drilling already in progress.
        if (controllerTouchingMe != null)
        {
            return;
        }

        Transform touchTransform = other.transform;

        // A controller already holding the other handle cannot grab this one too.
        if (otherHandle.controllerTouchingMe == touchTransform)
        {
            return;
        }

        if (c == null)
        {
            c = StartCoroutine(HoldingHandle(touchTransform));
            meshRenderer.enabled = false;
            StopBlink();
        }

        shouldBlink = false;
    }

    private void StopBlink()
    {
        shouldBlink = false;
        meshRenderer.enabled = false;
        animation.Stop();
    }

    private System.Collections.IEnumerator HoldingHandle(Transform other)
    {
        // Measured at grab time, so the hold limit scales with how far apart the handles are
        // placed.
        distanceFromOtherHandle = Vector3.Distance(transform.position, otherHandle.transform.position);

        controllerTouchingMe = other.transform;

        VRControllerBase newcontroller = controllerTouchingMe.parent.GetComponent<VRControllerBase>();
        // If the grabbing controller was the other handle's haptic target, the other handle takes
        // this handle's previous controller instead, so the two do not end up with the same one.
        if (otherHandle.controller == newcontroller)
        {
            otherHandle.controller = controller;
        }
        controller = newcontroller;
        prevPos = controllerTouchingMe.position;

        float distanceLimit = 0f;
        if (handleNumber == 1)
        {
            // Example: handles 0.4 apart give handle 1 a limit of 0.36 and handle 2 a limit of
            // 0.6.
            distanceLimit = distanceFromOtherHandle * 0.9f;
            scene.handle1 = true;
        }
        else
        {
            distanceLimit = distanceFromOtherHandle * 1.5f;
        }

        while (GetHoldDistanceOk(handleNumber, distanceLimit))
        {
            if (scene.HoleDrilled)
            {
                StopBlink();
                if (rotationArrow)
                {
                    rotationArrow.SetActive(false);
                }
                yield break;
            }

            if (handleNumber == 2)
            {
                // Reports per-frame movement: moving 0.02 between frames sets lowerHandleRotation
                // to 0.02, a distance rather than an angle.
                if (prevPos != Vector3.zero)
                {
                    float distance = Vector3.Distance(controllerTouchingMe.position, prevPos);
                    scene.lowerHandleRotation = distance;
                    scene.lowerHandleTarget = controllerTouchingMe.position;
                }
                prevPos = controllerTouchingMe.position;
            }
            yield return null;
        }

        // On release, undoes what this handle reported, then returns to blinking so it can be
        // grabbed again.
        if (handleNumber == 1)
        {
            scene.handle1 = false;
        }
        else if (handleNumber == 2)
        {
            scene.lowerHandleRotation = 0;
        }

        PlayBlink();

        if (rotationArrow)
        {
            rotationArrow.SetActive(true);
        }
    }

    private bool GetHoldDistanceOk(int handleNumber, float distanceLimit)
    {
        if (handleNumber == 1)
        {
            return Vector3.Distance(controllerTouchingMe.position, transform.position) < distanceLimit;
        }

        // Handle 2 measures an ellipsoid using the full x and z offsets but half the vertical one,
        // so the controller may drift further up or down; for example, an offset of (0.1, 0.4,
        // 0.2) gives sqrt(0.01 + 0.04 + 0.04) = 0.3.
        float deltaPosX = (transform.position.y - controllerTouchingMe.position.y) / 2f;
        float deltaPosY = controllerTouchingMe.position.x - transform.position.x;
        float deltaPosZ = (controllerTouchingMe.position.y - transform.position.y) * 0.5f;

        float deltaPosZ2 = controllerTouchingMe.position.z - transform.position.z;
        float distance = Mathf.Sqrt(deltaPosY * deltaPosY + deltaPosZ * deltaPosZ + deltaPosZ2 * deltaPosZ2);
        return distance < distanceLimit;
    }
}
