using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script updates the height of an UI element to match all other child UI elements
/// </summary>
[ExecuteInEditMode]
public class ElementHeightUpdater : MonoBehaviour, ILayoutSelfController {

    RectTransform r;

    private void Awake()
    {
        // Must be on a RectTransform; the cast throws otherwise.
        r = (RectTransform)transform;
    }

    /// <summary>
    /// Resizes the layouts
    /// </summary>
    public void SetLayoutHorizontal()
    {
        RectTransform childRect;

        // Height covers inactive-excluded children's rects in their local space, with 0 always
        // included; e.g. children spanning -30 to 50 give height 80.
        int transformChildCount = transform.childCount;

        float maxVal = 0;
        float minVal = 0;

        for (int i = 0; i < transformChildCount; i++)
        {
            childRect = (RectTransform)transform.GetChild(i);
            if (!childRect || !childRect.gameObject.activeSelf)
                continue;

            if (childRect.rect.max.y > maxVal)
                maxVal = childRect.rect.max.y;

            if (childRect.rect.min.y < minVal)
                minVal = childRect.rect.min.y;
        }

        r.sizeDelta = new Vector2(r.sizeDelta.x, maxVal - minVal);
    }
    public void SetLayoutVertical()
    {
        // Both layout passes do the same vertical resize.
        SetLayoutHorizontal();
    }
}
