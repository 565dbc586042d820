/*
 * Fills a task-complete screen with a topic, performance texts, a coin count, next and repeat
 * buttons, and a star bar scaled from the width cached in Awake.
 */
using System;
using TMPro;
using UnityEngine;
using Util;
using Valrolia.UI.BaseElements;

namespace Valrolia.UI.Scenes
{
    public class TaskCompleteScreen : BaseUIScene
    {
        [SerializeField]
        protected TextMeshProUGUI topic;

        [SerializeField]
        protected TextMeshProUGUI performanceText;

        [SerializeField]
        protected TextMeshProUGUI performanceSubText;

        [SerializeField]
        protected TextMeshProUGUI coinCounter;

        [SerializeField]
        protected BaseButton nextButton;

        [SerializeField]
        protected BaseButton repeatButton;

    
        [SerializeField]
        protected RectTransform stars;
        protected Vector2 starsStartSize;


        protected override void Awake()
        {
            base.Awake();
            starsStartSize = stars.sizeDelta;
        }

        public void Setup(string topic, string performanceHeader, string performanceSubText, string coinsCollected,string nextButtonText,string repeatButtonText, Action<string> nextAction, string nextActionID, Action<string> repeatAction, string repeatActionID)
        {
            this.topic.text = topic;
            this.performanceSubText.text = performanceSubText;
            performanceText.text = performanceHeader;

            nextButton.buttonClickedID = nextActionID;
            // Handlers are added without clearing, so a second Setup on the same instance makes
            // each click run both the old and the new action.
            nextButton.OnClicked += nextAction;
            nextButton.text.text = nextButtonText;

            repeatButton.buttonClickedID = repeatActionID;
            repeatButton.OnClicked += repeatAction;
            repeatButton.text.text = repeatButtonText;

            coinCounter.text = coinsCollected;
        }

        public void SetStars(float score)
        {
            // Clamps the score to 0..1 and snaps it to fifths, e.g. 0.42 gives 2.1, rounded to 2,
            // so the bar is 2/5 of its start width; 1.4 gives the full width.
            stars.sizeDelta = new Vector2(starsStartSize.x * Mathf.Round(Mathf.Clamp01(score) * 5f) / 5f, starsStartSize.y);
        }

        public  void SetNextExerciseButton(bool interactable)
        {
            // Only toggles clicking; the button's text and action stay as Setup left them.
            nextButton.interactable = interactable;
        }
    }
}
