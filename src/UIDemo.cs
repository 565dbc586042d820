/*
 * Drives a UIController through its scenes for testing, using number keys and scene-switch
 * callbacks. Start shows the start screen and wires its click to the main menu. After that, each
 * scene switch the controller raises goes to a handler that fills the new scene: the main menu
 * gets one entry per Inspector mock item, the quiz gets a back action to the main menu, and a
 * start screen gets the same click handler. Keys 0 to 5 change the scene directly.
 */
using Valrolia.UI;
using Valrolia.UI.Scenes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDemo : MonoBehaviour {

    public UIController controller;

    /// <summary>
    /// Rows edited in the Inspector; setupMainMenu reads image1, Title and Discription from each
    /// entry.
    /// </summary>
    [Serializable]
    public struct mockData
    {
        public Sprite image1, image2, image3, image4;
        public string Title, Discription, Discrition2, testText1, testText2, testText3, testText4;
    }

    [SerializeField]
    List<mockData> mock = new List<mockData>();

    private void Start()
    {
        controller.SetScene(UIScene.StartScreen);
        controller.OnSceneSwitch += Controller_OnSceneSwitch;

        // The cast throws InvalidCastException if the current scene object is not a StartScreen;
        // the same holds for each cast below.
        StartScreen instance = (StartScreen)controller.currentUIScene;
        instance.Setup(onStartscreenClick);

    }

    private void Controller_OnSceneSwitch(UIScene newScene, BaseUIScene sceneObject, Type type)
    {
        switch (newScene)
        {
            case UIScene.Main:
                {
                    Main instance = (Main)sceneObject;
                    setupMainMenu(instance);
                    break;
                }
            case UIScene.Quiz:
                {
                    Quiz instance = (Quiz)sceneObject;
                    // Pushes an action with ID "m" onto the quiz's back stack, so a back click
                    // calls onButton("m") and returns to Main.
                    instance.AddBackButtonAction(onButton,"m");
                    break;
                }
            case UIScene.StartScreen:
                {
                    StartScreen instance = (StartScreen)sceneObject;
                    instance.Setup(onStartscreenClick);
                    break;
                }
            case UIScene.VirtualReality:
                {
                    
                    break;
                }
            case UIScene.TaskComplete:
                {
                    
                    break;
                }
            default:
                break;
        }
    }

    void Update ()
    {
		if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            onStartscreenClick(string.Empty);
            Debug.Log(controller.getTypeCurrent());
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            controller.SetScene(UIScene.Quiz);

            Quiz instance = (Quiz)controller.currentUIScene;
            instance.AddBackButtonAction(onButton,"m");
            Debug.Log(controller.getTypeCurrent());
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            controller.SetScene(UIScene.StartScreen);
            StartScreen instance = (StartScreen)controller.currentUIScene;
            instance.Setup(onStartscreenClick);
            Debug.Log(controller.getTypeCurrent());
        }
        if(Input.GetKeyDown(KeyCode.Alpha4))
        {
            controller.SetScene(UIScene.VirtualReality);
            Debug.Log(controller.getTypeCurrent());
        }
        if(Input.GetKeyDown(KeyCode.Alpha5))
        {
            controller.SetScene(UIScene.TaskComplete);
        }
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            controller.SetScene(UIScene.Clear);
        }
    }


    /// <summary>
    /// Only "o" (Quiz) and "m" (Main) switch scenes; any other ID, such as the "l" or random IDs
    /// from setupMainMenu, falls to default and does nothing.
    /// </summary>
    void onButton(string s)
    {
        switch (s)
        {
            case "o":
                {
                    controller.SetScene(UIScene.Quiz);
                    break;
                }
            case "m":
                {
                    controller.SetScene(UIScene.Main);
                    break;
                }
            default:
                break;
        }
    }

    void onStartscreenClick(string s)
    {
        controller.SetScene(UIScene.Main);
    }

    void setupMainMenu(Main m)
    {
        for (int i = 0; i < mock.Count; i++)
        {
            // Entry 0 gets ID "o" and true for the boolean argument, entry 1 gets "l", and later
            // entries get the text of a random float; an empty mock list adds nothing.
            m.AddObject(mock[i].image1, mock[i].Title, mock[i].Discription, "Start",onButton,i == 0 ? "o": i ==1 ?"l": UnityEngine.Random.value.ToString(),i==0, "Complete the previous learning experience to unlock.");
        }
    }

}
