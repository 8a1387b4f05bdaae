/*
 * In VR during night competitions, this turns every active TextMesh and SpriteRenderer under this
 * object white; outside VR or at other times of day, colors are unchanged.
 */
using UnityEngine;

public class VRUITextSettings : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
		if ( !Configure.Instance.VR )
		{
			return;
		}

		if ( Game.CurrentCompetition.timeOfDay != TimeOfDay.Night )
		{
			return;
		}

		foreach ( TextMesh tm in GetComponentsInChildren<TextMesh>() )
		{
			tm.color = Color.white;
		}

		foreach ( SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>() )
		{
			sr.color = Color.white;
		}
	}
}
