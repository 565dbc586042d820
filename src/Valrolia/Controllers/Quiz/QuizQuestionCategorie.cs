/*
 * Serialized content of one quiz topic: intro texts, an optional core page (headline, question,
 * explanation, bullet points) and a list of questions, each with text or image answers, one
 * correctness flag per answer and an optional info page. QuizController reads all of it to build
 * its screens.
 */
namespace Valrolia.Controllers.Quiz
{
    using UnityEngine;
    using Valrolia.Controllers.UIData;
    using I2.Loc;

    [System.Serializable]
    public class QuizQuestionCategorie
    {
        [Header("Intro")]
        public bool useCore = true;

        public LocalizedString topic;
        public InfoPageData infoPage;
        public Sprite backgroundHeader;
        [Space(10)]
        public LocalizedString coreHeadline;
        [Space(10)]
        public LocalizedString coreQuestion;
        [Space(10)]
        public LocalizedString coreExplanation;
        [Space(10)]
        public LocalizedString[] CoreBulletPoints;
        [Header("QUIZ questions")]
        public QuizQuestionObject[] questions;

    }

    [System.Serializable]
    public class QuizQuestionObject
    {
        public LocalizedString question;
        [Space(10)]
        public LocalizedString[] m_answersText;
        public string number;

        public InfoPageData infoPage;
        public QuestionType questionType;
        public Sprite helperImage;


        public LocalizedString[] answersText;
        [Space(10)]
        public Sprite[] answersImage;

        /// <summary>
        /// One flag per shown answer, in answer order; QuizController scores an answer as right
        /// when its selection equals its flag.
        /// </summary>
        public bool[] correctAnswers;
    }
}
