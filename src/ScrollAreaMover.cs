/*
 * Scrolls a content rectangle vertically by a given amount while keeping it within its viewport.
 */
using UnityEngine;

public class ScrollAreaMover : MonoBehaviour
{

    [SerializeField]
    RectTransform scrollContent, scrollRect;

    public void MoveScrollBar(float value)
    {
        Vector2 pos = scrollContent.anchoredPosition;
        pos.y += value;


        // Content height minus viewport height, floored at zero. With content 500 high in a
        // viewport 300 high, y stays between 0 and 200, so 180 plus 50 becomes 200.
        float maxValue = Mathf.Clamp(scrollContent.rect.height - scrollRect.rect.height, 0, float.MaxValue);

        pos.y = Mathf.Clamp(pos.y, 0, maxValue);

        scrollContent.anchoredPosition = pos;
    }
}
