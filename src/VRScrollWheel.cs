/*
 * Makes the SteamVR controller render model on this object show its scroll wheel, then refreshes
 * the model.
 */
using UnityEngine;

public class VRScrollWheel : MonoBehaviour
{
	void Start ()
	{
		SteamVR_RenderModel rm = GetComponent<SteamVR_RenderModel>();
		rm.controllerModeState.bScrollWheelVisible = true;
		rm.UpdateModel();
	}
}
