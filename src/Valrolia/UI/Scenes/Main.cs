/*
 * Main menu scene. AddObject clones a hidden template into topic cards. OnEnable shows or hides
 * notification icons from a flag saved in PlayerPrefs. The scene slides itself sideways by 250
 * units to open or close a language settings panel. Each slide is a coroutine, and every button
 * handler stops running coroutines first, so only one slide moves the panel at a time.
 */
using System;
using System.Collections;
using System.Linq;
using Valrolia.UI.ObjectScenes.Main;
using UnityEngine;

namespace Valrolia.UI.Scenes
{
    public class Main : BaseUIScene
    {
        [SerializeField]
        private I2.Loc.LocalizedString completePreviousExerices;
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private TopicObject topicObjectPrefab;
        [SerializeField]
        private RectTransform settingsContainer;
        private RectTransform rectTransform;
        [SerializeField]
        private GameObject[] notificationIcons;

        private void Start()
        {
            // The template stays hidden, and each clone is activated in AddObject.
            topicObjectPrefab.gameObject.SetActive(false);
            rectTransform = GetComponent<RectTransform>();
        }
        private void OnEnable()
        {
            if (PlayerPrefs.HasKey("cardboardprofile") && PlayerPrefs.GetInt("cardboardprofile") == 1)
            {
                // All is used only for its side effect. The lambda returns true, so every element
                // is visited.
                notificationIcons.All(a => { a.SetActive(false); return true; });
            }
            else
            {
                notificationIcons.All(a => { a.SetActive(true); return true; });
            }
        }

        /// <summary>
        /// The clone is parented with worldPositionStays false and registered in SceneObjects.
        /// </summary>
        public void AddObject(Sprite background, string titleText, string description, string buttonText, Action<string> onButtonClicked, string buttonClickedID, bool unlocked, string lockText = "Complete the previous learning experience to unlock.")
        {
            GameObject obj = Instantiate(topicObjectPrefab.gameObject);
            TopicObject topicObject = obj.GetComponent<TopicObject>();


            obj.SetActive(true);

            obj.transform.SetParent(container, false);
            topicObject.SetContent(background, titleText, description, buttonText, onButtonClicked, buttonClickedID, unlocked, completePreviousExerices);
            SceneObjects.Add(topicObject);
        }


        /// <summary>
        /// All PlayerPrefs are wiped, then the Main scene is reloaded through the controller, which
        /// closes this instance and builds a fresh one.
        /// </summary>
        public void RemovePrefs()
        {
            PlayerPrefs.DeleteAll();
            UIController.GetInstance().SetScene(UIScene.Main);
        }

        public void OnButtonPressCloseLanguage(string _language = null)
        {
            StopAllCoroutines();
            StartCoroutine(CloseLanguages(_language));
        }

        public void OnButtonPressLanguage()
        {
            settingsContainer.gameObject.SetActive(true);
            // As on closing, a running slide is stopped first.
            StopAllCoroutines();
            StartCoroutine(OpenLanguages());
        }

        public void OnButtonPressCardboardProfile()
        {
            // The flag is saved before the reload, so the new instance's OnEnable hides the
            // notification icons.
            PlayerPrefs.SetInt("cardboardprofile", 1);
            UIController.GetInstance().SetScene(UIScene.Main);
            Application.OpenURL("http://wwgc.page.link/BCES");
        }

        /// <summary>
        /// The target is 250 units left of the current position. Each frame moves 10% of the
        /// remaining distance, so from x = 250 the loop ends when 250 × 0.9ⁿ drops below 1, after
        /// about 53 frames. Only then is the panel hidden and the language changed, if one was
        /// given and is not already active. Finally the position snaps to exactly zero.
        /// </summary>
        IEnumerator CloseLanguages(string _language)
        {
            Vector2 targetPos = rectTransform.anchoredPosition - new Vector2(250, 0);

            while (rectTransform.anchoredPosition.x >= 1)
            {
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, targetPos, 0.1f);
                yield return new WaitForEndOfFrame();
            }
            settingsContainer.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(_language) && !LanguageChanger.IsLanguageAlreadyActive(_language))
            {
                LanguageChanger.SetLanguage(_language);
            }
            rectTransform.anchoredPosition = Vector2.zero;
            yield return null;
        }

        IEnumerator OpenLanguages()
        {

            // The open position is fixed, as the closed one is, so a second press does not slide
            // past it.
            Vector2 targetPos = new Vector2(250, 0);

            // Starting from x = 0, the 10% steps pass 249 after about 53 frames, and the position
            // then snaps to 250.
            while (rectTransform.anchoredPosition.x <= 249)
            {
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, targetPos, 0.1f);
                yield return new WaitForEndOfFrame();
            }
            rectTransform.anchoredPosition = targetPos;
            yield return null;
        }
    }
}
