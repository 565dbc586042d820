/*
 * Builds a score overview. A template ScoreElement is cloned into a container once per
 * AddScoreObject call, and an overall ScoreElement shows the totals. The caller wires four
 * buttons, and a reset confirmation popup opens and closes through ShowDataResetPopup. Setup hides
 * the template so only its clones show, and ClearScene closes the popup.
 */
namespace Valrolia.UI.Scenes
{
    using System;
    using UnityEngine;
    using ObjectScenes.ScoreOverview;
    using TMPro;
    using BaseElements;

    public class ScoreOverview : BaseUIScene
    {
        #region Fields

        #region score system

        [SerializeField]
        [Header("Score System")]
        private ScoreElement ScorePrefab;

        [SerializeField]
        private ScoreElement OverallScore;

        [SerializeField]
        private Transform ScoreContainer;
        #endregion

        [SerializeField]
        [Header("BottomButtons")]
        private BaseButton OverviewButton;

        [SerializeField]
        private BaseButton ResetButton;

        [SerializeField]
        [Header("Reset Popup")]
        private GameObject ResetConfirmationObject;

        [SerializeField]
        private BaseButton ResetConfirmButton;

        [SerializeField]
        private BaseButton ResetCancelButton;


        [SerializeField]
        private TextMeshProUGUI TopPreformanceText;

        [SerializeField]
        private TextMeshProUGUI BottomPreformanceText;


        #endregion
        public override void Setup()
        {
            ScorePrefab.gameObject.SetActive(false);
        }


        public void AddScoreObject(float score,string title, int coins)
        {
            // Clones are activated explicitly, since Setup hides the template, and are added to
            // SceneObjects so the base scene tracks them.
            GameObject go = GameObject.Instantiate(ScorePrefab.gameObject);
            go.SetActive(true);
            go.transform.SetParent(ScoreContainer,false);

            ScoreElement scoreElement = go.GetComponent<ScoreElement>();
            scoreElement.SetContent(score, title, coins);
            SceneObjects.Add(scoreElement);
        }

        
        public void SetStaticValues(float score, int coins)
        {
            // The overall element gets a fixed title string rather than one from the caller.
            OverallScore.SetContent(score, "KEK",coins);
        }

        public void SetPreformancetext(string top, string bottom)
        {
            this.TopPreformanceText.text = top;
            this.BottomPreformanceText.text = bottom;
        }

        public override void ClearScene()
        {
            base.ClearScene();
            // Closes the reset confirmation so a reopened overview starts without it.
            ResetConfirmationObject.SetActive(false);
        }

        public void SetResetButton(Action<string> action, string id)
        {
            // Each button setter clears first, so calling it again replaces the previous action
            // and ID instead of adding a second handler.
            ResetButton.ClearAction();
            ResetButton.OnClicked += action;
            ResetButton.buttonClickedID = id;
        }

        public void SetOverviewButon(Action<string> action, string id)
        {
            OverviewButton.ClearAction();
            OverviewButton.OnClicked += action;
            OverviewButton.buttonClickedID = id;
        }
        public void SetResetConfirmButton(Action<string> action, string id)
        {
            ResetConfirmButton.ClearAction();
            ResetConfirmButton.OnClicked += action;
            ResetConfirmButton.buttonClickedID = id;
        }

        public void SetResetCancelButton(Action<string> action, string id)
        {
            ResetCancelButton.ClearAction();
            ResetCancelButton.OnClicked += action;
            ResetCancelButton.buttonClickedID = id;

        }

        /// <summary>
        /// True opens the reset confirmation popup and false closes it; the confirm and cancel
        /// buttons get their actions through their own setters.
        /// </summary>
        public void ShowDataResetPopup(bool shown)
        {
            ResetConfirmationObject.SetActive(shown);
        }
    }
}
