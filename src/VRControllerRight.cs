/*
 * Drives the right VR controller. Releasing the trigger casts a ray: a Clickable that is hit gets
 * the click, otherwise the local player walks to the hit point. The pad, or the Oculus A button,
 * starts drilling. Start wires these events, shows the trigger tooltip and spawns a tutorial
 * canvas under this controller. The tooltips move from trigger to pad-down once the player aims at
 * a drillable spot, and the pad-down tooltip is hidden after drilling.
 */
using UnityEngine;
using VRTK;

/*
 * Class that holds all the controls/updates for the right hand controller
 */
public class VRControllerRight : VRControllerBase
{
	private UserPlayer          player;
	private SteamVR_LaserPointer pointer;

	[SerializeField]
	private GameObject tutorialCanvasPrefab;
	
	/*
	 * Overridden from VRControllerBase
	 */
	protected override void Start()
	{
		base.Start();

		trackedController.TriggerUnclicked += OnTrigger;

        if ( Configure.Instance.Oculus )
        {
            VRTK_ControllerEvents controllerEvents = GetComponent<VRTK_ControllerEvents>();

            if ( !controllerEvents )
            {
                controllerEvents = gameObject.AddComponent<VRTK_ControllerEvents>();
            }
			
			controllerEvents.ButtonAPressed += OculusTouchAButton;
        }
        else
        {
			trackedController.PadUnclicked += PadClicked;
		}

        GetComponent<VRTK_SimplePointer>().DestinationMarkerEnter += DoPointerIn;

		// try to get local users user player.
		if ( !player )
		{
			// The local player is cached here and fetched again by the handlers if the reference
			// is lost.
			player = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		}

		SetTooltip(Tooltip.Trigger, true);

		GameObject tutorialObj = Instantiate(tutorialCanvasPrefab);
		tutorialObj.transform.SetParent(transform, false);
		// The tutorial gets a reference back to this controller.
		tutorialObj.GetComponent<VRTutorial>().controller = this;
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if ( trackedController )
		{
			trackedController.TriggerUnclicked -= OnTrigger;
			trackedController.PadUnclicked     -= PadClicked;
		}

		GetComponent<VRTK_SimplePointer>().DestinationMarkerEnter -= DoPointerIn;
	}

    private void PadClicked(object sender, ClickedEventArgs e)
    {
        OnDrill();
    }

    private void OculusTouchAButton(object sender, ControllerInteractionEventArgs e)
    {
		OnDrill();
	}

	private void OnDrill()
	{
	        // Input is ignored while the controller object is inactive.
	        if ( !gameObject.activeInHierarchy )
			{
				return;
			}

			// try to get local users user player.
			if ( !player )
			{
				player = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
			}

			// No drilling happens inside the hut; after a drill starts, the pad-down tooltip is
			// hidden if it was showing.
			if ( !player.IsInHut )
			{
				player.Drill();
				if ( uiController.padDownTooltip && uiController.padDownTooltip.activeSelf )
				{
					SetTooltip(Tooltip.PadDown, false);
				}
			}
	}

	private void OnTrigger(object sender, ClickedEventArgs e)
	{
		if ( !gameObject.activeInHierarchy )
		{
			return;
		}
		
		RaycastHit RaycastHit;

		// The base's GetRaycastHit supplies the pointer hit; with no hit the release is ignored.
		if ( !GetRaycastHit(out RaycastHit) )
		{
			return;
		}

		// A Clickable takes priority, and movement and tooltip changes are skipped for that
		// release.
		if ( RaycastHit.transform.GetComponent<Clickable>() != null )
		{
			RaycastHit.transform.GetComponent<Clickable>().Clicked(RaycastHit);
			return;
		}

		// try to get local users user player.
		if ( !player )
		{
			player = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		}

		// Movement is blocked while movement is disabled or while the player is disabled, drilling
		// or fishing.
		if ( !player.MovementEnabled)
		{
			return;
		}

		if ( player.CurrentState == Player.PlayerState.Disabled || 
		    player.CurrentState == Player.PlayerState.Drilling  || 
		    player.CurrentState == Player.PlayerState.Fishing )
		{ 
			return;
		}

		// The tooltip advances only while the trigger tooltip is still visible, so it happens
		// once, on the first drillable target.
		if ( player.CanDrillAtPoint(RaycastHit.point) )
		{
			if ( uiController.triggerTooltip && uiController.triggerTooltip.activeSelf )
			{
				SetTooltip(Tooltip.Trigger, false);
				SetTooltip(Tooltip.PadDown, true);
			}
		}

		// The move runs whether or not the point is drillable.
		player.DestinationMarker.SetMoveMaterial();
		player.MoveToMouse(RaycastHit);
	}

	private void DoPointerIn(object sender, DestinationMarkerEventArgs e)
	{
	}

	private void DoPointerOut(object sender, DestinationMarkerEventArgs e)
	{
	}

	private void DoPointerDestinationSet(object sender, DestinationMarkerEventArgs e)
	{
	}

    //Helper method - Output pointer data to the console window
    private void DebugLogger(uint index, string action, Transform target, float distance, Vector3 tipPosition)
    {
        // A missing target is logged with a placeholder name instead of failing.
        string targetName = (target ? target.name : "<NO VALID TARGET>");
        Debug.Log("Controller on index '" + index + "' is " + action + " at a distance of " + distance + " on object named " + targetName + " - the pointer tip position is/was: " + tipPosition);
    }
}
