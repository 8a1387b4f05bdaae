/*
 * Holds references to the minimap's icon objects and info button. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapIconContainer : MonoBehaviour {

	public GameObject playerIcon, marketIcon, startAreaIcon, enemyPrefab;
	public Button infoButton;
}
