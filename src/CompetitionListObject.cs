/*
 * Styles one competition row in the tournament list. The row's offset from the current competition
 * picks the done, next or upcoming sprite and colours. A null sprite leaves the prefab's sprite
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompetitionListObject : MonoBehaviour {

	public Text text;

	public Image image;

	[Space(10)]
	public Sprite doneSprite;
	public Color doneColor;
	public Color doneColor_Text;

	[Space(10)]
	public Sprite nextSprite;
	public Color nextColor;
	public Color nextColor_Text;

	[Space(10)]
	public Sprite upcomingSprite;
	public Color upcomingColor;
	public Color upcomingColor_Text;

	/// <summary>
	/// meNext is the row index minus the current competition index. With the current index at 1,
	/// row 0 gives −1 (done), row 1 gives 0 (next) and row 2 gives 1 (upcoming).
	/// </summary>
	public void Init(string competition, int meNext) {
		text.text = competition;
		if (meNext == 0) { // me next
			text.color = nextColor_Text;
			if (nextSprite != null) {
				image.sprite = nextSprite;
			}
			image.color = nextColor;
		}
		else if (meNext > 0) { // upcoming
			text.color = upcomingColor_Text;
			if (upcomingSprite != null) {
				image.sprite = upcomingSprite;
			}
			image.color = upcomingColor;
		}
		else { // done
			text.color = doneColor_Text;
			if (doneSprite != null) {
				image.sprite = doneSprite;
			}
			image.color = doneColor;
		}
	}
}
