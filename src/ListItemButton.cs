/*
 * List entry that stores an item name and mirrors it into its Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemButton : MonoBehaviour
{
    protected string itemName;

    [SerializeField]
    private Text textLabel;

    public virtual string Label
    {
        get { return itemName; }
        set
        {
            itemName = value;
            // The label must be assigned; there is no null check here.
            textLabel.text = itemName;
        }
    }
}
