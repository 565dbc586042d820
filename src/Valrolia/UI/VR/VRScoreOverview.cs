/*
 * Shows the latest quiz attempt of the current progress data in a ScoreElement and passes button
 * clicks on to the public onNext and onRepeat delegates.
 */
using Valrolia.UI.ObjectScenes.ScoreOverview;
using System;
using Valrolia.Controllers;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Valrolia.UI.VR
{
    public class VRScoreOverview : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        private ScoreElement score;

        [SerializeField]
        private Button next, repeat;

        public Action onNext, onRepeat;
        #endregion



        /// <summary>
        /// Update the score fields
        /// </summary>
        public void setScore()
        {
            UIDataController dataController = UIDataController.GetInstance();

            Controllers.UIData.ProgressData progressData = dataController.currentProgressData;


            // Reads the last stored attempt; an empty ExerciseScoreData list makes the index -1
            // and the indexer throws.
            Controllers.UIData.ProgressData.QuizSaveAbleState lastAttempt = progressData.ExerciseScoreData[progressData.ExerciseScoreData.Count-1];

            // topicName is used as a localization key, not shown directly.
            score.SetContent(lastAttempt.ScoreNormal, LocalizationManager.GetTranslation(progressData.topicName), lastAttempt.coinsCollected);


            if (progressData.completed)
            {
                // Only ever set to true here, so once a completed topic enables Next it stays
                // enabled through later calls.
                next.interactable = true;
            }
        }
       

        private void Awake()
        {

        }
        /// <summary>
        /// Repeat button clicked
        /// </summary>
        public void Repeat_onClick()
        {
            onRepeat?.Invoke();
        }
        /// <summary>
        /// Next button clicked
        /// </summary>
        public void Next_onClick()
        {
            onNext?.Invoke();
        }
    }
}
