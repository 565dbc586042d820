/*
 * Shows presentation progress as errors found over total errors, read from the first
 * PresentationExercise found in Init. With 5 total and 2 remaining, it shows "3/5".
 */
using UnityEngine;
using Valrolia.Exercises.VR;
using Valrolia.Exercises.Presentation;

namespace Assets.Scripts.Exercises.Presentation
{
    public class PresentationDisplay : Display
    {
        private PresentationExercise exercise;

        protected override void Init()
        {
            exercise = FindObjectOfType<PresentationExercise>();
        }

        protected override string GetDisplayText()
        {
            return string.Format("{0}/{1}", (exercise.TotalErrors - exercise.ErrorsRemaining), exercise.TotalErrors);
        }
    }
}
