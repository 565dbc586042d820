/*
 * Runs one quiz topic as a chain of screens on the Quiz scene: a start info page, an optional core
 * page, each question with its own optional info page, then either the task-complete scene or a
 * run of VR explanation pages. Each submit button carries a string id ("question:", "infoscreen:",
 * "next:", "end", "VR:") that OnQuestionSubmit dispatches on. Each screen also registers a short
 * back id (a letter "m", "c", "i", "q" or "v", with an optional index) for backButtonHandler.
 * OnDataSetSelected must supply topic and progress before the Quiz scene opens. Results are scored
 * per question and folded into the first progress entry's ScoreNormal at the last question.
 */
namespace Valrolia.Controllers
{
    using System;
    using System.Collections.Generic;

    using Valrolia.Controllers.Quiz;
    using Valrolia.Controllers.UIData;
    using Valrolia.UI;
    using Valrolia.UI.ObjectScenes.Quiz;
    using Valrolia.UI.Scenes;
    using Util;
    using Util.Debugger;

    using I2.Loc;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class QuizController : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField]
        private LocalizedString buttonStartModule;
        [SerializeField]
        private LocalizedString buttonStartExercise;
        [SerializeField]
        private LocalizedString buttonNext;

        /// <summary>
        /// Quiz data of the selected dataset; only a non-null dataset replaces it.
        /// </summary>
        [SerializeField, ReadOnly]
        private QuizQuestionCategorie currentTopic;
        /// <summary>
        /// Progress of the selected topic; entry 0 holds this run's per-question results and its
        /// ScoreNormal.
        /// </summary>
        private ProgressData progressData;
        /// <summary>
        /// Position of the shown question; the next, end and infoscreen ids and the last-question
        /// check are all derived from it.
        /// </summary>
        private int currentQuestionIndex;
        /// <summary>
        /// Indexes toggled by OnAnswerClicked, cleared on each new question and each submit;
        /// scoring itself reads the selected state from the answer objects.
        /// </summary>
        private List<int> selectedAnswers;
        /// <summary>
        /// Result flags per question number for the current run; a resubmitted question replaces
        /// its entry, so each question counts once in the score.
        /// </summary>
        private Dictionary<string, bool[]> givenAnswers;

        [SerializeField, ReadOnly]
        private QuizQuestionObject currentQuestion;
        /// <summary>
        /// Quiz scene handed over by OnSceneSwitch; every screen method draws into it.
        /// </summary>
        private Valrolia.UI.Scenes.Quiz uiQuiz;


        private void Awake()
        {
            UIController.GetInstance().OnSceneSwitch += QuizController_OnSceneSwitch;
            UIDataController.GetInstance().OnDataSetSelected += QuizController_OnDataSetSelected;
            this.selectedAnswers = new List<int>();


        }

        /// <summary>
        /// Back from the first question returns to the core page when the topic uses one, else to
        /// the start info page. The id argument is ignored, so the method can serve as a
        /// submit-button callback.
        /// </summary>
        private void StartQuestions(string id)
        {
            uiQuiz.AddBackButtonAction(backButtonHandler, this.currentTopic.useCore ? "c" : "i");
            this.uiQuiz.ClearScene();
            this.ChangeQuestion(0);
        }

        /// <summary>
        /// Shows the topic's start info page. Its button leads to the core page when useCore is
        /// set, or straight to the first question otherwise. The plain "i" back id also lands here.
        /// </summary>
        public void SetStartScreenInfo()
        {
            this.uiQuiz.ClearScene();
            this.uiQuiz.SetStartInfoScreen(this.currentTopic.infoPage);
            if (currentTopic.useCore)
            {
                uiQuiz.SetSubmitButton(EnableCore, string.Empty, true, buttonStartModule);
            }
            else
            {
                uiQuiz.SetSubmitButton(StartQuestions, string.Empty, true, buttonStartExercise);
            }

            this.uiQuiz.ForceRectUpdates();
            this.uiQuiz.ForceRectUpdates();
        }
        public void EnableCore(string s)
        {
            // Back from the core page goes to the start info page, since "i" has no index.
            uiQuiz.AddBackButtonAction(backButtonHandler, "i");
            this.SetCore();
        }
        private void SetCore()
        {
            // The core page's button always starts the questions, whether it was reached from the
            // start page or through the "c" back id.
            uiQuiz.SetSubmitButton(this.StartQuestions, string.Empty, true, buttonStartExercise);
            // Bullet points are turned into plain strings in order; an empty array gives an empty
            // list.
            string[] list = new string[currentTopic.CoreBulletPoints.Length];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = currentTopic.CoreBulletPoints[i].ToString();
            }
            this.uiQuiz.ClearScene();
            this.uiQuiz.SetCore(this.currentTopic.coreHeadline, this.currentTopic.coreQuestion, this.currentTopic.coreExplanation, list);
            this.uiQuiz.SetTopic(this.currentTopic.topic);
        }

        // Builds questions in the quizController
        private void ChangeQuestion(int question)
        {
            // An index past the last question leaves the scene and the current question unchanged.
            if (this.currentTopic.questions.Length > question)
            {
                this.currentQuestion = this.currentTopic.questions[question];


                this.currentQuestionIndex = question;
                this.uiQuiz.ClearScene();
                // The question number is passed both as the shown label and as the id.
                this.uiQuiz.SetQuestion(this.currentQuestion.number, this.currentQuestion.question, this.OnQuestionSubmit, this.currentQuestion.number);
                this.selectedAnswers.Clear();

                //Question buildup
                int length = this.currentQuestion.questionType == QuestionType.Text ? this.currentQuestion.answersText.Length : this.currentQuestion.answersImage.Length;

                for (int i = 0; i < length; i++)
                {
                    if (this.currentQuestion.questionType == QuestionType.Text)
                    {
                        this.uiQuiz.AddAnswer(OnAnswerClicked, i.ToString(), this.currentQuestion.answersText[i]);
                    }
                    else if (this.currentQuestion.questionType == QuestionType.Image)
                    {
                        this.uiQuiz.AddAnswer(OnAnswerClicked, i.ToString(), this.currentQuestion.answersImage[i]);
                    }
                }

                // A helper image is only set for image questions, and only when one is assigned.
                if (this.currentQuestion.questionType == QuestionType.Image && this.currentQuestion.helperImage)
                {
                    this.uiQuiz.SetHelperImage(this.currentQuestion.helperImage);
                }

                // The key has the form of the question's own submit id, under which
                // QuestionSubmitHandler stores the result, so a question already answered this run
                // is found here. Example: number "3" gives "question:3".
                string dataKey = "question:" + this.currentQuestion.number;

                bool[] storedAnswers = this.progressData.ExerciseScoreData[0][dataKey];
                if (storedAnswers != null && storedAnswers.Length > 0)
                {
                    // A stored result restores the marks and moves the button on: to this
                    // question's info page if it has paragraphs, else to the next question.
                    this.uiQuiz.SetAnswerState(storedAnswers, this.currentQuestion.correctAnswers, false);

                    if (this.currentTopic.questions[this.currentQuestionIndex].infoPage.paragraphs.Length > 0)
                    {
                        this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "infoscreen:" + this.currentQuestionIndex, true, null);
                    }
                    else
                    {
                        this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "next:" + (this.currentQuestionIndex + 1), true, null);
                    }
                }
                else
                {
                    // Unanswered questions get a button that submits them.
                    this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "question:" + this.currentQuestion.number, true, null);
                }

                uiQuiz.ForceRectUpdates();
            }
        }


        /// <summary>
        /// Shows a question's info page. Its button leads to the next question, or to "end" after
        /// the last one. An out-of-range index returns without change.
        /// </summary>
        private void CreateQuestionInfo(int question)
        {
            if (this.currentTopic.questions.Length <= question)
            {
                return;
            }
            this.currentQuestion = this.currentTopic.questions[question];


            this.currentQuestionIndex = question;

            this.uiQuiz.ClearScene();

            this.uiQuiz.SetQuizQuestionInfoScreen(this.currentQuestion.infoPage);

            if (this.currentQuestionIndex + 1 < this.currentTopic.questions.Length)
            {
                this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "next:" + (this.currentQuestionIndex + 1), true, null);
            }
            else
            {
                this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "end", true, null);
            }
            uiQuiz.ForceRectUpdates();
        }

        private void OnQuestionSubmit(string id)
        {
            // Ids are dispatched by prefix. The question and infoscreen checks form one chain and
            // next, end and VR another, but no id matches both, so one branch runs per id.
            Debug.Log(id);


            if (id.StartsWith("question:"))
            {
                QuestionSubmitHandler(id);
            }
            else if (id.StartsWith("infoscreen:"))
            {
                // TrimStart drops any leading characters found in the set, not the exact prefix;
                // digits are not in it, so "infoscreen:2" leaves "2".
                string str = id.TrimStart(new char[]
                {
                    'i',
                    'n',
                    'f',
                    'o',
                    's',
                    'c',
                    'r',
                    'e',
                    'e',
                    'n',
                    ':'
                });


                int buttonNumber;

                if (Int32.TryParse(str, out buttonNumber))
                {
                    // Back from the info page returns to the answered question. The page shown is
                    // that of currentQuestionIndex, the same index the id was built from.
                    uiQuiz.AddBackButtonAction(backButtonHandler, "q" + buttonNumber);
                    this.CreateQuestionInfo(this.currentQuestionIndex);
                }
            }

            if (id.StartsWith("next:"))
            {
                string str = id.TrimStart(new char[]
                {
                    'n',
                    'e',
                    'x',
                    't',
                    ':'
                });

                int buttonNumber;

                if (Int32.TryParse(str, out buttonNumber))
                {
                    // For "next:n" the back id points at question n-1: its info page if it has
                    // paragraphs, else the question itself. Example: "next:2" with paragraphs on
                    // question 1 gives "i1".
                    if (currentTopic.questions[buttonNumber - 1].infoPage.paragraphs.Length > 0)
                    {
                        uiQuiz.AddBackButtonAction(backButtonHandler, "i" + (buttonNumber - 1));
                    }
                    else
                    {
                        uiQuiz.AddBackButtonAction(backButtonHandler, "q" + (buttonNumber - 1));
                    }

                    this.ChangeQuestion(buttonNumber);
                }
            }
            else if (id.StartsWith("end"))
            {
                UIDataSet uidataset = UIDataController.GetInstance().currentDataSet;
                // Back from whatever follows "end" returns to the last question's info page or,
                // without one, to the question.
                uiQuiz.AddBackButtonAction(backButtonHandler, (currentTopic.questions[currentQuestionIndex].infoPage.paragraphs.Length > 0 ? "i" : "q") + currentQuestionIndex);

                // A dataset whose VRExerciseLinkedID is "nullExercise" ends on the task-complete
                // scene; any other value goes through the VR explanation pages from page 0.
                if (uidataset.VRExerciseLinkedID == "nullExercise")
                {
                    UIController.GetInstance().SetScene(UIScene.TaskComplete);
                }
                else
                {
                    this.VRTextHandler("VR:intro:0");
                }
            }
            else if (id.StartsWith("VR"))
            {
                this.VRTextHandler(id);
            }
        }

        private void QuestionSubmitHandler(string id)// this is called when the user submitts an question
        {

            // An answer counts as right when its selection matches its flag, so leaving a wrong
            // answer unselected also scores. Example: flags {true, false, false} with selections
            // {true, true, false} give {true, false, true}. correctAnswers needs at least as many
            // entries as there are answer objects.
            baseQuizAnswer[] sceneObjects = this.uiQuiz.GetSceneObjects();

            bool[] answerScoreList = new bool[sceneObjects.Length];

            for (int i = 0; i < sceneObjects.Length; i++)
            {
                bool isCorrect = (this.currentQuestion.correctAnswers[i] == sceneObjects[i].selected);
                sceneObjects[i].SetInteractable(false);
                sceneObjects[i].IsCorrect(isCorrect, this.currentQuestion.correctAnswers[i]);
                answerScoreList[i] = isCorrect;
                CompactLog.Log(id, i + ": " + isCorrect);
            }
            CompactLog.WriteLogToConsole(id);


            // Stored under the submit id, for example "question:3", which ChangeQuestion reads
            // back to rebuild the question as already answered.
            this.progressData[0][id] = answerScoreList;

            if (this.givenAnswers.ContainsKey(this.currentQuestion.number))
            {
                this.givenAnswers[this.currentQuestion.number] = answerScoreList;
            }
            else
            {
                this.givenAnswers.Add(this.currentQuestion.number, answerScoreList);
            }

            this.selectedAnswers.Clear();

            // The button is set only after the result is stored, and the score computed in there
            // includes this question.
            submitButtonActionTree();
        }

        /// <summary>
        /// After a submit, the order is: the question's own info page, then the next question, then
        /// "end". The score is computed at the last question.
        /// </summary>
        private void submitButtonActionTree(bool ignoreInfoScreen = false)
        {
            if (this.currentTopic.questions[this.currentQuestionIndex].infoPage.paragraphs.Length > 0)
            {
                this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "infoscreen:" + this.currentQuestionIndex, true, null);
            }
            else if (this.currentTopic.questions.Length > this.currentQuestionIndex + 1)
            {
                this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "next:" + (this.currentQuestionIndex + 1), true, null);
            }
            else
            {
                this.uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "end", true, null);
            }

            // The score is only written once the last question is submitted. It is the share of
            // true flags over all answers of all questions in givenAnswers.
            if (this.currentTopic.questions.Length <= this.currentQuestionIndex + 1)
            {
                int totalAnswers = 0,
                    correctAnswers = 0;

                foreach (KeyValuePair<string, bool[]> item in this.givenAnswers)
                {
                    for (int i = 0; i < item.Value.Length; i++)
                    {
                        totalAnswers++;
                        correctAnswers += (item.Value[i] ? 1 : 0);
                    }
                }
                // Example: two questions with 3 and 2 answers and 4 true flags in all give 4 / 5 =
                // 0.8.
                this.progressData[0].ScoreNormal = ((float)correctAnswers / totalAnswers);
            }
        }

        #region VRControl
        private void VRTextHandler(string id)
        {
            // "VR:intro:n" shows VR explanation page n, and its third part must be an integer;
            // "VR:start" opens the VirtualReality scene.
            string[] split = id.Split(':');
            if (split[1] == "intro")
            {
                UIDataSet uiDataSet = UIDataController.GetInstance().currentDataSet;
                int index = int.Parse(split[2]);
                // Page 0 keeps the back id set by "end", which leads to the last question; later
                // pages go back one VR page.
                if (index > 0)
                {
                    uiQuiz.AddBackButtonAction(backButtonHandler, "v" + (index - 1));
                }
                this.uiQuiz.ClearScene();
                this.uiQuiz.SetQuizQuestionInfoScreen(uiDataSet.VRExerciseExplaination[index]);
                this.uiQuiz.ForceRectUpdates();
                // The last page's button starts VR with the dataset's own text; earlier pages step
                // on with the generic next text.
                if (index + 1 >= uiDataSet.VRExerciseExplaination.Length)
                {
                    uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "VR:start", true, uiDataSet.VrSubmitButtonText);
                }
                else
                {
                    uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "VR:intro:" + (index + 1), true, buttonNext);
                }

            }

            if (split[1] == "start")
            {
                UIController.GetInstance().SetScene(UIScene.VirtualReality);
            }
        }
        #endregion VRControl

        /// <summary>
        /// Each click toggles its index: clicking "1" twice leaves it unselected. Ids that are not
        /// integers are ignored.
        /// </summary>
        private void OnAnswerClicked(string id)
        {
            int buttonNumber;

            if (Int32.TryParse(id, out buttonNumber))
            {
                if (this.selectedAnswers.Contains(buttonNumber))
                {
                    this.selectedAnswers.Remove(buttonNumber);
                }
                else
                {
                    this.selectedAnswers.Add(buttonNumber);
                }
            }
        }

        private void backButtonHandler(string id)
        {
            // Back ids are one letter plus an optional index; an empty id does nothing, and an
            // unknown letter only refreshes the layout.
            if (string.IsNullOrEmpty(id)) return;
            Debug.Log(id);
            switch (id[0])
            {
                case 'c':
                    {
                        this.SetCore();
                        break;
                    }
                case 'q':
                    {
                        // "q3" leaves "3"; question 3 is rebuilt and then resubmitted.
                        string str = id.TrimStart(new char[] { 'q' });

                        int questionNumber = 0;

                        if (int.TryParse(str, out questionNumber))
                        {
                            this.ChangeQuestion(questionNumber);

                            // Going back to a question replays the submit with the question's own
                            // submit id, so the answer marks and the submit button are rebuilt
                            // and the result stays under the key ChangeQuestion reads.
                            this.QuestionSubmitHandler("question:" + this.currentQuestion.number);
                        }
                    }
                    break;
                case 'm':
                    {
                        UIController.GetInstance().SetScene(UIScene.Main);
                        break;
                    }
                case 'i':
                    {
                        // "i" alone returns to the start info page; "i<n>" to question n's info
                        // page.
                        if (id.Length > 1)
                        {
                            string str = id.TrimStart(new char[] { 'i' });

                            int questionNumber = 0;

                            if (int.TryParse(str, out questionNumber))
                            {
                                this.CreateQuestionInfo(questionNumber);
                            }
                        }
                        else
                        {
                            this.SetStartScreenInfo();
                        }

                        break;
                    }
                case 'v':
                    {
                        // "v<n>" redraws VR page n the way VRTextHandler does, but registers no
                        // new back id.
                        if (id.Length > 1)
                        {
                            string str = id.TrimStart(new char[] { 'v' });
                            int questionNumber = 0;
                            if (int.TryParse(str, out questionNumber))
                            {
                                UIDataSet uiDataSet = UIDataController.GetInstance().currentDataSet;
                                this.uiQuiz.ClearScene();
                                this.uiQuiz.SetQuizQuestionInfoScreen(uiDataSet.VRExerciseExplaination[questionNumber]);
                                this.uiQuiz.ForceRectUpdates();
                                if (questionNumber + 1 >= uiDataSet.VRExerciseExplaination.Length)
                                {
                                    uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "VR:start", true, uiDataSet.VrSubmitButtonText);
                                }
                                else
                                {
                                    uiQuiz.SetSubmitButton(this.OnQuestionSubmit, "VR:intro:" + (questionNumber + 1), true, buttonNext);
                                }
                            }
                        }
                        break;
                    }
            }
            uiQuiz.ForceRectUpdates();
        }

        private void QuizController_OnDataSetSelected(UIDataSet uiDataSet, ProgressData progressData)
        {
            // Null arguments keep the previous topic or progress; a supplied progress entry is
            // marked unlocked.
            if (uiDataSet != null)
            {
                this.currentTopic = uiDataSet.quizData;
            }

            if (progressData != null)
            {
                this.progressData = progressData;
                this.progressData.unlocked = true;
            }
        }

        private void QuizController_OnSceneSwitch(UIScene uiScene, BaseUIScene sceneObject, System.Type type)
        {
            if (uiScene == UIScene.Quiz && type == typeof(Valrolia.UI.Scenes.Quiz))
            {
                Debug.Log("QUIZ for " + (string)this.currentTopic.topic);
                this.uiQuiz = (Valrolia.UI.Scenes.Quiz)sceneObject;
                this.uiQuiz.AddBackButtonAction(backButtonHandler, "m");
                // SetStartScreenInfo runs after SetCore, clears the scene and sets its own submit
                // button, so the quiz opens on the start info page.
                this.SetCore();
                this.SetStartScreenInfo();
                this.uiQuiz.SetBackgrounds(currentTopic.backgroundHeader);
                this.uiQuiz.SetStars(this.progressData.bestNormalScore);
                // Clearing the first progress entry and recreating givenAnswers make each run
                // start without earlier results.
                this.progressData[0].Clear();
                this.enabled = true;

                givenAnswers = new Dictionary<string, bool[]>();
            }
            else
            {
                // The controller stays disabled on every other scene.
                this.enabled = false;
            }
        }
    }
}
