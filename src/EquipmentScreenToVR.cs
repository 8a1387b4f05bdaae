/*
 * Extends ScreenToVR so that, in VR, the screen canvas's BoxCollider and VRTK_UIGraphicRaycaster
 * are switched on when the equipment panel raises onDisplay and switched off when it raises
 * onWindowClose. This lets VR pointers reach the panel only while it is shown. The handlers are
 * attached after the base has converted the canvas, and OnDestroy detaches them.
 */
using UnityEngine;
using VRTK;

/*
 * Class that handles a screen display in VR
 */
public class EquipmentScreenToVR : ScreenToVR
{
	[Space(10)]
	[SerializeField]
	private EquipmentPanel equipmentPanel;

	private BoxCollider boxCollider;
	private VRTK_UIGraphicRaycaster raycaster;

	/*
	 * Overridden from ScreenToVR
	 */
	protected override void Start()
	{
		base.Start(); // Use this for initialization

		if ( !Configure.Instance.VR )
		{
			return;
		}

		if ( equipmentPanel )
		{
			// These handlers are subscribed only in VR; OnDestroy removes them unconditionally,
			// which does nothing if they were never added.
			equipmentPanel.onDisplay    += EnableMe;
			equipmentPanel.onWindowClose += DisableMe;
		}
	}

	private void DisableMe()
	{
		// The components are looked up on the first toggle and cached for later calls, and they
		// are read from this object, not from screenCanvas.
		if ( !boxCollider )
		{
			boxCollider = GetComponent<BoxCollider>();
		}
		boxCollider.enabled = false;
		
		if ( !raycaster )
		{
			raycaster = GetComponent<VRTK_UIGraphicRaycaster>();
		}
		raycaster.enabled = false;
	}

	private void EnableMe()
	{
		if ( !boxCollider )
		{
			boxCollider = GetComponent<BoxCollider>();
		}
		boxCollider.enabled = true;
		
		if ( !raycaster )
		{
			raycaster = GetComponent<VRTK_UIGraphicRaycaster>();
		}
		raycaster.enabled = true;
	}

	private void OnDestroy()
	{
		if ( equipmentPanel )
		{
			equipmentPanel.onDisplay    -= EnableMe;
			equipmentPanel.onWindowClose -= DisableMe;
		}
	}
}
