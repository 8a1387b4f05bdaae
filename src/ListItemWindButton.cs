/*
 * List entry that adds a title text and a wind arrow rotated to a given angle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemWindButton : ListItemButton
{
    public RectTransform windIndicator;

    [SerializeField]
    private Text title;

    protected float direction;
    public float Direction
    {
        get { return direction; }
        set
        {
            direction = value;
            // The rotation is reset first, so each set gives an absolute angle about Z, not one
            // added to the previous angle.
            windIndicator.rotation = Quaternion.identity;
            windIndicator.Rotate(Vector3.forward, direction);
        }
    }

    public string Title
    {
        get { return title.text; }
        set { title.text = value; }
    }
}
