/*
 * Answer row showing text and a radio mark. The mark follows the inherited selected flag.
 * IsCorrect tints the inherited targets with the outcome colour.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.ObjectScenes.Quiz
{
    public class TextQuizAnswer : baseQuizAnswer
    {
        [SerializeField]
        private TextMeshProUGUI text;

        [SerializeField]
        private Image RadioOn;
        [SerializeField]
        private Image RadioOff;

        public void SetContent(Action<string> action, string actionID, string answerText)
        {
            text.text = answerText;
            SetContent(action, actionID);
            // The row starts deselected, after the base SetContent has run.
            selected = false;
            RadioOn.enabled = selected;
        }

        protected override void onSelect(string s)
        {
            base.onSelect(s);
            RadioOn.enabled = selected;
        }

        public override void IsCorrect(bool correctAnswer, bool wasCorrect = false)
        {
            Color completeColor = Color.white;
            if (wasCorrect)
            {
                completeColor = correctAnswer ? correctColor : wrongColor;
            }
            else
            {
                completeColor = correctAnswer ? Color.white : wrongColor;
            }
            // White means no change. Correct answers are recoloured only when wasCorrect is set,
            // while wrong answers are always tinted wrongColor.
            if (completeColor != Color.white)
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i].color = completeColor;
                }
        }
    }
}
