using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valrolia.UI.BaseElements;

namespace Valrolia.UI.ObjectScenes.Quiz
{
    /// <summary>
    /// Base for quiz answers: a selectable toggle that colours its targets as right or wrong.
    /// </summary>
    public class baseQuizAnswer : BaseUISceneObject
    {
        [SerializeField]
        protected BaseButton button;                    // basic button component
        protected Color[] startColors;

        [SerializeField]
        protected Graphic[] targets = new Graphic[0];   // Graphics

        [SerializeField]                                    
        protected Color correctColor = new Color(0, 0.50980395f, 0.06666667f, 1);

        [SerializeField]
        protected Color wrongColor = new Color(0.50980395f, 0, 0, 1);

        protected virtual void Awake()
        {
            // startColors is sized from targets, so targets must be set before Awake.
            startColors = new Color[targets.Length];

            if (button)
                button.OnClicked += onSelect;       // assigns onclick action

            // Animations are turned off so BaseButton's tinting does not overwrite the answer
            // colours.
            button.animationsEnabled = false;

            for (int i = 0; i < startColors.Length; i++)
                startColors[i] = targets[i].color;  // assigns start colors
        }

        public bool selected { get; protected set; }        //Encapsulation for selected

        public string answerID { get; protected set; }      //Encapsulation for answerId

        /// <summary>
        /// Sets the string assignment and button action to the input
        /// </summary>
        /// <param name="action">Button action parameter</param>
        /// <param name="actionID">Button response action by identifier</param>
        public void SetContent(System.Action<string> action, string actionID)
        {
            // Handlers accumulate, as in TopicObject; setting content twice doubles the calls.
            button.OnClicked += action;             //Assigns new button action
            button.buttonClickedID = actionID;      //Assigns new button action identifier

            answerID = actionID;

            selected = false;                       //Button not selected by default
        }

        /// <summary>
        /// Sets the answer as being selected or not
        /// Based by default at flicking, turned off by selecting a different answer.
        /// This structure allows custom selecting structures for answers.
        /// </summary>
        /// <param name="s">Boole parameter</param>
        protected virtual void onSelect(string s)
        {
            // Toggles by default; subclasses may override for single-choice behaviour.
            selected = !selected;
        }

        public virtual void SetInteractable(bool state)
        {
            button.interactable = state;            // Sets if an answer is clickable
        }

        /// <summary>
        /// Sets the selection state of the answer - vertificies the animations if any
        /// </summary>
        /// <param name="b"></param>
        public virtual void SetSelectionState(bool b)
        {
            // Set to the opposite first so onSelect's toggle leaves the answer in state b and runs
            // any subclass visuals.
            selected = !b;      // inverse necessary
            onSelect(answerID);
        }

        /// <summary>
        /// Removes the object but before that detatches from the structure to avoid delay
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            // Detaching first removes the answer from its layout at once, since Destroy only takes
            // effect at frame end.
            transform.SetParent(transform.root);
            Destroy(gameObject);
        }

        /// <summary>
        /// Sets this answer as correct, visually
        /// </summary>
        /// <param name="correctAnswer">If this answer is the correct Answer</param>
        /// <param name="wasCorrect">Was the Answer picked correct as well</param>
        public virtual void IsCorrect(bool correctAnswer, bool wasCorrect = false)
        {
            for (int i = 0; i < targets.Length; i++)
                targets[i].color = startColors[i] * (correctAnswer ? correctColor : wrongColor); // sets new color
        }
    }
}
