using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.BaseElements
{
    /// <summary>
    /// script fading an object over time to avoid abrupt cutting-ins at the beginning.
    /// </summary>
    public class ImageFader : MonoBehaviour
    {
        private float timer;                        //Timer variable

        public bool IsDone { get; private set; }    //Completion check

        [SerializeField]
        private float duration = 1;                 // Animation duration

        [SerializeField]
        private Image image;                        // Target image to fade

        private Color originalColor;                // Past color


        private void Start()
        {
            // Starts fully opaque and fades to transparent over duration.
            timer = duration;                       // Set timer at duration
            originalColor = image.color;            // Save past color
        }

        private void Update()
        {
            if (!IsDone)                            // If animation is not complete
            {
                Color color = originalColor;        // create new color
                // duration must be above zero or alpha becomes NaN or infinite.
                color.a = timer / duration;         // assign alpafade

                image.color = color;                // assign color

                timer -= Time.deltaTime;            // subtract time
                timer = (timer < 0) ? 0 : timer;
            }

            // IsDone follows the drawn alpha, so the alpha-0 frame is drawn before it reports
            // done.
            IsDone = (image.color.a <= 0);
        }
    }
}
