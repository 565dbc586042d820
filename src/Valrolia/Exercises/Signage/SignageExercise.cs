/*
 * Runs the signage exercise as a sequence of stages. Each stage shows only its own objects, moves
 * the player there, adds time, and picks MissingTags random products from those marked
 * UsedInAssignment. The first AmountOfDiscounts picks are marked as discounts, and all picks have
 * their tags hidden. Products report each labelling attempt through SelectedProduct, which scores
 * it, fires a sticker, and after the last pick moves on to the next stage. ActiveProduct is the
 * shared state that the displays read. Going past the last stage stops the exercise, and OnEnd
 * then turns the score into a progress percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using JetBrains.Annotations;
using Valrolia.Controllers;
using Valrolia.Controllers.UIData;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Valrolia.Exercises.Signage
{
    public class SignageExercise : BaseExercise
    {
        [SerializeField, Header("Signage scores")]
        private int scoreAward;

        [SerializeField] private int scorePenalty;

        [SerializeField] private List<SignageStage> stages;
        [SerializeField] private GameObject stickerGunPrefab;

        [SerializeField] private LocalizedString canLookAroundMessage;
        
        [SerializeField, Header("Assesment Feedback"), Tooltip("Default feedback to send to the users, can be overwritten for individual products by filling in the feedback on those products themselves")]
        private SignageAssesmentFeedback signageAssesmentFeedback;

        private SignageStage currentStage;
        private SignageProduct[] products;
        private List<SignageProduct> productsToLabel = new List<SignageProduct>();
        /// <summary>
        /// Null when activeProductIndex has run past the list. Displays read this every frame.
        /// </summary>
        public SignageProduct ActiveProduct => productsToLabel.Count > activeProductIndex ? productsToLabel[activeProductIndex] : null;

        private int activeProductIndex;
        private int currentStageIndex;

        /// <summary>
        /// All stages start hidden; PrepareNewStage later activates only the current one.
        /// </summary>
        private void Awake()
        {
            foreach (var _stage in stages)
            {
                _stage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Starts at the first stage. PrepareNewStage does the rest of the setup, including
        /// resetting activeProductIndex.
        /// </summary>
        protected override void Prepare()
        {
            currentStageIndex = 0;
            currentStage = stages[currentStageIndex];
            VR.Player.Instance.MoveToPosition(currentStage.LinkedMovementPoint);
            PrepareNewStage();
        }

        protected override void OnStart()
        {
            
        }

        protected override void OnPause(bool paused)
        {
        }

        /// <summary>
        /// Bonuses for the remaining time and the remaining interruptions are added before the
        /// tiers are checked. currentStage is left unchanged when play runs past the final stage,
        /// so reaching the last stage and finishing it are both covered by the checks below. For
        /// example, a score of 3600 on the last stage gives 0.8, but only 0.4 on an earlier stage.
        /// </summary>
        protected override void OnEnd()
        {
            AddPoints((int) TimeLeft * timeScoreMultiplier);
            AddPoints(RemainingInterruptions * HelpCustomerCorrectReward );
            
            var percentage = 0f;
            if(CurrentScore >= 1) percentage = 0.2f;
            if(CurrentScore >= 400) percentage = 0.4f;
            if (CurrentScore >= 400 && currentStage == stages[stages.Count-1]) percentage = 0.6f; 
            if (CurrentScore >= 3500 && currentStage == stages[stages.Count-1]) percentage = 0.8f; 
            if (CurrentScore >= 4400 && currentStage == stages[stages.Count-1])
            {
                percentage = 1f;
                // This bonus is added before CurrentScore is read into the saved state below.
                AddPoints(500);
            }
            
            UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Add(new ProgressData.QuizSaveAbleState(percentage,CurrentScore,CurrentScore));
            var dataSet = UIDataController.GetInstance().currentDataSet;
            var progress = UIDataController.GetInstance().currentProgressData;
            // Completion comes from the stored best normal score compared with the data set's
            // threshold, not directly from this run's score.
            progress.completed = (progress.bestNormalScore >= dataSet.thresholdValue);
        }

        private void PrepareNewStage()
        {
            // An index inside the list sets up that stage. An index past the end means every stage
            // is done, so the exercise stops.
            if (stages.Count > currentStageIndex)
            {
                for (int i = 0; i < stages.Count; i++)
                {
                    stages[i].gameObject.SetActive(i == currentStageIndex);
                }

                currentStage = stages[currentStageIndex];
                activeProductIndex = 0;
                UnmaskTime(currentStage.SecondsAdded);

                // Passing true includes inactive children, so products on objects that are
                // currently hidden are still found.
                products = currentStage.GetComponentsInChildren<SignageProduct>(true);
                // Discounts of an earlier run are cleared, so only this run's picks are discounts.
                foreach (var _product in products) _product.IsDiscountProduct = false;
                // Picks are drawn from this list. For example, with MissingTags 3 and
                // AmountOfDiscounts 1, the first product drawn becomes the discount and the other
                // two do not.
                var usedInAssignment = products.Where(o => o.UsedInAssignment).ToList();

                productsToLabel = new List<SignageProduct>();
                var amountOfDiscountsAdded = 0;
                for (int i = 0; i < currentStage.MissingTags; i++)
                {
                    var currentProduct = usedInAssignment.RemoveRandom();

                    if (amountOfDiscountsAdded < currentStage.AmountOfDiscounts)
                    {
                        currentProduct.IsDiscountProduct = true;
                        amountOfDiscountsAdded++;
                    }

                    productsToLabel.Add(currentProduct);
                }

                // TurnOnTag styles each label by IsDiscountProduct, so this loop must run after
                // the discount flags are set above.
                foreach (var _product in products)
                {
                    _product.InjectExerciseLink(this);
                    _product.TurnOnTag();
                }

                // This must follow the loop above, which just turned every tag on. Only the
                // products the player must label end up without a tag.
                foreach (var _product in productsToLabel)
                {
                    _product.TurnOffTag();
                }

                VR.Player.Instance.MoveToPosition(currentStage.LinkedMovementPoint);
                if (stages.Count - 1 == currentStageIndex)
                {
                    // Only the last stage shows this message, 15 seconds after setup. Invoke looks
                    // the method up by its name string, so renaming the method breaks this call.
                    Invoke("fireLookBehindYouMessage", 15f);
                }
            }
            else
            {
                StopExercise();
                Debug.Log("Exercise 2 FINISHED!!");
            }
        }

        /// <summary>
        /// Attempts are ignored unless the exercise is running and not paused. Only the active
        /// product, reported as correct, counts as a success; everything else is a miss.
        /// </summary>
        public void SelectedProduct(SignageProduct _product, bool _correct)
        {
            if (Running && !Paused)
            {
                if (ActiveProduct.Equals(_product) && _correct)
                {
                    var feedback = string.IsNullOrEmpty(_product.CorrectAssessmentFeedback) ? signageAssesmentFeedback.FeedbackOnCorrect : _product.CorrectAssessmentFeedback;
                    VR.Player.Instance.PlayerUI.AddMessage(feedback);
                    VR.Player.Instance.PlayOneShot(SuccessClip);
                    // The reward effect is parented to the labelled product's tag.
                    Instantiate(RewardPrefab, ActiveProduct.TagObject.transform);
                    AddPoints(scoreAward);

                    var sticker = Instantiate(stickerGunPrefab, Camera.main.transform.position,
                        Camera.main.transform.rotation);
                    sticker.GetComponent<StickerGun>().SetTarget(_product);
                    _product.StickTag();

                    // Products must be labelled in list order. After the last one, the stage index
                    // advances and the next stage is set up, or the exercise stops.
                    activeProductIndex++;

                    if (activeProductIndex >= productsToLabel.Count)
                    {
                        currentStageIndex++;
                        PrepareNewStage();
                    }
                }
                else
                {
                    string feedback;
                    // The right product placed wrongly can use its own wrong-placement text.
                    // Picking a different product always uses the shared wrong-product feedback.
                    if (ActiveProduct.Equals(_product))
                    {
                        feedback = string.IsNullOrEmpty(_product.WrongAssessmentFeedback) ? signageAssesmentFeedback.FeedbackOnWrongPlacement : _product.WrongAssessmentFeedback;
                    }
                    else //wrong products
                    {
                        feedback = signageAssesmentFeedback.FeedbackWrongProduct;
                    }

                    RaycastHit hit;
                    // Ray from the view centre up to 500 units. The missed sticker flies to where
                    // the player looked, or to the picked product when the ray hits nothing, and
                    // then falls.
                    if (!Physics.Raycast(Camera.main.transform.position, Camera.main.transform.TransformDirection(Vector3.forward), out hit, 500))
                    {
                        hit.point = _product.transform.position;
                    }

                    var sticker = Instantiate(stickerGunPrefab, Camera.main.transform.position,
                        Camera.main.transform.rotation);
                    // On a miss, the sticker shows the product that should have been labelled, not
                    // the one the player picked.
                    sticker.GetComponent<StickerGun>().SetTarget(_product, hit.point, ActiveProduct);

                    VR.Player.Instance.PlayerUI.AddMessage(feedback);
                    VR.Player.Instance.PlayOneShot(FailureClip);
                    // scorePenalty is added as it stands, so its sign decides whether a miss
                    // lowers the score.
                    AddPoints(scorePenalty);
                }
            }
        }

        /// <summary>
        /// Called by name through Invoke in PrepareNewStage.
        /// </summary>
        private void fireLookBehindYouMessage()
        {
            VR.Player.Instance.PlayerUI.AddMessage(canLookAroundMessage);
        }
    }

    /// <summary>
    /// Default feedback lists. Each property calls RandomItem on every read, so repeated feedback
    /// can vary from one attempt to the next.
    /// </summary>
    [System.Serializable]
    public class SignageAssesmentFeedback
    {
        [SerializeField] public List<LocalizedString> m_feedbackOnCorrect;

        [SerializeField, Space(15)] public List<LocalizedString>  m_feedbackOnWrong;

        [SerializeField, Space(15)] public List<LocalizedString>  m_feedbackOnWrongPlacement;

        public string FeedbackOnCorrect => m_feedbackOnCorrect.RandomItem();

        public string FeedbackWrongProduct => m_feedbackOnWrong.RandomItem();

        public string FeedbackOnWrongPlacement => m_feedbackOnWrongPlacement.RandomItem();
    }
}
