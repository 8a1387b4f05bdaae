/*
 * Shows a title and a value in two optional Text fields; when a field is unassigned, its getter
 * returns empty and its setter does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelWithDetails : MonoBehaviour
{
    [SerializeField]
    private Text title;

    [SerializeField]
    private Text label;

    public string Title
    {
        // Unity's overloaded bool test is false for unassigned or destroyed Text, so empty is
        // returned.
        get { return title ? title.text : string.Empty; }
        set { if (title) title.text = value; }
    }

    public string Label
    {
        get { return label ? label.text : string.Empty; }
        set { if (label) label.text = value; }
    }
}
