/*
 * Only in VR and only on a canvas, this waits one frame at a time until a BoxCollider appears on
 * the object and then a VRTK_UIGraphicRaycaster appears, and turns each one off once found, so VR
 * pointers stop hitting this canvas.
 */
using System.Collections;
using NorvaDex;
using UnityEngine;
using VRTK;

public class DisableCanvasInteraction : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		if ( !Configure.Instance.VR )
		{
			return;
		}

		if ( !GetComponent<Canvas>() )
		{
			return;
		}

		StartCoroutine(DestroyUIPointer());
	}

	private IEnumerator DestroyUIPointer()
	{
		BoxCollider col;

		// This loops until another component adds the collider, such as ScreenToVR's PostInitShow,
		// so it can run for many frames.
		while ( ( col = GetComponent<BoxCollider>() ) == null )
		{
			yield return null;
		}

		col.enabled = false;

		VRTK_UIGraphicRaycaster gr;

		while ( ( gr = GetComponent<VRTK_UIGraphicRaycaster>() ) == null )
		{
			yield return null;
		}

		gr.enabled = false;
	}
}
