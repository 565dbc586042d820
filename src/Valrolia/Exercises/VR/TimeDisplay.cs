/*
 * Shows the active exercise's remaining seconds as minutes, seconds and hundredths.
 */
using System;
using UnityEngine;

namespace Valrolia.Exercises.VR
{
    /// <summary>
    /// Class handles time display
    /// </summary>
    /// <seealso cref="Valrolia.Exercises.VR.Display" />
    public class TimeDisplay : Display
    {
        protected override string GetDisplayText()
        {
            var timeLeft = ExerciseController.Instance.ActiveExercise.TimeLeft;
            // For example, 75.5 seconds formats as 01:15:50; the backslashes escape the colons.
            return TimeSpan.FromSeconds(timeLeft).ToString(@"mm\:ss\:ff");
        }
    }
}
