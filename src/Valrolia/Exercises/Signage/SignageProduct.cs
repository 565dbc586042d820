/*
 * One product on a signage shelf, with a label that SignageExercise configures and toggles. The
 * exercise injects itself, sets IsDiscountProduct, and then calls TurnOnTag or TurnOffTag.
 * CorrectPlacement and WrongPlacement forward an attempt to the exercise. StickTag reveals the
 * label after a correct label is placed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class SignageProduct : MonoBehaviour
    {
        [SerializeField] private string productID;
        [SerializeField] private float price;
        [SerializeField] private GameObject tagObject;
        [SerializeField] private Text tagObjectText;
        [SerializeField] private Text priceTag;
        [SerializeField] private Text priceBehindComma;
        [SerializeField] private Text productName;
        [SerializeField] private Image background;
        [SerializeField] private bool usedInAssignment;
        [SerializeField] private List<Texture> overwriteDiscountTexture;
        [SerializeField] private List<Text> allTextComponents;
        [SerializeField] private MeshRenderer labelRenderer = null;
        [SerializeField] private string correctMessage = string.Empty;
        [SerializeField] private string wrongMessage = string.Empty;

        /// <summary>
        /// Set by SignageExercise when it picks products for a stage. TurnOnTag reads this flag to
        /// choose the label's texture and colours.
        /// </summary>
        public bool IsDiscountProduct;

        public GameObject TagObject => tagObject;

        private SignageExercise signageExercise;

        public string ProductID => productID;
        public float Price => price;

        public string CorrectAssessmentFeedback => correctMessage;
        public string WrongAssessmentFeedback => wrongMessage;

        public bool UsedInAssignment => usedInAssignment;

        private void Start()
        {
            productName.text = productID;
        }

        /// <summary>
        /// Must run before CorrectPlacement or WrongPlacement, because both call the stored
        /// exercise.
        /// </summary>
        public void InjectExerciseLink(SignageExercise _ex)
        {
            signageExercise = _ex;
            tagObjectText.text = productID;
        }

        /// <summary>
        /// Reports this product to the exercise as correctly placed. The exercise still rejects it
        /// if this is not the active product.
        /// </summary>
        public void CorrectPlacement()
        {
            signageExercise.SelectedProduct(this, true);
        }

        public void WrongPlacement()
        {
            signageExercise.SelectedProduct(this, false);
        }

        /// <summary>
        /// Only reactivates the tag. It does not refresh the texture or price the way TurnOnTag
        /// does.
        /// </summary>
        public void StickTag()
        {
            tagObject.SetActive(true);
        }

        public void TurnOffTag()
        {
            tagObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes the whole label each time it is shown. This picks up discount flags that
        /// changed since the last stage. The texture list needs two entries: index 0 for normal,
        /// index 1 for discount.
        /// </summary>
        public void TurnOnTag()
        {
            tagObject.SetActive(true);
            labelRenderer.material.mainTexture = IsDiscountProduct ? overwriteDiscountTexture[1] : overwriteDiscountTexture[0];
            foreach (var text in allTextComponents)
            {
                text.color = IsDiscountProduct ? Color.white : Color.black;
            }
            // The whole part of the price, for example 3 for 3.99.
            priceTag.text = Mathf.FloorToInt(price).ToString();
            // The cents are rounded and shown with two digits, for example 1.05 shows 05.
            priceBehindComma.text = Mathf.RoundToInt(100 * (price - Mathf.Floor(price))).ToString("00");
        }
    }
}
