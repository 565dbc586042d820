/*
 * Runs the presentation exercise. Items start in their correct state, and each Prepare switches a
 * random subset of them to a wrong state. Clicks reach SelectPresentationItem through EventTrigger
 * entries added in Awake: finding a wrong item awards points and restores it, while clicking a
 * correct item costs points. When ErrorsRemaining reaches zero the exercise stops, and OnEnd adds
 * time and interruption bonuses and maps the score to a progress value saved to the progress data.
 */
using UnityEngine;
using Valrolia.Exercises.VR;
using System.Linq;
using Valrolia.Controllers.UIData;
using Valrolia.Controllers;

namespace Valrolia.Exercises.Presentation
{
    public class PresentationExercise : BaseExercise
    {
        [Header("Presentation game settings")]
        [SerializeField]
        private int errors;

        [Header("Presentation scores")]
        [SerializeField]
        private int scoreAward;
        [SerializeField]
        private int scorePenalty;

        public int TotalErrors
        {
            get
            {
                return errors;
            }
        }
        public int ErrorsRemaining { get; private set; }
        private PresentationItem[] items;

        private void Awake()
        {
            // Items are collected once. Each click entry goes on an EventTrigger on the item's own
            // object, which must exist.
            items = FindObjectsOfType<PresentationItem>();

            foreach (PresentationItem item in items)
            {
                item.SetState(true);
                var clickEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
                clickEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick;
                clickEntry.callback.AddListener((e) => { SelectPresentationItem(item); });

                item.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(clickEntry);
            }
        }
        protected override void Prepare()
        {
            foreach (PresentationItem item in items)
            {
                item.gameObject.SetActive(true);
                item.SetState(true);
            }

            ErrorsRemaining = 0;

            // Ordering randomly and then calling Take picks distinct items. ErrorsRemaining counts
            // the items actually switched, so with 4 items and errors set to 6 it becomes 4.
            foreach(PresentationItem item in items.OrderBy(i =>Random.value).Take(errors))
            {
                item.SetState(false);
                ErrorsRemaining++;
            }
        }

        protected override void OnStart()
        {
            foreach (PresentationItem item in items)
            {
                item.enabled = true;
            }
        }

        protected override void OnPause(bool paused)
        {
            foreach (PresentationItem item in items)
            {
                // Toggles the EventTriggers in each item's children, so clicks are ignored while
                // paused.
                item.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>().enabled = !paused;
            }
        }

        protected override void OnEnd()
        {
            foreach (PresentationItem item in items)
            {
                item.enabled = false;
            }
            // The cast applies to TimeLeft before the multiplication: with 12.7 seconds left and a
            // multiplier of 10, this adds 120.
            AddPoints((int)TimeLeft * timeScoreMultiplier);
            AddPoints(RemainingInterruptions * HelpCustomerCorrectReward);

            float progress = 0;

            // Each later check that passes overrides the earlier value. With errors 10, scoreAward
            // 100 and 2 interruptions: 0.6 needs 250 points and at most 3 errors left, 0.8 needs
            // 1000 and at most 1, and 1.0 needs 2000 and none.
            if (CurrentScore >= 1)
            {
                progress = 0.2f;
            }
            if (CurrentScore >= 200)
            {
                progress = 0.4f;
            }
            if (CurrentScore >= errors * 0.25f * scoreAward && ErrorsRemaining <= 3)
            {
                progress = 0.6f;
            }
            if (CurrentScore >= errors / 2f * scoreAward + (NumberOfInterruptions / 2f) * 500f && ErrorsRemaining <= 1)
            {
                progress = 0.8f;
            }
            if (CurrentScore >= errors * scoreAward + NumberOfInterruptions * 500  && ErrorsRemaining <= 0)
            {
                progress = 1;
            }

            UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Add(new ProgressData.QuizSaveAbleState(progress, CurrentScore, CurrentScore));
            ProgressData progressData = UIDataController.GetInstance().currentProgressData;
            // completed depends on bestNormalScore, not directly on the entry just added.
            progressData.completed = progressData.bestNormalScore >= UIDataController.GetInstance().currentDataSet.thresholdValue;
        }

        private void SelectPresentationItem(PresentationItem item)
        {
            if(Running && !Paused)
            {
                // A correct item means the trainee clicked something that was not an error.
                if(item.CurrentState.correct) // Nope, try again!
                {   
                    Player.Instance.PlayerUI.AddMessage(item.CurrentState.feedback);

                    ExerciseController.Instance.ActiveExercise.AddPoints(scorePenalty);

                    Player.Instance.GetComponentInChildren<AudioSource>().PlayOneShot(FailureClip);

                }else // Yeah, continue!
                {
                    Player.Instance.PlayerUI.AddMessage(item.CurrentState.feedback);
                    ExerciseController.Instance.ActiveExercise.AddPoints(scoreAward);
                    item.SetState(true);
                    Instantiate(RewardPrefab, item.transform);

                    Player.Instance.GetComponentInChildren<AudioSource>().PlayOneShot(SuccessClip);

                    // Reaching zero ends the exercise, which leads to OnEnd.
                    ErrorsRemaining--;
                    if (ErrorsRemaining <= 0)
                    {
                        StopExercise();
                    }
                }
            }
        }
    }
}
