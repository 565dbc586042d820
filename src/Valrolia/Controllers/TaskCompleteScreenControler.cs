/*
 * Shows the result screen after a quiz. It keeps the dataset and progress last passed by
 * OnDataSetSelected, and when the TaskComplete scene opens it rounds the last exercise entry's
 * score, looks up the matching performance text and fills the screen. It unlocks the next topic
 * when the best score reaches the dataset's threshold. Next either opens the following topic's
 * quiz or, on the last topic, the score overview; repeat returns to the main menu.
 */
namespace Valrolia.Controllers
{
    using Valrolia.Controllers.UIData;
    using Valrolia.UI;
    using Valrolia.UI.Scenes;

    using I2.Loc;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Globalization;

    public class TaskCompleteScreenControler : MonoBehaviour
    {
        #region values
        /// <summary>
        /// Set only while the TaskComplete scene is open and null otherwise.
        /// </summary>
        private TaskCompleteScreen CompletionUI;

        private UIDataSet uiDataSet;
        private ProgressData progressData;

        private string topic;
        private string preformanceHeader;
        private string preformanceSubText;

        private string nextButtonText;
        private string repeatButtonText;

        /// <summary>
        /// Filled only through SetAction.
        /// </summary>
        private event System.Action<string> onNextPressed;
        private event System.Action<string> onRepeatPressed;
        #endregion values


        #region unityCallbacks
        private void Awake()
        {
            UIController uiController = UIController.GetInstance();
            uiController.OnSceneSwitch += UiController_OnSceneSwitch;

            UIDataController.GetInstance().OnDataSetSelected += this.TaskCompleteScreenControler_OnDataSetSelected;
        }

        private void TaskCompleteScreenControler_OnDataSetSelected(UIDataSet uiDataSet, ProgressData progressData)
        {
            this.uiDataSet = uiDataSet;
            this.progressData = progressData;
        }

        private void UiController_OnSceneSwitch(UIScene newScene, BaseUIScene sceneObject, System.Type type)
        {
            if (newScene == UIScene.TaskComplete && type == typeof(TaskCompleteScreen))
            {
                this.enabled = true;
                UIDataController dataController = UIDataController.GetInstance();

                // Score of the last exercise entry, a value that QuizController writes as a share
                // from 0 to 1.
                float finalScore = this.progressData[this.progressData.Length - 1].ScoreNormal;
                // Rounded to the nearest fifth: 0.53 * 5 = 2.65, which rounds to 3 and gives 0.6.
                float roundedScore = Mathf.Round(finalScore * 5f) / 5f;
                // Scores above zero that round down to zero are raised to 0.2, so 0.05 (0.25,
                // rounding to 0) still gets the lowest nonzero text.
                roundedScore = (roundedScore == 0 && finalScore > 0) ? 0.20f : roundedScore;
                PreformanceTextData.TextData preformanceData = dataController.preformanceText[roundedScore];
                PreformanceTextData preformanceText = dataController.preformanceText;

                // Without a matching entry, header and body keep the values from an earlier screen
                // or SetText.
                if (preformanceData != null)
                {
                    this.preformanceHeader = preformanceData.head;
                    this.preformanceSubText = preformanceData.body;
                }

                // The last topic is found by comparing terms of the final dataset and the current
                // one.
                bool isLast = dataController.UIDataSets[dataController.UIDataSets.Length - 1].topicName.mTerm == dataController.currentDataSet.topicName.mTerm;

                this.CompletionUI = (TaskCompleteScreen)sceneObject;
                // Coins are shown with group separators in invariant culture, 12345 as "12,345".
                // The next button's id is "last" or empty, and onNext branches on it.
                this.CompletionUI.Setup(
                    this.uiDataSet.topicName,
                    this.preformanceHeader,
                    this.preformanceSubText,
                    dataController.currentProgressData[dataController.currentProgressData.Length - 1].coinsHighscore.ToString("N0", CultureInfo.InvariantCulture),
                    (isLast ? preformanceText.finalExersiceText : preformanceText.nextExerciseButtonText),
                    preformanceText.repeatExersiceButtonText,
                    onNext,
                    (isLast ? "last" : string.Empty),
                    onRepeat,
                    string.Empty);
                this.CompletionUI.SetStars(this.progressData[this.progressData.Length - 1].ScoreNormal);
                // The same threshold test enables the next button and triggers the unlock, so the
                // two always agree.
                this.CompletionUI.SetNextExerciseButton((progressData.bestNormalScore >= this.uiDataSet.thresholdValue));
                if (progressData.bestNormalScore >= this.uiDataSet.thresholdValue)
                {
                    UnlockNext();
                }
            }
            else
            {
                this.CompletionUI = null;
                this.enabled = false;
            }
        }
        #endregion unityCallbacks

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="topic">The topic.</param>
        /// <param name="performanceHeader">The performance header.</param>
        /// <param name="performanceSubText">The performance sub text.</param>
        /// <param name="nextButtonText">The next button text.</param>
        /// <param name="repeatButtonText">The repeat button text.</param>
        #region behaviour
        public void SetText(string topic, string performanceHeader, string performanceSubText, string nextButtonText, string repeatButtonText)
        {
            this.topic = topic;
            this.preformanceSubText = performanceSubText;
            this.preformanceHeader = performanceHeader;
            this.nextButtonText = nextButtonText;
            this.repeatButtonText = repeatButtonText;
        }

