using UnityEngine;
using Valrolia.UI;
/// <summary>
/// Keeps this line's bottom edge tied to half the height of the parent's last child, minus
/// offsetLine.
/// </summary>
public class LineTextQuestions : MonoBehaviour
{
    private RectTransform r, p;
    [SerializeField]
    private float offsetLine;

    Vector2 LastSize = Vector2.zero;
    // Use this for initialization
    [SerializeField]
    void Start()
    {
        r = (RectTransform)this.transform;
        p = (RectTransform)r.parent;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only when the parent's size changes, so layout is not rewritten every frame.
        if (p.rect.size != LastSize)
        {
            LastSize = p.rect.size;
            RectTransform pf = (RectTransform)p.GetChild(p.childCount - 1);
           
        Vector2 size = r.offsetMin;
            size.y = pf.sizeDelta.y / 2.0f;
            size.y -= offsetLine;
            r.offsetMin = size;
       }
    }
}
