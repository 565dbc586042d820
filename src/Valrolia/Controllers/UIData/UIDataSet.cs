/*
 * Inspector configuration for one topic: its localized name, intro text and button labels, a
 * background sprite, the quiz questions, the linked VR exercise with its explanation pages, and a
 * normalized 0..1 threshold.
 */
using I2.Loc;
using Valrolia.Controllers.Quiz;
using System;
using UnityEngine;

namespace Valrolia.Controllers.UIData
{
    [Serializable]
    public class UIDataSet
    {

        public LocalizedString topicName;

        [Space(10)]
        public LocalizedString shortIntroduction;

        [Space(10)]
        public LocalizedString startButtonText;


        public Sprite backgroundImage;

        public QuizQuestionCategorie quizData;

        [Header("VR")]
        [Tooltip("The Linked id for a vr exercises as asigned to a exercise")]
        public string VRExerciseLinkedID;

        public InfoPageData[] VRExerciseExplaination;

        [Header("Task Complete")]

        [Header("Quiz Data")]
        [Range(0, 1)]
        public float thresholdValue = 0.4f;

        [Space(10)]
        public LocalizedString VrSubmitButtonText = new LocalizedString("Enter VR");
    }
}
