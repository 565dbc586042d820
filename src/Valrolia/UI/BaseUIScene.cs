using System.Collections.Generic;
using UnityEngine;

namespace Valrolia.UI
{
    public abstract class BaseUIScene : MonoBehaviour
    {
        [Header("Scene base")]
        [SerializeField]
        protected Valrolia.UI.BaseElements.BaseButton HomeButton;    //Reference to home button

        /// <summary>
        /// Filled by subclasses; ClearScene removes every entry and starts a fresh list.
        /// </summary>
        protected List<BaseUISceneObject> SceneObjects = new List<BaseUISceneObject>(); //All the objects in a scene

        //Awake script
        protected virtual void Awake()
        {
            if (HomeButton)
            {
                // The home button always reports the "HOME" ID and returns to the main scene.
                HomeButton.buttonClickedID = "HOME";
                HomeButton.OnClicked += HomeButton_OnClicked;
            }

        }

        //script when home button is clicked
        protected virtual void HomeButton_OnClicked(string obj)
        {
            UIController.GetInstance().SetScene(UIScene.Main);
        }

        //Clears the scene of all objects
        public virtual void ClearScene()
        {
            foreach (BaseUISceneObject sceneObject in SceneObjects)
                sceneObject.Remove();

            SceneObjects = new List<BaseUISceneObject>();
        }

        //Closes and destroys current scene
        public virtual void CloseScene()
        {
            // Destroy is deferred to frame end, so the scene stays usable until then.
            if (gameObject)
                Destroy(gameObject);
        }

        //Adds a new object with given parameters to the scene
        public virtual void AddObject(string name, string discription, Sprite image) { }

        //setup call
        public virtual void Setup() { }
    }
}
