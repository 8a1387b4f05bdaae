/*
 * Shows the ice and slush models for size ID 1, 2 or 3 and hides the rest, then moves the matching
 * slush to a local position two units up and returns it. Any other ID hides every model and
 * returns null.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IceModelHandler:MonoBehaviour
{
	public GameObject iceSmall;
	public GameObject iceMedium;
	public GameObject iceLarge;
	public GameObject slushSmall;
	public GameObject slushMedium;
	public GameObject slushLarge;
	public float slushStartScale=0.7f;
	public float slushStartDepth=-0.3f;
	public GameObject ShowIce(int iceID)
	{
		iceSmall.SetActive(iceID==1);
		iceMedium.SetActive(iceID==2);
		iceLarge.SetActive(iceID==3);
		slushSmall.SetActive(iceID==1);
		slushMedium.SetActive(iceID==2);
		slushLarge.SetActive(iceID==3);
		switch(iceID)
		{
		case 1:
			slushSmall.transform.localPosition=Vector3.down*(-2f);
			return slushSmall;
		case 2:
			slushMedium.transform.localPosition=Vector3.down*(-2f);
			return slushMedium;
		case 3:
			slushLarge.transform.localPosition=Vector3.down*(-2f);
			return slushLarge;
		default:
			return null;
		}
	}
}
