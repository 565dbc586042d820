/*
 * Credits scene: wires the back button and fills an InfoScreen with the page title and paragraphs.
 * Once the content exists, the listed ContentSizeFitters are switched on.
 */
using Valrolia.Controllers.UIData;
using Valrolia.UI.BaseElements;
using Valrolia.UI.ObjectScenes.Quiz;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.Scenes
{
    public class Credits : BaseUIScene
    {
        [SerializeField]
        private BaseButton backButton;

        [SerializeField]
        private InfoScreen screenData;

        [SerializeField]
        private ContentSizeFitter[] contentSizeFitters;

        public override void Setup()
        {
            backButton.OnClicked += HomeButton_OnClicked;
        }

        public void SetScreenData(InfoPageData infoPageData)
        {
            screenData.setMainTitle(infoPageData.title);
            screenData.setText(infoPageData.paragraphs);
            // The fitters are enabled only after the content is added, so they size to the filled
            // text.
            foreach (ContentSizeFitter f in contentSizeFitters)
                f.enabled = true;
        }
    }
}
