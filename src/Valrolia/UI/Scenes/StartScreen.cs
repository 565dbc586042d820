/*
 * Shows a start screen that runs a stored action on a button click. Once its image fader finishes,
 * it re-anchors itself and slides up out of view, then destroys itself and its parent.
 */
namespace Valrolia.UI.Scenes
{
    using System;
    using UnityEngine;
    using System.Collections;
    using BaseElements;

    public class StartScreen : BaseUIScene
    {

        [SerializeField]
        private BaseButton button;

        [SerializeField]
        private ImageFader imageFader;

        private RectTransform r;

        private Action<string> action;

        /// <summary>
        /// Keeps the action that the start button runs.
        /// </summary>
        public void Setup(Action<string> action)
        {
            this.action = action;
        }

        /// <summary>
        /// The button's click animation is off, and a click runs the action and destroys the screen
        /// at once.
        /// </summary>
        public void Start()
        {
            r = (RectTransform)transform;
            button.OnClicked += Button_OnClicked;
            button.animationsEnabled = false;
        }
        private void Button_OnClicked(string obj)
        {
            action?.Invoke(obj);
            Destroy(gameObject);
        }


        public void Update()
        {
            // Turning the fader off makes this block run only once, since the check needs the
            // fader still enabled.
            if(imageFader.IsDone && imageFader.enabled)
            {
                imageFader.enabled = false;
                Vector2 start = new Vector2(r.rect.width, r.rect.height);

                // With the anchor at the parent's top centre and the pivot on the bottom edge, a y
                // of minus the height puts the screen's top on that edge; moving y to 0 lifts the
                // screen above it.
                r.anchorMax = new Vector2(0.5f, 1f);
                r.anchorMin = new Vector2(0.5f, 1f);
                r.pivot = new Vector2(0.5f, 0f);
                r.anchoredPosition = new Vector2(0, -start.y);
                r.sizeDelta = start;

                this.StartCoroutine(AnimationScreen());
            }

        }

        private IEnumerator AnimationScreen()
        {
            yield return new WaitForSeconds(1.5f);
            float moveSpeed = 0f;
            while(r.anchoredPosition.y < -0.1f)
            {
                if(moveSpeed < 20)
                {
                    // Speed grows by about 13.3 per second and caps at 20, reached after 1.5 s;
                    // each frame lerps by deltaTime times speed, e.g. a factor of 1/3 at 60 fps at
                    // full speed.
                    moveSpeed += 13.333333f * Time.deltaTime;
                }
                else
                {
                    moveSpeed = 20;
                }
                r.anchoredPosition = Vector2.Lerp(r.anchoredPosition, Vector2.zero, Time.deltaTime * moveSpeed);
                yield return new WaitForEndOfFrame();
            }
           
            Destroy(this.gameObject);
            Destroy(this.transform.parent.gameObject);

        }
    }
}
