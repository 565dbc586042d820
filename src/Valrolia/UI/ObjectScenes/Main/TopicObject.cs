using System;
using UnityEngine;
using UnityEngine.UI;
using Valrolia.UI.BaseElements;

namespace Valrolia.UI.ObjectScenes.Main
{
    /// <summary>
    /// Main structure for the Main objects that contain information about an exercise and its connected state
    /// </summary>
    public class TopicObject : BaseUISceneObject
    {
        [SerializeField]
        private Image background;

        [SerializeField]
        private TMPro.TextMeshProUGUI titleText;

        [SerializeField]
        private TMPro.TextMeshProUGUI descriptionTitle;

        [SerializeField]
        private TMPro.TextMeshProUGUI lockText;

        [SerializeField]
        private GameObject lockObject;

        [SerializeField]
        private BaseButton button;

        [SerializeField]
        private BaseButton imageButton;

        /// <summary>
        /// Sets the conent inside the object
        /// </summary>
        /// <param name="background">The background sprite</param>
        /// <param name="title">The title text</param>
        /// <param name="description">The description text</param>
        /// <param name="buttonText">The button text</param>
        /// <param name="ButtonClicked">Button click action</param>
        /// <param name="buttonActionID">Button identification action parameter</param>
        /// <param name="unlocked">Is the exercise unlocked</param>
        /// <param name="lockText">Lock text parameter</param>
        public void SetContent(Sprite background, string title, string description, 
            string buttonText, System.Action<string> ButtonClicked, string buttonActionID,                // Values to be filled in in the Main script
            bool unlocked = true, string lockText = "Complete the previous learning experience to unlock.")
        {
            // Button text is always shown upper case.
            button.text.text = buttonText.ToUpper();    // Uppercase button text
            this.background.sprite = background;
            titleText.text = title;
            descriptionTitle.text = description;
            // The lock overlay is shown only on a topic that is not unlocked.
            lockObject.SetActive(!unlocked);            // lock check element
            this.lockText.text = lockText;                   // lock check element

            // Handlers are added, not replaced, so repeated SetContent calls make one click fire
            // several times.
            button.OnClicked += ButtonClicked;          //Button click action
            button.buttonClickedID = buttonActionID;    //Identification parameter

            // Buttons are clickable exactly when the topic is unlocked.
            button.interactable = unlocked;             // Button only click 

            imageButton.OnClicked += ButtonClicked;
            imageButton.buttonClickedID = buttonActionID;

            imageButton.interactable = unlocked;
        }
    }
}
