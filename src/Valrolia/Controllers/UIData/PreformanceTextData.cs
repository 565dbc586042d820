/*
 * Holds the localized texts for the performance screen and picks the text entry that matches a
 * normalized score. The float indexer clamps the score to 0..1, then scans every entry and keeps
 * the one with the highest threshold that the score still reaches.
 */
using I2.Loc;
using System;
using UnityEngine;

namespace Valrolia.Controllers.UIData
{
    [Serializable]
    public class PreformanceTextData
    {
        [Space(10)]
        public TextData[] texts;
        [Space(10)]
        public TextData[] scoreOverview;

        public LocalizedString nextExerciseButtonText = new LocalizedString("Next Exercise");
        [Space(10)]
        public LocalizedString repeatExersiceButtonText = new LocalizedString("Repeat Exercise");
        [Space(10)]
        public LocalizedString finalExersiceText = new LocalizedString("To Scoreview");

        public TextData this[int index]
        {
            get => texts[index];
            set => texts[index] = value;
        }
        /// <summary>
        /// Example: thresholds 0, 0.5 and 0.8 with a score of 0.6 give the 0.5 entry, and a score
        /// of 1.4 is clamped to 1 and gives the 0.8 entry. Because of the &gt;= test, a later entry
        /// with an equal threshold replaces an earlier one. If no threshold is at or below the
        /// score, the result is null.
        /// </summary>
        public TextData this[float value]
        {
            get
            {
                value = Mathf.Clamp01(value);
                TextData currentData = null;
                float fittingThreshhold = 0;
                for (int i = 0; i < texts.Length; i++)
                {
                    if (value >= texts[i].thresholdValue && texts[i].thresholdValue >= fittingThreshhold)
                    {
                        currentData = texts[i];
                        fittingThreshhold = texts[i].thresholdValue;
                    }
                }
                return currentData;
            }
        }

        [Serializable]
        public class TextData
        {
            public LocalizedString head;
            public LocalizedString body;
            [Space(10)]
            [Tooltip("minimum Normalized score needed to get this text")]
            [Range(0, 1)]
            public float thresholdValue;
        }

    }
}
