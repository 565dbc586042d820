namespace Valrolia.Controllers
{
    using Valrolia.Controllers.UIData;
    using Valrolia.UI;
    using Valrolia.UI.Scenes;
    using Util;
    using UnityEngine.UI;
    using UnityEngine;
    using I2.Loc;
    using System;

    /**************
	 * This class controlls the scene behaviour of the Main with the ui of the Main scene based on the data
	 * from the dataController.
	 *************/
    public class MainUISceneController : MonoBehaviour
    {
        /// <summary>Background given to the overview screen.</summary>
        [SerializeField]
        private Sprite ScoreOverviewBackground;

        /// <summary>Background given to the credit screen.</summary>
        [SerializeField]
        private Sprite CreditBackground;


        /// <summary>Text on the overview screen. The titel.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString ScoreOverviewTitle;

        /// <summary>Text on the overview screen. The explaination text.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString ScoreOverviewExplaination;

        /// <summary>Text on the overview screen. The button text.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString ScoreOverviewButtonText;


        /// <summary>Text on the credit screen. The titel.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString CreditTitle;

        /// <summary>Text on the credit screen. The ecplain text.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString CreditExplaination;

        /// <summary>Text on the credit screen. The button text.</summary>
        [Space(10)]
        [SerializeField]
        private LocalizedString CreditButtonText;

        /// <summary>The main scene this controlls</summary>
        [SerializeField, ReadOnly]
        private Valrolia.UI.Scenes.Main mainUI;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // Subscribing in Awake means this controller must be awake before the UIController
            // raises its first scene switch, or the first Main or StartScreen switch is missed.
            UIController uiController = UIController.GetInstance();
            uiController.OnSceneSwitch += UiController_OnSceneSwitch;
        }

        /// <summary>
        /// Called when the UIController switches scene.
        /// </summary>
        /// <param name="newScene">New scene you just opend.<see cref="UIScene"/></param>
        /// <param name="sceneObject">The base ui scene object,  this object can be passed to the switch function</param>
        /// <param name="type">The actual type of the sceneobject.</param>
        private void UiController_OnSceneSwitch(UIScene newScene, BaseUIScene sceneObject, Type type)
        {
            // Is the main menu scene opend.
            if (newScene == UIScene.Main && type == typeof(Valrolia.UI.Scenes.Main))
            {
                //Getting the reference to the main ui scene.
                this.mainUI = (Valrolia.UI.Scenes.Main)sceneObject;
                // The scene object is stored before populating, because PopulateMainUI and every
                // AddObject call go through mainUI.
                PopulateMainUI();
            }
            else if (newScene == UIScene.StartScreen && type == typeof(Valrolia.UI.Scenes.StartScreen)) // StartScreen opend
            {
                //Getting StartScreen object
                StartScreen startUI = (Valrolia.UI.Scenes.StartScreen)sceneObject;
                //Setting the action at the start button.
                startUI.Setup(onStartScreenClicked);
            }
            else if (newScene == UIScene.Credits && type == typeof(Valrolia.UI.Scenes.Credits))
            {
                Credits creditsUI = (Valrolia.UI.Scenes.Credits)sceneObject;
                creditsUI.Setup();
                creditsUI.SetScreenData(UIDataController.GetInstance().creditPageText);
            }

        }

        /// <summary>
        /// <para>Builds the main menu based on the data in data controller.</para>
        /// </summary>
        private void PopulateMainUI()
        {
            // The progress list is copied into an array first, so the lookups below read one fixed
            // snapshot for the whole rebuild.
            UIDataController dataController = UIDataController.GetInstance();

            if (!dataController)
            {
                Debug.LogError("NO DATACONTROLLER!");
                return;
            }

            //Storing progress data in a new array to compair new progress data with the current progress data.
            ProgressData[] pData = dataController.progressData.ToArray();

            // Existing entries are cleared first, so each switch back to Main rebuilds the menu
            // instead of appending a second set of buttons.
            mainUI.ClearScene();

            //Adding all UI datasets as buttons to the menu
            for (int i = 0; i < dataController.UIDataSets.Length; i++)
            {
                ProgressData progressData = null;
                UIDataSet dataSet = dataController.UIDataSets[i];

                //Comparing topic names between progress data and ui data to determine wich progress data is linked to the ui data.
                for (int j = 0; j < pData.Length; j++)
                {
                    // Matching is by localization term, not list position, so progress entries may
                    // be in any order. When two entries share a term, the later one wins because
                    // the loop does not break.
                    if (pData[j].topicName == dataSet.topicName.mTerm)
                    {
                        progressData = pData[j];
                    }
                }

                //Adding a button with functionallty 
                mainUI.AddObject(
                      dataSet.backgroundImage,
                      dataSet.topicName,
                      dataSet.shortIntroduction,
                      dataSet.startButtonText,
                      onStartButtonClicked,
                      dataSet.topicName.mTerm,
                      i == 0 || (progressData != null && progressData.unlocked), // unlocking ondition for the first enty and then do we use a boolean to unlock the task/ui option.
                      "Complete the previous learning experience to unlock.");
            }

            // Going on with some extra buttons, these will be fixed locked to tasks that are not as mandatory to complete to proceed in the app.
            mainUI.AddObject(
                     ScoreOverviewBackground,
                     ScoreOverviewTitle,
                     ScoreOverviewExplaination,
                     ScoreOverviewButtonText,
                     onStartButtonClicked,
                     "SPC:ScoreOverview!!",
                     true,
                     "Complete the previous learning experience to unlock.");

            // The Score Overview and Credits entries always pass true, so they are unlocked
            // whatever the progress is. Their ids carry the "SPC:" prefix, which
            // onStartButtonClicked checks before treating an id as a topic term.
            mainUI.AddObject(
                    CreditBackground,
                     CreditTitle,
                     CreditExplaination,
                     CreditButtonText,
                     onStartButtonClicked,
                     "SPC:Credits",
                     true,
                     "Complete the previous learning experience to unlock.");
        }


        /// <summary>
        /// <para> Called when one of the button in the main UI scene is clicked. This function checks if the the title is one of the default ones, if so then the method
        /// changes the scene accordingly with a new UIController.SetScene(). But when none of the default titles does match the title it assumes that a unity learning
        /// module is selected with the selectet data in the data conrtoller. Once the parameters are determined it moves on to switch the scene.</para>
        /// </summary>
        /// <param name="arg">Title of the clicked button</param>
        private void onStartButtonClicked(string arg)
        {
            // Switching between default scenes by buttontitle arg.
            if (arg == "SPC:ScoreOverview!!")
            {
                UIController.GetInstance().SetScene(UIScene.ScoreOverview);
            }
            else if (arg == "SPC:Credits")
            {
                UIController.GetInstance().SetScene(UIScene.Credits);
            }
            else // No defaukt button clicked, then use the data in data controller.
            {
                // Any id that is not one of the two special ids is taken as a topic term. The
                // scene only switches when a dataset with that term exists, so an unknown term
                // leaves the menu as it is.
                UIDataSet currentDataSet = UIDataController.GetInstance().selectDatasetByTopic(arg);
                if (currentDataSet != null)
                {
                    UIController.GetInstance().SetScene(UIScene.Quiz);
                }
            }
        }

        /// <summary>Called when the start button is clicked on the start screen.</summary>
        /// <param name="arg">button title.</param>
        private void onStartScreenClicked(string arg)
        {
            // The clicked button's title is ignored, so any start-screen button leads to the main
            // menu.
            UIController.GetInstance().SetScene(UIScene.Main);
        }
    }

}
