/*
 * Builds a vertical column of title, image, body, bullet-point and spacer objects from paragraph
 * data by cloning inactive template objects into textContainer. Awake hides the templates, and
 * each clone is switched on explicitly. setMainTitle and then setText fill the column, and every
 * clone is recorded in textObjects. Clear destroys those clones and hides the screen, so the
 * screen can be refilled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.ObjectScenes.Quiz
{
    public class InfoScreen : MonoBehaviour
    {
        [SerializeField]
        private GameObject titlePrefab;
        [SerializeField]
        private GameObject bodyPrefab;
        [SerializeField]
        private GameObject spacePrefab;
        [SerializeField]
        private GameObject imagePrefab;
        [SerializeField]
        private GameObject bulletPointPrefab;
        [SerializeField]
        private RectTransform textContainer;
        [SerializeField]
        private GameObject Spacer;

        /// <summary>
        /// Every clone created here, so Clear can remove the content it added without touching the
        /// templates.
        /// </summary>
        private System.Collections.Generic.List<GameObject> textObjects;

        /// <summary>
        /// The templates sit under the container, so they are hidden here to keep them out of the
        /// layout. The null checks let a screen omit any template it does not use.
        /// </summary>
        private void Awake()
        {
            textObjects = new System.Collections.Generic.List<GameObject>();
            if(titlePrefab != null)
            titlePrefab.SetActive(false);
            if(bodyPrefab != null)
            bodyPrefab.SetActive(false);
            if(spacePrefab != null)
                spacePrefab.SetActive(false);
            if (imagePrefab != null)
                imagePrefab.SetActive(false);
            if (bulletPointPrefab != null)
                bulletPointPrefab.SetActive(false);
           
        }

        /// <summary>
        /// A null or empty title only shows the screen. Otherwise the title is followed by one
        /// spacer clone.
        /// </summary>
        public void setMainTitle(string firstTitle)
        {
            gameObject.SetActive(true);
            if(!string.IsNullOrEmpty(firstTitle))
            {
                GameObject newObject = Instantiate(titlePrefab, textContainer);
                newObject.SetActive(true);
                textObjects.Add(newObject);
                TMPro.TextMeshProUGUI tmpgui = newObject.GetComponent<TMPro.TextMeshProUGUI>();
                tmpgui.text = firstTitle;
                textObjects.Add(newObject);
                newObject = GameObject.Instantiate(spacePrefab, textContainer);
                newObject.SetActive(true);
                textObjects.Add(newObject);
            }
        }

        /// <summary>
        /// A spacer follows every paragraph except the last, so three paragraphs get two spacers.
        /// The layout is rebuilt immediately so the container has its final size in this same
        /// frame.
        /// </summary>
        public void setText(Controllers.UIData.Paragraph[] infoData)
        {
            for (int i = 0; i < infoData.Length; ++i)
            {
                setText(infoData[i], i < infoData.Length - 1);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(textContainer);
            LayoutRebuilder.ForceRebuildLayoutImmediate(textContainer);
        }

        /// <summary>
        /// Elements are added in a fixed order: title, then image, then body (split into bullets
        /// when hasList is set), then the optional spacer. The image test uses Unity's object
        /// truthiness, so a missing or destroyed sprite adds nothing.
        /// </summary>
        public void setText(Controllers.UIData.Paragraph infoData, bool useSpacer = false)
        {
            gameObject.SetActive(true);
            if (Spacer != null)
                Spacer.SetActive(true);
            if (infoData.title != null && !string.IsNullOrEmpty(infoData.title))
            {
                makeElement(titlePrefab, infoData.title);
            }
            if (infoData.image)
            {
                GameObject newObject = Instantiate(imagePrefab, textContainer);
                textObjects.Add(newObject);
                newObject.SetActive(true);
                Image image = newObject.GetComponent<Image>();
                image.sprite = infoData.image;
            }
            if (infoData.body != null && !string.IsNullOrEmpty(infoData.body))
            {
                if (infoData.hasList)
                {
                    parseBulletpoints(infoData.body);
                }
                else
                {
                    makeElement(bodyPrefab, infoData.body);
                }
            }
            if (useSpacer)
            {
                GameObject newObject = GameObject.Instantiate(spacePrefab, textContainer);
                textObjects.Add(newObject);
                newObject.SetActive(true);
            }
        }

        const char bulletpointStart = '•';
        const char bulletpointEnd = '\n';

        /// <summary>
        /// Runs a two-state scan: a bullet character switches to bullet mode, and a newline in
        /// bullet mode switches back. The buffered text goes out at each switch, and the marker
        /// characters themselves are dropped. "Intro•a\n•b" yields the body "Intro" and the bullets
        /// "a" and "b". A newline outside bullet mode stays inside the body text.
        /// </summary>
        public void parseBulletpoints(string text)
        {
            int length = text.Length;
            char[] chars = text.ToCharArray();
            bool bulletpointmode = false;
            System.Collections.Generic.List<char> buffer = new System.Collections.Generic.List<char>();
            string element;
            for (int i = 0; i < length; ++i)
            {
                if (bulletpointmode && chars[i] == bulletpointEnd)
                {
                    bulletpointmode = false;
                    if (buffer.Count > 0)
                    {
                        element = new string(buffer.ToArray());
                        buffer.Clear();
                        makeElement( bulletPointPrefab, element);
                    }
                    continue;
                }
                else if (!bulletpointmode && chars[i] == bulletpointStart)
                {
                    bulletpointmode = true;
                    if (buffer.Count > 0)
                    {
                        element = new string(buffer.ToArray());
                        buffer.Clear();
                        makeElement(bodyPrefab,element);
                    }
                    continue;
                }
                buffer.Add(chars[i]);
            }
            // Whatever remains is emitted unless empty, styled as a bullet if no newline closed it.
            if (buffer.Count > 0)
            {
                element = new string(buffer.ToArray());
                makeElement(bulletpointmode ? bulletPointPrefab : bodyPrefab, element);
            }
        }

        /// <summary>
        /// Only leading spaces are stripped: "  x" becomes "x". An all-space string still produces
        /// an element with empty text.
        /// </summary>
        private void makeElement(GameObject prefab, string text)
        {
            while(text.Length > 0 && text[0] == ' ')
            text = text.Remove(0, 1);
            GameObject newObject = Instantiate(prefab);
            newObject.SetActive(true);
            TMPro.TextMeshProUGUI tmpgui = newObject.GetComponent<TMPro.TextMeshProUGUI>();
            // The text component may sit on the clone itself or on one of its children.
            if (!tmpgui)
            {
                tmpgui = newObject.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            }
            tmpgui.text = text;
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            newObject.transform.SetParent(textContainer, false);
            textObjects.Add(newObject);
        }

        /// <summary>
        /// The list may still be null if this runs before Awake, so it is created here.
        /// </summary>
        public void Clear()
        {
            //disable all text.
            if (textObjects == null)
                textObjects = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < textObjects.Count; ++i)
            {
                // Destroy only takes effect at the end of the frame. Deactivating first removes
                // the object from the layout at once.
                if (textObjects[i] != null)
                    textObjects[i].SetActive(false);
                GameObject.Destroy(textObjects[i]);
            }
            textObjects.Clear();
            gameObject.SetActive(false);
            if (Spacer != null)
                Spacer.SetActive(false);
        }
    }
}
