/*
 * Answer tile that shows a picture. The icon drops to half opacity while not selected. After the
 * answer is checked, a border and an overlay in the inherited correct or wrong colours mark the
 * result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.ObjectScenes.Quiz
{
    public class PictureQuizAnswer : baseQuizAnswer
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image border;

        [SerializeField]
        private Image overlay;

        protected override void Awake()
        {
            base.Awake();

            border.enabled = false;
            overlay.enabled = false;
        }

        /// <summary>
        /// The border and overlay objects are made active here, but they stay invisible because
        /// Awake disabled their Image components. IsCorrect enables those Images as needed.
        /// </summary>
        private void Start()
        {
            selected = true;
            onSelect(string.Empty);
            border.gameObject.SetActive(true);
            overlay.gameObject.SetActive(true);
        }

        public void SetContent(Action<string> action, string actionID, Sprite icon)
        {
            this.icon.sprite = icon;
            SetContent(action, actionID);
        }

        protected override void onSelect(string s)
        {
            base.onSelect(s);
            icon.color = new Color(1f, 1f, 1f, (selected) ? 1f : 0.5f);
        }

        /// <summary>
        /// With wasCorrect set, the correct tile gets a tinted overlay and every tile gets an
        /// opaque correct-coloured border. Otherwise, each wrong tile gets a wrong-coloured
        /// overlay, and a selected wrong tile also gets an opaque wrong-coloured border.
        /// </summary>
        public override void IsCorrect(bool correctAnswer, bool wasCorrect = false)
        {
            if (wasCorrect)
            {
                border.enabled = true;
                Color c = correctColor; c.a = 1f;
                border.color = c;

                if (correctAnswer)
                {
                    overlay.enabled = true;
                    overlay.color = correctColor;
                }
            }
            else
            {
                if (!correctAnswer)
                {
                    overlay.enabled = true;
                    overlay.color = wrongColor;
                    if (selected)
                    {
                        border.enabled = true;
                        Color c = wrongColor; c.a = 1f;
                        border.color = c;
                    }
                }
            }

        }
    }
}
