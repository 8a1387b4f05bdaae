/*
 * Fills one row of the ranking list with rank, name and points, and can recolour the row to mark
 * the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingListObject : MonoBehaviour {

	[SerializeField]
	private Text rank;

	[SerializeField]
	private Text playerName;

	[SerializeField]
	private Text points;

	[SerializeField]
	private Color hilight;

	[SerializeField]
	private Image hilightImage;

	public void Init(string rank, string name, string points) {
		this.rank.text = rank;
		playerName.text = name;
		this.points.text = points;
	}

	/// <summary>
	/// Formats the numbers with ToString and passes them to the string overload.
	/// </summary>
	public void Init(int rank, string name, int points) {
		Init(rank.ToString(), name, points.ToString());
	}

	/// <summary>
	/// Uses one highlight colour for all three labels and shows the highlight image.
	/// </summary>
	public void Hilight() {
		rank.color = hilight;
		playerName.color = hilight;
		points.color = hilight;
		hilightImage.enabled = true;
	}
}
