/*
 * Holds a subcategory panel's content container and label. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubcategoryPanel : MonoBehaviour {

	public GameObject contentHolder;

	public Text text;

}
