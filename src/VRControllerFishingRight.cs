/*
 * Right-hand fishing controller. A VRTK simple pointer highlights objects and remembers a
 * Clickable target. The trigger clicks that target, then grabs a fish, pulled toward a point ahead
 * of the controller in FixedUpdate, or drags a throwable; release ends either. Pad clicks or
 * Oculus A press the refresh-bait and use-lure buttons directly. HideUI and ShowUI toggle the
 * panel, UI and pointer, with pause events showing the UI during pause. SetHighlightPanel must
 * come before a fish is grabbed, since grabbing toggles the panel.
 */
using UnityEngine;
using Valve.VR;
using NorvaDex;
using VRTK;
using System.Collections;
using System.Collections.Generic;

public class VRControllerFishingRight : VRControllerBase
{
    Clickable target;
    HighlightObject targetHighlight;

    VRTK_SimplePointer pointer;

    FishHighlightPanel panel;
    float grabTimer;

    [SerializeField]
    GameObject tutorialCanvasPrefab;

    [SerializeField]
    FishingScene scene;
    [SerializeField]
    GameObject handle;

    ThrowableObject throwable;
    FishHighlight grabbedFish;

    /// <summary>
    /// Grab point: 2.5 units ahead of the controller and 1.8 units below it, in the controller's
    /// own axes.
    /// </summary>
    Vector3 grabFishPosition { get { return transform.position + transform.forward * 2.5f - transform.up * 1.8f; } }

    [SerializeField]
    UnityEngine.UI.Button useLure, refreshBait;

    bool hidden;

    public void SetHighlightPanel(FishHighlightPanel panel)
    {
        this.panel = panel;
    }

    void OnEnable()
    {
        // pointer is still null on the first enable, before Start; this restores the pointer
        // visual when re-enabled.
        if (pointer)
        {
            pointer.pointerObject.SetActive(true);
        }
    }

    protected override void Start()
    {
        base.Start();
        pointer = GetComponent<VRTK_SimplePointer>();
        trackedController.TriggerClicked += OnTrigger;
        trackedController.TriggerUnclicked += OnUntrigger;
        pointer.DestinationMarkerEnter += DoPointerIn;
        pointer.DestinationMarkerExit += DoPointerOut;
        if (Configure.Instance.Oculus)
        {
            var controller = GetComponent<VRTK_ControllerEvents>();
            if (!controller)
            {
                controller = gameObject.AddComponent<VRTK_ControllerEvents>();
            }
            controller.ButtonAPressed += OculusTouchButtonA;
        }
        else
        {
            trackedController.PadClicked += PadClicked;
        }

        GameObject go = Instantiate<GameObject>(tutorialCanvasPrefab);
        // Parented keeping its local transform and told which controller owns it.
        go.transform.SetParent(transform, false);
        go.GetComponent<VRTutorial>().controller = this;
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
        if (trackedController)
        {
            trackedController.TriggerClicked -= OnTrigger;
            trackedController.TriggerUnclicked -= OnUntrigger;
            trackedController.Gripped -= OnTrigger;
            trackedController.Ungripped -= OnUntrigger;
            trackedController.PadClicked -= PadClicked;
        }
        if (pointer)
        {
            pointer.DestinationMarkerEnter -= DoPointerIn;
            pointer.DestinationMarkerExit -= DoPointerOut;
            PauseScene.onPause -= OnPause;
            PauseScene.onUnpause -= OnUnpause;
        }
    }

    void OnTrigger(object sender, ClickedEventArgs e)
    {
        if (!gameObject.activeInHierarchy) return;

        // A press first tries to release a hanging fish; if one is released, nothing else happens.
        if (scene.ReleaseFish())
        {
            return;
        }

        if (hidden)
        {
            return;
        }

        if (target != null)
        {
            RaycastHit hit;
            // A fresh ray is cast, and its hit is passed to the target and used to find a fish or
            // throwable.
            GetRaycastHit(out hit);
            target.Clicked(hit);

            grabbedFish = hit.transform.GetComponentInChildren<FishHighlight>();
            if (grabbedFish)
            {
                // High drag damps the fish while it is held, and the panel, pointer and UI are
                // hidden.
                grabbedFish.drag = 10f;
                panel.gameObject.SetActive(false);
                pointer.pointerObject.SetActive(false);
                UI.SetActive(false);
            }
            else
            {
                throwable = hit.transform.GetComponent<ThrowableObject>();
                if (throwable)
                {
                    throwable.StartDrag(transform, hit.point, pointer.pointerObject);
                }
            }
            // Cleared so the next click needs a new pointer enter.
            target = null;
        }
    }

