/*
 * On Awake, puts mobileSprite on this Image when one is assigned. If it isn't, the Image keeps its
 * own sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageChanger : MonoBehaviour {

	[SerializeField]
	private Sprite pcSprite = null, mobileSprite = null, vrSprite = null;

	private void Awake () {
		if (mobileSprite) {
			GetComponent<Image>().sprite = this.mobileSprite;
		}
	}
}
