/*
 * Mirrors the exercise's active product onto a world label every frame. It shows the name, the
 * whole price, and the cents, and switches the label texture and text colour for discounts. When
 * there is no active product, the label keeps whatever it last showed.
 */
using System.Collections.Generic;
using Valrolia.Exercises.VR;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class SignageNewDisplay : MonoBehaviour
    {
        private SignageExercise exercise;
        
        [SerializeField] private Text name;
        [SerializeField] private Text price;
        [SerializeField] private Text priceBehindComma;
        [SerializeField] private List<Texture> overwriteDiscountTexture;

        [SerializeField] private List<Text> allTextComponents;
        [SerializeField] private MeshRenderer labelRenderer = null;


        private void Start()
        {
            // Start runs before the first Update, so exercise is set before Update reads it.
            exercise = FindObjectOfType<SignageExercise>();
        }

        private void Update()
        {
            if (exercise.ActiveProduct != null)
            {
                name.text = exercise.ActiveProduct.ProductID;
                price.text = Mathf.FloorToInt(exercise.ActiveProduct.Price).ToString();
                // Cents are rounded and shown with two digits. For example, 2.5 shows 2 and 50,
                // while 2.05 shows 2 and 05.
                priceBehindComma.text = Mathf.RoundToInt(100 * (exercise.ActiveProduct.Price - Mathf.Floor(exercise.ActiveProduct.Price))).ToString("00");

                // Index 1 is the discount texture and index 0 is the normal one, so the list needs
                // at least two entries.
                labelRenderer.material.mainTexture = exercise.ActiveProduct.IsDiscountProduct ? overwriteDiscountTexture[1] : overwriteDiscountTexture[0];
                foreach (var text in allTextComponents)
                {
                    text.color = exercise.ActiveProduct.IsDiscountProduct ? Color.white : Color.black;
                }
            }
        }
    }
}
