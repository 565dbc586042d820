using UnityEngine;

namespace Valrolia.Exercises.VR
{
    /// <summary>
    /// class handles the score
    /// </summary>
    /// <seealso cref="Valrolia.Exercises.VR.Display" />
    public class ScoreDisplay : Display
    {
        protected override string GetDisplayText()
        {
            // Reads the live score every refresh; this requires an active exercise.
            return ExerciseController.Instance.ActiveExercise.CurrentScore.ToString();
        }
    }
}
