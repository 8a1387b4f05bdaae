/*
 * Base for a tracked VR controller. Awake picks the Oculus Touch or Vive UI prefab, attaches it to
 * the controller and hides its four tooltips. It also spawns an optional canvas at a set offset,
 * rotation and scale. Start finds or adds the SteamVR tracked-controller component and sends menu
 * clicks to the screen manager's Back. Awake runs before Start, so subclasses can call SetTooltip
 * from their Start. trackedController exists only after base.Start, so subclasses call it first.
 * Haptics are coroutines that send a pulse every frame for a duration, optionally repeated with
 * gaps.
 */
using UnityEngine;
using Valve.VR;
using System.Collections;

public class VRControllerBase : MonoBehaviour
{
    /// <summary>
    /// Strength 0..1 maps linearly onto 0..3999; for example 0.5 gives 1999.5, cut to 1999 by the
    /// ushort cast.
    /// </summary>
    const ushort MAX_VIBRATION_STR = 3999;// 0-3999

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("UIObjectPrefab")]
    protected GameObject UIObjectPrefab_vive;
    [SerializeField]
    protected GameObject UIObjectPrefab_touch; // oculus
    
    [SerializeField]
    protected VRTK.VRTK_ControllerActions controllerActions;

    protected SteamVR_TrackedController trackedController;

    [Header("Canvas object for controller")]
    [SerializeField]
    GameObject canvasPrefab;
    [SerializeField]
    protected float scale;
    [SerializeField]
    protected Vector3 offset = new Vector3(0, 0.1f, 0);
    [SerializeField]
    protected Vector3 rotation = new Vector3(90, 0, 0);

    protected GameObject canvas;
    protected GameObject uiObject; // "holder" object for trigger, pad, etc stuff
    protected ControllerUIObjects uiController; // object to turn off

    public enum Tooltip
    {
        Trigger,
        PadDown,
        PadUp,
        Menu
    }

    public SteamVR_TrackedController TrackedController { get { return trackedController; } }
    public GameObject Canvas { get { return canvas; } }
    public GameObject UI { get { return uiObject; } }

    void Awake()
    {
        GameObject go = null;
        if (Configure.Instance.Oculus)
        {
            go = UIObjectPrefab_touch;
        }
        else
        {
            go = UIObjectPrefab_vive;
        }

        if (go)
        {
            uiObject = Instantiate(go);

            // Parented first, then local position, rotation and scale are reset, so the UI sits at
            // the controller's origin whatever the prefab held.
            uiObject.transform.parent = transform;
            uiObject.transform.localPosition = Vector3.zero;
            uiObject.transform.localRotation = Quaternion.identity;
            uiObject.transform.localScale = Vector3.one;
            uiController = uiObject.GetComponent<ControllerUIObjects>();
        }
        // If no prefab was chosen, uiController stays null and SetTooltip returns without doing
        // anything.
        InitTooltips();
        InitCanvasObject();
    }

    protected virtual void Start()
    {
        trackedController = GetComponent<SteamVR_TrackedController>();
        if (!trackedController)
        {
            trackedController = gameObject.AddComponent<SteamVR_TrackedController>();
        }

        trackedController.MenuButtonClicked += OnMenuClicked;
    }

    protected virtual void OnMenuClicked(object sender, ClickedEventArgs e)
    {
        // On Oculus only a press from the farthest-right device goes back; on Vive either
        // controller does. Back is skipped while a screen transition runs.
        if (!Configure.Instance.Oculus || e.controllerIndex == SteamVR_Controller.GetDeviceIndex(SteamVR_Controller.DeviceRelation.FarthestRight))
        {
            if (!NorvaDex.ScreenManager.Instance.Transition)
            {
                NorvaDex.ScreenManager.Instance.Back();
            }
        }
    }

    void InitTooltips()
    {
        SetTooltip(Tooltip.Trigger, false);
        SetTooltip(Tooltip.Menu, false);
        SetTooltip(Tooltip.PadDown, false);
        SetTooltip(Tooltip.PadUp, false);
    }

    public void SetTooltip(Tooltip tooltip, bool active)
    {
        GameObject tooltipObject = null;
        if (!uiController)
            return;
        switch (tooltip)
        {
            case Tooltip.Menu:
                tooltipObject = uiController.menuTooltip;
                break;
            case Tooltip.Trigger:
                tooltipObject = uiController.triggerTooltip;
                break;
            case Tooltip.PadDown:
                tooltipObject = uiController.padDownTooltip;
                break;
            case Tooltip.PadUp:
                tooltipObject = uiController.padUpTooltip;
                break;
        }

        if (!tooltipObject)
            return;

        tooltipObject.SetActive(active);
    }

    public virtual void TriggerPulse(float strength, float length)
    {
        StartCoroutine(LongVibration(length, strength));
	}

	public virtual void TriggerPulse(int vibrationCount, float vibrationLength, float gapLength, float strength)
	{
        // StartCoroutine cannot start on an inactive object, so the repeated pulse is skipped
        // then.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LongVibration(vibrationCount, vibrationLength, gapLength, strength));
        }
	}

    IEnumerator LongVibration(float length, float strength)
    {
        strength = Mathf.Clamp01(strength);
        // Counts elapsed frame time, so one pulse goes out per frame until length seconds pass; a
        // length of 0 sends none.
        for (float i = 0; i < length; i += Time.deltaTime)
        {
            SteamVR_Controller.Input((int)trackedController.controllerIndex).TriggerHapticPulse((ushort)Mathf.Lerp(0, MAX_VIBRATION_STR, strength), Valve.VR.EVRButtonId.k_EButton_Axis0);
            if (controllerActions)
            {
                // The same strength is also sent through the VRTK actions when they are assigned.
                controllerActions.TriggerHapticPulse((ushort)Mathf.Lerp(0, MAX_VIBRATION_STR, strength));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Example: count 3, length 0.2, gap 0.1 gives pulse, gap, pulse, gap, pulse, about 0.8
    /// seconds. Gaps come only between pulses, and each pulse finishes before the next wait.
    /// </summary>
    IEnumerator LongVibration(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
        strength = Mathf.Clamp01(strength);
        WaitForSeconds gapWait = new WaitForSeconds(gapLength);
        for (int i = 0; i < vibrationCount; ++i)
        {
            if (i != 0)
                yield return gapWait;
            yield return StartCoroutine(LongVibration(vibrationLength, strength));
        }   
    }

	protected virtual void InitCanvasObject()
	{
		if(canvasPrefab == null)
		{
			return;
		}

		canvas = Instantiate(canvasPrefab);
		canvas.layer = LayerMask.NameToLayer("UI");
		// World position is kept on parenting, but the lines below then overwrite the local
		// position, rotation and scale.
		canvas.transform.SetParent(transform, true);
		canvas.transform.localPosition = offset;
		canvas.transform.localRotation = Quaternion.Euler(rotation);
		canvas.gameObject.SetActive(true);
		canvas.transform.localScale = new Vector3(scale, scale, scale);
	}

    protected virtual void OnDestroy()
    {

    }

    protected virtual bool GetRaycastHit(out RaycastHit hit)
    {
        Ray ray = new Ray(transform.position, transform.forward);
        // Casts up to 200 units along the controller's forward axis; the right controller uses the
        // hit when clicking.
        return Physics.Raycast(ray, out hit, 200f);
    }

    public VRTK.VRTK_ControllerActions ControllerActions { get { return controllerActions; } }
}
