/*
 * Left-hand fishing controller. The trigger lowers or raises the jig by rod state, and the pad or
 * Oculus joystick moves the depth indicator. Lifting the controller pulls the rod up once the fish
 * timer reaches its limit. Height changes go into a 60-slot ring buffer each frame; their sum is
 * the net rise over the last 60 frames. Rod-state events relabel the trigger, and HideRod and
 * ShowRod swap the rod for the drill model. On Oculus, VRTK events replace the SteamVR pad clicks,
 * and the X button runs the right controller's lure action. SetRod must come before HideRod or
 * ShowRod.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using NorvaDex;
using System.Collections;
using System.Collections.Generic;
using VRTK;

public class VRControllerFishingLeft : VRControllerBase
{
    const int ARRAY_SIZE = 60;

    [SerializeField]
    FishingScene scene;
    [SerializeField]
    LineControllerVR lineController;
    [SerializeField]
    GameObject model; // drill model
    [SerializeField]
    VRControllerFishingRight rightController;
    UserPlayerFishingLogic player;
    [SerializeField]
    GameObject debugCanvas;
    [SerializeField]
    Text teksti;

    [SerializeField]
    GameObject handle;

    /// <summary>
    /// Ring buffer of per-frame y changes; currentHeightIndex wraps to 0 at ARRAY_SIZE.
    /// </summary>
    float[] heightChange = new float[ARRAY_SIZE];
    int currentHeightIndex;
    float prevHeight;
    float heightChangeTotal;
    public float scrollSpeed = 0.1f;

    GameObject rod; // rod model in hand

    bool touchingPad;

    Coroutine movingDepthIndicator;

    float currentTouch; // oculus touch joystick touch status

    protected override void Start()
    {
        base.Start();
        model.SetActive(false);
        debugCanvas.SetActive(false);
        player = scene.playerLogic;
        trackedController.TriggerClicked += OnTrigger;
        // Seeds the previous height so the first stored change is not the full height of the
        // controller.
        prevHeight = transform.position.y;

        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            heightChange[i] = 0;
        }

        if (Configure.Instance.Oculus)
        {
            var controller = GetComponent<VRTK_ControllerEvents>();
            if (!controller)
            {
                controller = gameObject.AddComponent<VRTK_ControllerEvents>();
            }
            controller.TouchpadAxisChanged += TouchJoysticChanged;
            controller.ButtonAPressed += OculusTouchButtonX;
        }
        else
        {
            trackedController.PadClicked += TouchStart;
            trackedController.PadUnclicked += TouchEnd;
        }

        SetTooltip(Tooltip.Trigger, true);

        FishingScene.rodStateChanged += RodStateChanged;
        StartCoroutine(SetHandleLayer());
    }
	
	IEnumerator SetHandleLayer()
	{
		yield return null;
		yield return null;
		handle.layer = LayerMask.NameToLayer("VRDrillHandle");

	}
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Guarded because trackedController is set only if Start ran.
        if (trackedController)
        {
            trackedController.TriggerClicked -= OnTrigger;
            trackedController.PadClicked -= TouchStart;
            trackedController.PadUnclicked -= TouchEnd;
        }
        FishingScene.rodStateChanged -= RodStateChanged;
    }

    void TouchStart(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy) return;

        touchingPad = true;

        // The first pad press after the trigger shows the pad-down tooltip hides it again.
        if (uiController.padDownTooltip && uiController.padDownTooltip.activeSelf)
        {
            SetTooltip(Tooltip.PadDown, false);
        }
    }

    void TouchJoysticChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        currentTouch = -e.touchpadAxis.y;
        // Only one mover coroutine runs at a time; it clears this handle when it stops, so a later
        // axis change starts a new one.
        if (movingDepthIndicator == null)
        {
            movingDepthIndicator = StartCoroutine(MovingTouchIndicator());
        }
    }

    IEnumerator MovingTouchIndicator() // while joystick is touched
    {
        // Stops once the joystick's y is within 0.1 of centre. Example: currentTouch 0.5, 0.02 s
        // frame, scrollSpeed 0.1 moves the indicator 0.001 per frame.
        while (Mathf.Abs(currentTouch) > 0.1f)
        {
            yield return null;

            scene.MoveDepthIndicator(currentTouch * Time.deltaTime * scrollSpeed);
        }

        movingDepthIndicator = null;
    }

    void OculusTouchButtonX(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        rightController.OnUseLure();
    }

    void TouchEnd(object sender, ClickedEventArgs e)
    {
        touchingPad = false;
    }

    void Update()
    {
        // Stores this frame's change, then advances and wraps the index.
        heightChange[currentHeightIndex] = transform.position.y - prevHeight;
        currentHeightIndex++;
        prevHeight = transform.position.y;
        if (currentHeightIndex >= ARRAY_SIZE)
        {
            currentHeightIndex = 0;
        }
        heightChangeTotal = 0;
        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            heightChangeTotal += heightChange[i];
        }
        // Once the buffer is full, the sum equals y now minus y 60 frames ago, so this fires on a
        // net rise of more than 20 units over that span.
        if (heightChangeTotal > 20)
        {
            // Pulls up only with the rod down, the line idle and the fish timer at FISH_EAT_LIMIT.
            if (player.MyRodState == PlayerFishingLogic.RodState.Down && !lineController.isBusy && player.FishTimer >= PlayerFishingLogic.FISH_EAT_LIMIT)
            {
                player.PullUp();
                scene.depthMeter.PullUp();

            }
        }
        if (touchingPad)
        {
            // Only the sign of the pad's y is used, so the indicator moves at a constant
            // scrollSpeed per second wherever the pad is pressed.
            float touchAmount = -trackedController.controllerState.rAxis0.y;
            scene.MoveDepthIndicator(Mathf.Sign(touchAmount) * Time.deltaTime * scrollSpeed);
        }
    }

    void OnTrigger(object sender, ClickedEventArgs e)
    {
        // Trigger presses are ignored while inactive, while the line is busy or during the drill
        // animation.
        if (!gameObject.activeInHierarchy) return;

        if (lineController.isBusy)
            return;

        if (scene.InDrillAnimation)
            return;

        // The first trigger press swaps the trigger tooltip for the pad-down one.
        if (uiController.triggerTooltip && uiController.triggerTooltip.activeSelf)
        {
            SetTooltip(Tooltip.Trigger, false);
            SetTooltip(Tooltip.PadDown, true);
        }

        switch (player.MyRodState)
        {
            case PlayerFishingLogic.RodState.Up:
                // With the rod up, removing a hanging fish comes first. Then closing an open
                // detail window or the equipment panel comes before lowering.
                if (!scene.RemoveFish() && !scene.IsBusy)
				{

                    if (ScreenManager.Instance.PeekScene(false).transform.GetComponentFromChildrenRecursive<ShopItemDetailWindow>()) // If detail panel is open
                    {
                        ScreenManager.Instance.Back();
                    }
                    else if (EquipmentPanel.PanelDisplaying)
                    {
                        EquipmentPanel.PanelOpen(null);
                    }
                    else
                    {
						lineController.PutDown(player);
						scene.JigControls.PutDown();
						player.SetFishGotAwayTime(-1f);
						// The depth meter gives the starting depth, which both the rod movement
						// and the player logic then use.
						float startingPoint = scene.depthMeter.PutDown(scene.rodMovement.MetersPerSecond);
						scene.rodMovement.SetDepth(startingPoint);
						player.PutDown(scene.rodMovement.MetersPerSecond, startingPoint);
                    }
                }
                break;
            case PlayerFishingLogic.RodState.Down:
                player.PullUp();
                scene.depthMeter.PullUp();
                break;
        }
    }

    void RodStateChanged(PlayerFishingLogic.RodState state)
    {
        switch (state)
        {
            case PlayerFishingLogic.RodState.Down:
                // Labels are localization keys resolved by String(); any state other than Down or
                // Up hides the trigger label.
                uiController.trigger.GetComponentInChildren<TextMesh>().text = "#CONTROLLER_RAISE_JIG".String();
                uiController.trigger.SetActive(true);
                break;
            case PlayerFishingLogic.RodState.Up:
                string labelKey = "#CONTROLLER_LOWER_JIG";
                if (scene.HasFishHanging)
                {
                    labelKey = "#RELEASE_FISH";
                }
                uiController.trigger.GetComponentInChildren<TextMesh>().text = labelKey.String();
                uiController.trigger.SetActive(true);
                break;
            default:
                uiController.trigger.SetActive(false);
                break;
        }
    }

    public void SetRod(GameObject rod)
    {
        this.rod = rod;
    }

    public void HideRod()
    {
        // Swaps the rod and controller UI for the drill model; rod must have been given through
        // SetRod.
        UI.SetActive(false);
        rod.SetActive(false);
        model.SetActive(true);
    }
    public void ShowRod()
    {
        UI.SetActive(true);
        rod.SetActive(true);
        model.SetActive(false);
    }
}