        /// <summary>
        /// Sets the action.
        /// </summary>
        /// <param name="actionNext">The action next.</param>
        /// <param name="actionRepeat">The action repeat.</param>
        /// <param name="clear">if set to <c>true</c> [clear].</param>
        public void SetAction(System.Action<string> actionNext, System.Action<string> actionRepeat, bool clear = false)
        {
            // Without clear, handlers add to those already attached.
            if (clear)
            {
                this.onNextPressed = null;
                this.onRepeatPressed = null;
            }
            this.onNextPressed += actionNext;
            this.onRepeatPressed += actionRepeat;
        }

        private void onNext(string s)
        {
            // An empty id moves on to the next topic's quiz; if the topic is not found or is the
            // last one, nothing happens. The "last" id opens the score overview.
            if (s == string.Empty)
            {
                UIDataSet[] dataSets = UIDataController.GetInstance().UIDataSets;
                int current = -1;
                for (int i = 0; i < dataSets.Length; i++)
                {
                    if (dataSets[i].topicName.mTerm == this.uiDataSet.topicName.mTerm)
                    {
                        current = i;
                        break;
                    }
                }
                if (dataSets.Length - 1 != current && current != -1)
                {
                    UIDataController.GetInstance().selectDataSetByIndex(current + 1);
                    UIController.GetInstance().SetScene(UIScene.Quiz);
                }
            }
            else
            {
                UIController.GetInstance().SetScene(UIScene.ScoreOverview);
            }
        }

        private void UnlockNext()
        {
            UIDataSet[] dataSets = UIDataController.GetInstance().UIDataSets;
            int current = -1;
            for (int i = 0; i < dataSets.Length; i++)
            {
                if (dataSets[i].topicName.mTerm == this.uiDataSet.topicName.mTerm)
                {
                    current = i;
                    break;
                }
            }

            // The current topic is marked whichever it is; only unlocking the next needs a next topic.
            if (current != -1)
            {
                // The current topic is marked completed and unlocked only if its term is found
                // among the datasets.
                this.progressData.completed = true;
                this.progressData.unlocked = true;
            }
            if (dataSets.Length - 1 != current && current != -1)
            {

                // The flag set between the two calls is on whatever progress entry
                // OnDataSetSelected last handed to this class. The second call passes the current
                // index again.
                UIDataController.GetInstance().selectDataSetByIndex(current + 1);
                this.progressData.unlocked = true;
                UIDataController.GetInstance().selectDataSetByIndex(current);
            }
        }

        private void onRepeat(string s)
        {
            UIController.GetInstance().SetScene(UIScene.Main);
        }
        #endregion behaviour
    }
}
