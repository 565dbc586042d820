namespace Valrolia.Controllers
{
    using Valrolia.Controllers.UIData;
    using Valrolia.UI;
    using Valrolia.UI.Scenes;
    using UnityEngine.UI;
    using UnityEngine;
    using System;

    /// <summary>
    /// This class controlls the ScoreOverviewScene, build the baseline of the UI and to populate it with the UIData.<see cref="ScoreOverviewScene"/><see cref="UIDataController"/>
    /// </summary>
    public class ScoreOverviewControler : MonoBehaviour
    {
        /// <summary>The reference to the scene this class cotrolls</summary>
        private ScoreOverview scoreUI;
        /// <summary>Reference to the datacontroller</summary>
        private UIDataController dataController;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            UIController uiController = UIController.GetInstance();
            uiController.OnSceneSwitch += UiController_OnSceneSwitch;
            this.dataController = UIDataController.GetInstance();
        }

        /// <summary>unityCallback</summary>
        /// When the UIController changes the scene to be loaded.
        private void UiController_OnSceneSwitch(UIScene newScene, BaseUIScene sceneObject, Type type)
        {
            // The scene is checked only by enum, not by type. The cast below assumes that a
            // ScoreOverview switch always carries a ScoreOverview object.
            if (newScene == UIScene.ScoreOverview)
            {
                this.scoreUI = (ScoreOverview)sceneObject;
                scoreUI.ClearScene();

                scoreUI.SetOverviewButon(onOverviewClicked, string.Empty);
                // Setup runs after the overview button is set and before the reset buttons are
                // wired. Any change to this order must be checked against ScoreOverview.
                scoreUI.Setup();

                scoreUI.SetResetButton(onResetClicked, string.Empty);
                scoreUI.SetResetCancelButton(onResetCanceled, string.Empty);
                scoreUI.SetResetConfirmButton(onResetConfirmed, string.Empty);

                FillScores();

                FillPreformanceText();
            }
        }

        /// <summary>
        /// Fills the scores.
        /// </summary>
        private void FillScores()
        {
            ProgressData[] pData = this.dataController.progressData.ToArray();
            float totalScore = 0;
            int coinsTotal = 0;
            int highscore = 0;
            int tasksCompleted = 0;

            for (int i = 0; i < pData.Length; i++)
            {
                if (pData[i].completed)
                {
                    tasksCompleted++;
                }

                // The highscore is reset for each topic, so each row shows that topic's best coin
                // count across its exercise entries, while coinsTotal sums across all topics.
                highscore = 0;

                for (int j = 0; j < pData[i].Length; j++)
                {
                    coinsTotal += pData[i][j].coinsCollected;
                    highscore = pData[i][j].coinsCollected > highscore ? pData[i][j].coinsCollected : highscore;
                }

                scoreUI.AddScoreObject(pData[i].bestNormalScore, I2.Loc.LocalizationManager.GetTranslation(pData[i].topicName), highscore);
                totalScore += pData[i].bestNormalScore;
            }

            // The total score is the mean of the best scores. For example, 1.0, 0.5 and 0 give
            // 0.5. With no progress entries it is 0.
            scoreUI.SetStaticValues(pData.Length > 0 ? totalScore / pData.Length : 0, coinsTotal);

            var layoutGroups = scoreUI.GetComponentsInChildren<LayoutGroup>();

            for (int i = 0; i < layoutGroups.Length; i++)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].transform as RectTransform);
            }
            // The layout groups are rebuilt a second time. Removing the second pass may leave
            // nested groups sized wrongly.
            for (int i = 0; i < layoutGroups.Length; i++)// doubble force the layoutgroup because of bugs
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i].transform as RectTransform);
            }
        }

        /// <summary>
        /// Fills the preformance text.
        /// </summary>
        private void FillPreformanceText()
        {
            UIDataController dataController = UIDataController.GetInstance();
            ProgressData progressData;
            float preformance = 0;
            if (dataController.progressData.Count == 0)
            {
                preformance = 0.0f;
            }
            else
            {
                for (int i = 0; i < dataController.progressData.Count; i++)
                {
                    progressData = dataController.progressData[i];
                    if (progressData.unlocked && progressData.completed)
                    {
                        // Each completed, unlocked topic adds 0.25. For example, 3 completed
                        // topics give 0.75, and more than 4 are clamped to 1 below.
                        preformance += 0.25f;
                    }
                }

                // A full 1.0 is only given when every dataset has progress and each completed
                // topic has an exercise scored exactly 1.0.
                if (dataController.progressData.Count == dataController.UIDataSets.Length)
                {
                    int succes = 0;
                    for (int i = 0; i < dataController.progressData.Count; i++)
                    {
                        progressData = dataController.progressData[i];
                        if (progressData.completed && progressData.unlocked)
                        {
                            for (int j = 0; j < progressData.ExerciseScoreData.Count; j++)
                            {
                                if (progressData.ExerciseScoreData[j].ScoreNormal == 1.0f)
                                {
                                    succes++;
                                    break;
                                }
                            }
                        }
                    }
                    if (succes == dataController.UIDataSets.Length)
                    {
                        preformance = 1.0f;
                    }
                }

            }

            preformance = Mathf.Clamp01(preformance);

            PreformanceTextData.TextData text = null;

            float newMax = 0;
            for (int i = 0; i < dataController.preformanceText.scoreOverview.Length; i++)
            {
                // This picks the entry with the highest threshold not above the performance. For
                // example, thresholds 0, 0.5 and 1 with a performance of 0.75 pick 0.5. When none
                // qualifies, text stays null.
                if (preformance >= dataController.preformanceText.scoreOverview[i].thresholdValue &&
                    dataController.preformanceText.scoreOverview[i].thresholdValue >= newMax)
                {
                    text = dataController.preformanceText.scoreOverview[i];
                    newMax = dataController.preformanceText.scoreOverview[i].thresholdValue;
                }
            }

            scoreUI.SetPreformancetext(text.head, text.body);
        }

        /// <summary>
        /// Called when the Overview button is clicked.
        /// </summary>
        /// <param name="s">Id of the button. We dont use this atm cause there is only 1 button.</param>
        private void onOverviewClicked(string s)
        {
            UIController.GetInstance().SetScene(UIScene.Main);
        }

        /// <summary>
        /// Called when the Reset button is clicked.
        /// </summary>
        /// <param name="s">Id of the button. We dont use this atm cause there is only 1 button.</param>
        private void onResetClicked(string s)
        {
            scoreUI.ShowDataResetPopup(true);
        }

        /// <summary>
        /// Called when the Reset confirm button is clicked.
        /// </summary>
        /// <param name="s">Id of the button. We dont use this atm cause there is only 1 button.</param>
        private void onResetConfirmed(string s)
        {
            scoreUI.ShowDataResetPopup(false);
            // After a reset the scores and the performance text are refilled.
            this.dataController.ClearProgress();
            scoreUI.ClearScene();
            FillScores();
            FillPreformanceText();
        }

        /// <summary>
        /// Called when the Reset cancle button is clicked.
        /// </summary>
        /// <param name="s">Id of the button. We dont use this atm cause there is only 1 button.</param>
        private void onResetCanceled(string s)
        {
            scoreUI.ShowDataResetPopup(false);
        }
    }
}
