/*
 * Shows the signage exercise's current product ID through the Display base, which writes it into
 * the child Text every frame. Discount products get white text on a red image, and others get
 * black text on white. Once no active product remains, the text is empty.
 */
using Valrolia.Exercises.VR;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class SignageDisplay : Display
    {
        private SignageExercise exercise;

        private Text text;


        private Image image;

        /// <summary>
        /// Runs from the base class's Awake, so the exercise and the UI components are found before
        /// the first Update.
        /// </summary>
        protected override void Init()
        {
            exercise = FindObjectOfType<SignageExercise>();
            text = GetComponentInChildren<Text>();
            image = GetComponentInChildren<Image>();
        }

        protected override string GetDisplayText()
        {
            if (exercise.ActiveProduct != null)
            {
                text.color = exercise.ActiveProduct.IsDiscountProduct ? Color.white : Color.black;
                image.color = exercise.ActiveProduct.IsDiscountProduct ? Color.red : Color.white;
                return exercise.ActiveProduct.ProductID;
            }

            return string.Empty;
        }
    }
}
