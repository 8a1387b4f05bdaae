/*
 * Fills a help page for one fish: its name, weight/depth text, description and picture.
 */
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;

public class FishHelpPage : MonoBehaviour {

	[SerializeField]
	private Text fishTitle = null;
	[SerializeField]
	private Text fishStats = null;
	[SerializeField]
	private Text fishDetails = null;
	[SerializeField]
	private Image fishImage = null;

	public void SetFishPage(int fishID) {
		// fishID is a bit index into the Fishes flags: for example, 3 becomes the value 8.
		Fishes fish = (Fishes)(1 << fishID);
		this.fishTitle.text = FishStats.GetFishName(fish);
		// Translation keys are built from the enum name in upper case. The sprite lookup below
		// uses the name exactly as written.
		this.fishStats.text = Translate.String("#" + fish.ToString().ToUpper() + "_WEIGHT_DEPTH");
		this.fishDetails.text = Translate.String("#" + fish.ToString().ToUpper() + "_CONTENT");
		Sprite sprite = EquipmentSprites.GetSprite("" + fish);
		// When no sprite is found, the image keeps its previous picture.
		if (!sprite) {
			Debug.LogWarning("NO HELP FISH SPRITE FOR " + fish);
			return;
		}
		this.fishImage.sprite = sprite;
	}
}
