/*
 * List entry with the base label plus a second public button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemDualButtons : ListItemButton
{
    public Button secondaryButton;
}
