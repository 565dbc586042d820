/*
 * Keeps a single controller that swaps UI scenes. SetScene closes the current scene, loads the new
 * scene's prefab from Resources by enum key and parents it to the main canvas, then raises
 * OnSceneSwitch. At startup, Start clears the main canvas except for the background, parks a start
 * screen on the startup canvas, and then loads the default scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valrolia.UI
{
    public class UIController : MonoBehaviour
    {
        private static UIController instance;

        /// <summary>
        /// Keep has no entry because SetScene never looks it up. Any other scene value missing here
        /// makes the lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<UIScene, string> ScenePaths = new Dictionary<UIScene, string>()
        {
            { UIScene.Main, "UIScenes/Main" },
            { UIScene.Quiz, "UIScenes/Quiz" },
            { UIScene.StartScreen, "UIScenes/StartScreen" },
            { UIScene.VirtualReality, "UIScenes/VirtualReality" },
            { UIScene.TaskComplete, "UIScenes/CompletionScreen" },
            { UIScene.ScoreOverview, "UIScenes/ScoreOverview" },
            { UIScene.Credits, "UIScenes/Credits" }
        };

        [SerializeField]
        private Canvas mainCanvas;

        [SerializeField]
        private Canvas startupCanvas;

        [SerializeField]
        private GameObject background;
        public UIScene defaultScene = UIScene.StartScreen;

        public event Action<UIScene, BaseUIScene, Type> OnSceneSwitch;

        [Util.ReadOnly]
        public BaseUIScene currentUIScene;

        public string GVR_viewerprofile;

        /// <summary>
        /// The cached instance is used while it is alive. If it is unset or destroyed, the
        /// controller is found by searching the scene.
        /// </summary>
        public static UIController GetInstance()
        {
            if (!instance)
            {
                instance = FindObjectOfType<UIController>();
            }
            return instance;
        }

        public void Awake()
        {
            instance = this;
            this.enabled = true;
        }

        public void Start()
        {
            // Destroy is deferred, so the child indices stay valid for the whole loop.
            for (int childCount = mainCanvas.transform.childCount, i = 0; i < childCount; i++)
            {
                if (background.transform != mainCanvas.transform.GetChild(i))
                    GameObject.Destroy(mainCanvas.transform.GetChild(i).gameObject);
            }

            SetScene(UIScene.StartScreen);

            // Clearing currentUIScene before the next SetScene stops that call from closing the
            // start screen, so it stays on the startup canvas beneath the main one.
            currentUIScene.transform.SetParent(startupCanvas.transform, false);
            currentUIScene = null;
            SetScene(defaultScene);
        }

        public void SetScene(UIScene newScene)
        {
            if (currentUIScene != null)
            {
                currentUIScene.CloseScene();
            }

            // After a Keep request, no scene is current.
            currentUIScene = null;

            if (newScene != UIScene.Keep)
            {
                var newSceneObject = Instantiate(Resources.Load<GameObject>(ScenePaths[newScene]));
                newSceneObject.SetActive(true);


                newSceneObject.transform.SetParent(mainCanvas.transform, false);
                newSceneObject.transform.localPosition = Vector3.zero;

                currentUIScene = newSceneObject.GetComponent<BaseUIScene>();


                // Listeners receive the enum value, the new scene component and its runtime type.
                if (OnSceneSwitch != null)
                {
                    OnSceneSwitch(newScene, currentUIScene, currentUIScene.GetType());
                }
            }
        }

        public Type getTypeCurrent()
        {
            return currentUIScene.GetType();
        }

        public void toggleCanvas(bool state)
        {
            mainCanvas.gameObject.SetActive(state);
        }
    }
}
