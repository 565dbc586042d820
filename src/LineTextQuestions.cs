/*
 * Keeps this RectTransform's bottom edge halfway up the parent's last child, pushed down by
 * offsetLine. Start caches both transforms, and Update re-applies the offset only when the
 * parent's size changes.
 */
using UnityEngine;
using Valrolia.UI;
public class LineTextQuestions : MonoBehaviour
{
    private RectTransform rect, parentRect;
    [SerializeField]
    private float offsetLine;

    Vector2 LastSize = Vector2.zero;
    // Use this for initialization
    void Start()
    {
        rect = (RectTransform)this.transform;
        parentRect = (RectTransform)rect.parent;
    }

    // Update is called once per frame
    void Update()
    {
        if (parentRect.rect.size != LastSize)
        {
            LastSize = parentRect.rect.size;
            RectTransform lastChild = (RectTransform)parentRect.GetChild(parentRect.childCount - 1);
           
        // If the last child is 80 high and offsetLine is 10, offsetMin.y becomes 80 / 2 - 10 = 30.
        Vector2 size = rect.offsetMin;
            size.y = lastChild.sizeDelta.y / 2.0f;
            size.y -= offsetLine;
            rect.offsetMin = size;
       }
    }
}