    void OnUntrigger(object sender, ClickedEventArgs e)
    {
        if (hidden)
        {
            return;
        }

        if (grabbedFish)
        {
            // Restores the low drag and brings back the panel, pointer and UI.
            grabbedFish.drag = 0.05f;
            panel.gameObject.SetActive(true);
            pointer.pointerObject.SetActive(true);

            UI.SetActive(true);
        }
        else if (throwable)
        {
            throwable.StopDrag();
            throwable = null;
        }
        grabbedFish = null;
    }

    void PadClicked(object sender, ClickedEventArgs e) // bottom of the pad
    {
        if (!gameObject.activeInHierarchy) return;

        // The angle from the +x axis is 0..180 whatever y's sign, so 60..120 picks the vertical
        // band and padY's sign picks top or bottom. Example: (0, 0.8) gives 90 and refreshes bait;
        // (0.5, 0.5) gives 45 and does nothing.
        float angle = Vector2.Angle(new Vector2(e.padX, e.padY), new Vector2(1f, 0f));
        if (angle > 60 && angle < 120) // down of the pad
        {
            if (e.padY > 0.1f)
            {
                refreshBait.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(NorvaDex.ScreenManager.Instance.EventSystem));
                // need to refresh bait before use lure button so button rotation doesn't break
            }
            else if (e.padY < -0.1f)
            {
                OnUseLure();
            }
        }
    }

    public void OnUseLure()
    {
        // Calls the button's click handler with new event data from the screen manager's event
        // system, as if it were clicked.
        useLure.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(NorvaDex.ScreenManager.Instance.EventSystem));
    }

    void OculusTouchButtonA(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        refreshBait.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(NorvaDex.ScreenManager.Instance.EventSystem));
    }

    void OnPause()
    {
        SetUIActive(true);
    }

    void OnUnpause()
    {
        // After unpause the UI returns only if it is not hidden.
        SetUIActive(!hidden);
    }

    public void HideUI()
    {
        hidden = true;
        // Pause handlers are attached only while hidden, so pausing forces the UI on and unpausing
        // restores the hidden state.
        PauseScene.onPause += OnPause;
        PauseScene.onUnpause += OnUnpause;
        SetUIActive(false);
    }

    public void ShowUI()
    {
        hidden = false;
        PauseScene.onPause -= OnPause;
        PauseScene.onUnpause -= OnUnpause;
        SetUIActive(true);
    }


    void SetUIActive(bool active)
    {
        // panel is null until SetHighlightPanel; UI and pointer are not checked.
        if (panel)
        {
            panel.gameObject.SetActive(active);
        }
        UI.SetActive(active);
        pointer.pointerObject.SetActive(active);
    }

    void DoPointerIn(object sender, VRTK.DestinationMarkerEventArgs e)
    {
        if (!gameObject.activeInHierarchy) return;

        // Looks for a Clickable on the target, then on its parent; if neither has one, the
        // previous target stays.
        Clickable clickable = e.target.GetComponent<Clickable>();

        if (clickable == null)
        {
            clickable = e.target.parent.GetComponent<Clickable>();
        }

        if (clickable != null)
        {
            target = clickable;
        }

        // Exits the previous highlight before entering a new one, skips re-entering the same
        // object, and clears it when nothing highlightable is hit.
        HighlightObject highlight = e.target.GetComponentFromChildrenRecursive<HighlightObject>();
        if (!highlight)
        {
            if (targetHighlight)
            {
                targetHighlight.OnMouseExit();
                targetHighlight = null;
            }
            return;
        }
        if (highlight == targetHighlight)
        {
            return;
        }
        if (targetHighlight)
        {
            targetHighlight.OnMouseExit();
        }
        targetHighlight = highlight;
        targetHighlight.OnMouseEnter();
    }

    void DoPointerOut(object sender, VRTK.DestinationMarkerEventArgs e)
    {
        // Leaving any object clears both the click target and the highlight.
        if (target != null)
        {
            target = null;
        }

        if (targetHighlight != null)
        {
            targetHighlight.OnMouseExit();
            targetHighlight = null;
        }
    }

    void FixedUpdate()
    {
        if (grabbedFish)
        {
            // Ramps from 0 to 1 over one second of physics time while a fish is held, and resets
            // when none is.
            grabTimer = Mathf.Clamp01(grabTimer + Time.fixedDeltaTime);
            var dif = grabFishPosition - grabbedFish.transform.position;
            // Beyond 1 unit the fish gets velocity toward the grab point at 100 times grabTimer;
            // after 0.25 s that is 25. Within 1 unit it is placed at the grab point and stopped.
            if (dif.magnitude > 1f)
            {
                dif = dif.normalized * 100f * grabTimer;
                grabbedFish.velocity = dif;
            }
            else
            {
                grabbedFish.MovePosition(transform.position + transform.forward * 2.5f - transform.up * 1.8f);
                grabbedFish.velocity = Vector3.zero;
            }
        }
        else
        {
            grabTimer = 0;
        }
    }
}
