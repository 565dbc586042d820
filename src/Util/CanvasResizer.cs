/*
 * Sizes a canvas every frame, also in edit mode, from the world-space size of the main camera's
 * view just past its near clip plane.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Util
{
    [ExecuteInEditMode]
    public class CanvasResizer : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        private Canvas canvas;
        #endregion
        #region methods
        private void Awake()
        {
            // Falls back to the first Canvas on this object or its children when none is assigned.
            if (!canvas)
                canvas = GetComponentInChildren<Canvas>();

        }

        private void Update()
        {
            Camera camera = Camera.main;
            Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, camera.nearClipPlane + 0.0001f));
            Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width - 1, Screen.height - 1, camera.nearClipPlane + 0.0001f));
            Vector3 bottomRight =
                camera.ScreenToWorldPoint(new Vector3(Screen.width - 1, 0, camera.nearClipPlane + 0.0001f));

            float width = Vector3.Distance(bottomLeft, bottomRight);
            float height = Vector3.Distance(topRight, bottomRight);

            RectTransform r = canvas.GetComponent<RectTransform>();

            // Example: a view 0.2 wide and 0.1 high at that plane gives a sizeDelta of 400 by 200.
            r.sizeDelta = new Vector2(width * 2, height * 2) * 1000;

        }
        #endregion
    }
}
