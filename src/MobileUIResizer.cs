using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes the text or the main menu background to adjust for mobiles.
/// </summary>
public class MobileUIResizer : MonoBehaviour
{

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        RectTransform rect = GetComponent<RectTransform>();
        if (rect)
        {
            Vector2 sizeDelta = rect.sizeDelta;
            if (width > 0)
                sizeDelta.x = width;
            if (height > 0)
                sizeDelta.y = height;

            rect.sizeDelta = sizeDelta;
        }

        // resize text
        if (textMaxSize > 0)
        {
            transform.GetComponentFromChildrenRecursive<Text>().resizeTextMaxSize = textMaxSize;
        }
    }

    [SerializeField]
    private float height = 0;
    [SerializeField]
    private float width = 0;

    [SerializeField]
    private int textMaxSize = 0;

}
