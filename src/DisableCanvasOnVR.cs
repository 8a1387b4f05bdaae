/*
 * In VR, this hides the serialized canvas, or this object's own Canvas when none is assigned;
 * outside VR nothing changes.
 */
using UnityEngine;

public class DisableCanvasOnVR : MonoBehaviour
{
	[SerializeField]
	private Canvas canvas;
	
	// Use this for initialization
	private void Start ()
	{
		if ( Configure.Instance.VR )
		{
			if ( !canvas )
			{
				canvas = GetComponent<Canvas>();
			}

			if ( canvas )
			{
				canvas.enabled = false;
			}
		}
	}
}
