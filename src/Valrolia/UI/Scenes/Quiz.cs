/*
 * Fills and resets a quiz scene with a topic header, a core-question page, a questioning page, a
 * star bar, a submit button and a back button. The questioning page holds text or picture answers
 * cloned from inactive templates. Callers set content through the setters and AddAnswer, and
 * SetAnswerState then marks results on the answers in the order they were added, as kept in the
 * base class's SceneObjects list. Back actions form a stack, and each back click pops one action
 * and runs it. ClearScene hides both pages, clears the info screens and scrolls to the top.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Valrolia.UI.BaseElements;
using Valrolia.UI.ObjectScenes.Quiz;
using UnityEngine.UI;
using LayoutRebuilder = UnityEngine.UI.LayoutRebuilder;
using Valrolia.Controllers;
using Util;
using I2.Loc;

namespace Valrolia.UI.Scenes
{
    public class Quiz : BaseUIScene
    {
        #region Fields

        [Header("Answers Objects")]
        [SerializeField]
        private TextQuizAnswer textQuizAnswerPrefab;

        [SerializeField]
        private PictureQuizAnswer pictureQuizAnswerPrefab;

        [Header("Questioning Objects")]
        [SerializeField]
        private RectTransform textAnswersContainer;

        [Header("Questioning Objects")]
        [SerializeField]
        private RectTransform imageAnswersContainer;

        [SerializeField]
        private TextMeshProUGUI QuestionTopic;

        [SerializeField]
        private TextMeshProUGUI QuestionText;

        [SerializeField]
        private TextMeshProUGUI QuestionCounter;

        [SerializeField]
        private Image QuestionBackground;

        [SerializeField]
        private Image helperImage;

        [SerializeField]
        private RectTransform textQuestionLine;

        [Header("star bar")]
        [SerializeField]
        private RectTransform StarbarRect;

        [SerializeField, ReadOnly]
        private Vector2 StarbarStartsize;

        [Header("core question")]
        [SerializeField]
        private TextMeshProUGUI CoreTopic;

        [SerializeField]
        private TextMeshProUGUI coreTitle;

        [SerializeField]
        private TextMeshProUGUI coreQuestion;

        [SerializeField]
        private TextMeshProUGUI coreExplaination;

        [SerializeField]
        private TextMeshProUGUI coreBulletQuestions;

        [SerializeField]
        private Image coreBackground;

        [Header("view containers")]
        [SerializeField]
        private GameObject coreContainer;

        [SerializeField]
        private GameObject questioningContainer;

        [SerializeField]
        private GameObject coreTextContainer;

        [SerializeField]
        private GameObject quizQuestionAndAwnserHolder;

        [Header("Static")]
        [SerializeField]
        private BaseButton submitQuesiton;

        [SerializeField]
        private BaseButton backButton;

        [Header("InfoScreens")]
        [SerializeField]
        private InfoScreen StartInfoScreen;

        [SerializeField]
        private InfoScreen QuizQuestionExplationInfoscreen;

        [Header("Viewport")]
        [SerializeField]
        private RectTransform[] contentFitter;

        [SerializeField]
        private ScrollRect mainViewport;

        #endregion

        #region methods

        /// <summary>
        /// Caches the star bar's designed width before any SetStars call shrinks it, and hides both
        /// answer templates so only the clones made in AddAnswer appear.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            StarbarStartsize = StarbarRect.sizeDelta;

            pictureQuizAnswerPrefab.gameObject.SetActive(false);
            textQuizAnswerPrefab.gameObject.SetActive(false);

            backButton.OnClicked += OnBackButtonClicked;
        }

        private struct BackAction
        {
            public Action<string> action;
            public string actionID;

            public BackAction(Action<string> action, string actionID)
            {
                this.action = action;
                this.actionID = actionID;
            }
        }

        /// <summary>
        /// Used as a stack: it is created on the first push, the last action added runs first, and
        /// each back click removes one entry; with no entries a click does nothing.
        /// </summary>
        private List<BackAction> BackButtonActions;

        public void AddBackButtonAction(Action<string> action, string actionID)
        {
            if (BackButtonActions == null)
            {
                BackButtonActions = new List<BackAction>();
            }

            BackButtonActions.Add(new BackAction(action, actionID));
        }

        private void OnBackButtonClicked(string s)
        {
            if (BackButtonActions != null && BackButtonActions.Count > 0)
            {
                BackAction backAction = BackButtonActions[BackButtonActions.Count - 1];
                // Removed before the invoke, so an entry the action pushes during its call stays.
                BackButtonActions.RemoveAt(BackButtonActions.Count - 1);
                backAction.action?.Invoke(backAction.actionID);
            }
        }

        public void SetTopic(string topic)
        {
            QuestionTopic.text = topic;
            CoreTopic.text = topic;
        }

        public void SetQuestion(string questionNumber, string question, Action<string> submitQuestion, string questionID)
        {
            QuestionText.text = question;
            QuestionCounter.text = questionNumber;
        }

        /// <summary>
        /// Null or empty text becomes the localized "Button/Continue" string. With clear false the
        /// new action is added to the handlers already on the button, so all of them run on a
        /// click; a null action leaves the existing handlers as they are.
        /// </summary>
        public void SetSubmitButton(Action<string> action, string id, bool clear, string text = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = LocalizationManager.GetTranslation("Button/Continue");
            }

            if (clear)
            {
                submitQuesiton.ClearAction();
            }

            if (action != null)
            {
                submitQuesiton.OnClicked += action;
            }

            submitQuesiton.buttonClickedID = id;

            submitQuesiton.text.text = text;
            submitQuesiton.UpdateTextField();
        }

        public void SetAnswerState(bool[] answerState, bool[] correctAnswers, bool interactable)
        {
            // Both arrays are read by answer index and must be at least as long as the answer
            // list, or the indexer throws.
            baseQuizAnswer[] answers = GetSceneObjects();

            for (int i = 0; i < answers.Length; i++)
            {
                // The selection state is true when the given state matches the correct one and
                // false otherwise, e.g. answerState true with correctAnswers false gives false.
                answers[i].SetSelectionState(answerState[i]? correctAnswers[i] : !correctAnswers[i]);
                answers[i].SetInteractable(interactable);
                answers[i].IsCorrect(answerState[i], correctAnswers[i]);
            }
        }

        /// <summary>
        /// Clamps to 0..1 and snaps to fifths, e.g. a score of 0.55 rounds 2.75 to 3 and gives a bar 3/5
        /// of its start width.
        /// </summary>
        public void SetStars(float score)
        {
            StarbarRect.sizeDelta = new Vector2(StarbarStartsize.x * Mathf.Round(Mathf.Clamp01(score) * 5f) / 5f, StarbarStartsize.y);
        }

        public void SetCore(string title, string coreQuestion, string coreExplaination, string[] coreBulletQuestions)
        {
            coreContainer.SetActive(true);
            coreTextContainer.SetActive(true);

            coreTitle.text = title;
            this.coreQuestion.text = coreQuestion;
            this.coreExplaination.text = coreExplaination;
            string coreResults = string.Empty;
            // Each bullet becomes its own line, e.g. {"A","B"} gives "• A\n• B\n"; an empty array
            // leaves the text empty.
            for (int i = 0; i < coreBulletQuestions.Length; i++)
			{
                coreResults+= "• "+coreBulletQuestions[i] + "\n";
			}
            this.coreBulletQuestions.text = coreResults;

            // Rebuilds layouts at once so sizes match the new text without waiting for the next
            // layout pass.
            ForceRectUpdates();
        }

        public void SetBackgrounds(Sprite background)
        {
            QuestionBackground.sprite = background;
            coreBackground.sprite = background;
        }
        
        public void SetStartInfoScreen(Controllers.UIData.InfoPageData infoPageData)
        {
            // Shows the core page but hides its text block, then fills the start info screen.
            this.coreContainer.SetActive(true);
            this.coreTextContainer.SetActive(false);
            this.StartInfoScreen.setMainTitle(infoPageData.title);
            this.StartInfoScreen.setText(infoPageData.paragraphs);
        }

        public void SetQuizQuestionInfoScreen(Controllers.UIData.InfoPageData infoPageData)
        {
            // Shows the questioning page with the question and answer block hidden, then fills the
            // explanation info screen.
            this.questioningContainer.SetActive(true);
            this.quizQuestionAndAwnserHolder.SetActive(false);
            this.QuizQuestionExplationInfoscreen.setMainTitle(infoPageData.title);
            this.QuizQuestionExplationInfoscreen.setText(infoPageData.paragraphs);
        }

        public void AddAnswer(Action<string> action, string actionID, string answerText)
        {
            GameObject go = Instantiate(textQuizAnswerPrefab.gameObject);
            // worldPositionStays false keeps the template's local layout values under the new
            // parent.
            go.transform.SetParent(textAnswersContainer, false);
            go.SetActive(true);
            TextQuizAnswer answer = go.GetComponent<TextQuizAnswer>();
            // Registering the clone in SceneObjects is what lets GetSceneObjects and
            // SetAnswerState reach it.
            SceneObjects.Add(answer);
            answer.SetContent(action, actionID, answerText);
            questioningContainer.SetActive(true);
            // The container for the answer type added last is the one shown; adding a text answer
            // hides any picture answers, and the other overload does the reverse.
            textAnswersContainer.gameObject.SetActive(true);
            imageAnswersContainer.gameObject.SetActive(false);
            quizQuestionAndAwnserHolder.SetActive(true);
        }

        public void AddAnswer(Action<string> action, string actionID, Sprite answerImage)
        {
            GameObject go = Instantiate(pictureQuizAnswerPrefab.gameObject);
            go.transform.SetParent(imageAnswersContainer, false);
            go.SetActive(true);
            PictureQuizAnswer answer = go.GetComponent<PictureQuizAnswer>();
            SceneObjects.Add(answer);
            answer.SetContent(action, actionID, answerImage);
            questioningContainer.SetActive(true);
            textAnswersContainer.gameObject.SetActive(false);
            imageAnswersContainer.gameObject.SetActive(true);
            quizQuestionAndAwnserHolder.SetActive(true);
        }

        public void SetHelperImage(Sprite helperImage)
        {
            this.helperImage.gameObject.SetActive(true);
            this.helperImage.sprite = helperImage;
        }

        public void ForceRectUpdates()
        {
            for (int i = 0; i < contentFitter.Length; i++)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentFitter[i]);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(textAnswersContainer);
            LayoutRebuilder.ForceRebuildLayoutImmediate(imageAnswersContainer);
            // These casts need textAnswersContainer to have a parent and grandparent that are
            // RectTransforms; a plain Transform throws InvalidCastException.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)textAnswersContainer.parent);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)textAnswersContainer.parent.parent);
        }

        public baseQuizAnswer[] GetSceneObjects()
        {
            // Cast throws InvalidCastException if any SceneObjects entry is not a baseQuizAnswer;
            // the order is the order in which answers were added.
            return SceneObjects.Cast<baseQuizAnswer>().ToArray();
        }

        public override void ClearScene()
        {
            base.ClearScene();

            this.questioningContainer.SetActive(false);
            this.coreContainer.SetActive(false);

            this.QuizQuestionExplationInfoscreen?.Clear();
            
            this.StartInfoScreen?.Clear();
            

            // 1 is the top of a ScrollRect's vertical range, so the next content starts scrolled
            // to the top.
            this.mainViewport.verticalNormalizedPosition = 1f;

            // The back action stack is left as it is, so actions pushed before a clear still run
            // on later back clicks.
            this.helperImage.gameObject.SetActive(false);
        }

        #endregion
    }
}
