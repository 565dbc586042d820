/*
 * Score row with a star bar, a title and a coin count. The star bar's width shows the score in
 * fifths of its full width, and Remove detaches and destroys the row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.ObjectScenes.ScoreOverview
{
    public class ScoreElement : BaseUISceneObject
    {
        [SerializeField]
        private RectTransform stars;

        private Vector2 originalStarSize;

        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI coinDisplay;


        public void SetContent(float starValue, string title, int coins)
        {
            // The full width is read once, on the first call, so later calls scale from it rather
            // than from an already shrunk bar.
            if (originalStarSize == Vector2.zero)
            {
                originalStarSize = stars.sizeDelta;
            }
            if (stars)
            {
                // With starValue 0.65: 0.65 × 5 = 3.25, rounded to 3, and 3 / 5 gives 60% of the
                // full width.
                stars.sizeDelta = new Vector2(originalStarSize.x * Mathf.Round(Mathf.Clamp01(starValue) * 5) / 5, originalStarSize.y);
            }

            if (titleText)
            {
                titleText.text = title;
            }
            if (coinDisplay)
            {
                // 12345 is shown as "12,345" whatever the device culture.
                coinDisplay.text = coins.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public override void Remove()
        {
            // Destroy is deferred to the end of the frame. Reparenting first takes the row out of
            // its list's layout immediately.
            transform.SetParent(transform.parent.parent);
            Destroy(gameObject);
        }
    }
}
