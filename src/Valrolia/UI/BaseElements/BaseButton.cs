using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Valrolia.UI.BaseElements
{
    /// <summary>
    /// This script gets added to any button that will be clicked in the system.
    /// It has methods that allow it to trigger an action towards other scripts.
    /// The action will be identified by a string ID variable (action type (buttonClickedID = variable)).
    ///
    /// The text and preferred width variables are used to identify how wide the preferred width of a text element within the button is.
    /// If there is no text element within the button, then those variables will be ignored, else they will resize the button accordingly based on the text field's preferred width.
    /// </summary>
    public class BaseButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// The clicked event - this event gets triggered when the button gets clicked on
        /// </summary>
        public event System.Action<string> OnClicked;

        /// <summary>
        /// Passed unchanged to OnClicked subscribers so one handler can tell buttons apart.
        /// </summary>
        public string buttonClickedID;      //used to identify an action to trigger after a click

        public TextMeshProUGUI text;        //used to identify if the button has text inside of it

        /// <summary>
        /// Colours are captured once in Awake; every tint multiplies these originals, so effects
        /// never accumulate.
        /// </summary>
        private Color[] graphicsStartColor;             //saves colors
        private Graphic[] graphics;                     //saves graphic Objects

        private bool hover, clicked;                    //Variables used to check if the mouse inputs

        private bool hoverAnimationComplete;            //animation timers
        private Vector2 textStartSize;                  //saves the recttransform size sizedelta
        private Vector2 preferredStartSize;              //saves the text preffered width size
        private float hoverTimer;
        private float clickedTimer;


        private const float hoverDuration = 0.25f;      //Animation duration variables
        private const float clickedDuration = 0.1f;
        /// <summary>
        /// Hover in runs ten times faster than hover out: 0.025 s in, 0.25 s out.
        /// </summary>
        private const float hoverEnterMult = 10f;

        private Color hoverColor = new Color(0.8f, 0.8f, 0.8f, 1f);     //Color variables
        private Color clickedColor = new Color(1, 1, 1, 0.5f);
        private Color disabledColor = new Color(1, 1, 1, 0.3f);

        public bool interactable = true;        //allows button to be clicked on? -> visualy and in code
        public bool animationsEnabled = true;   //enables buttonanimations, blocks new animations from overwriting

        protected virtual void Awake()
        {
            // Only Graphics present at Awake are tinted; children added later keep their own
            // colour.
            graphics = GetComponentsInChildren<Graphic>();                  //Get the graphics objects

            graphicsStartColor = new Color[graphics.Length];                // get al the colors

            for (int i = 0; i < graphics.Length; i++)
                graphicsStartColor[i] = graphics[i].color;

            if (text)
            {
                textStartSize = text.rectTransform.rect.size;               //get the rect size
                preferredStartSize = new Vector2(text.preferredWidth, text.preferredHeight);     //Save preferred size
            }
        }

        //script that gets called when the button is clicked
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                // When not interactable, clicks neither fire the event nor animate.
                OnClicked?.Invoke(buttonClickedID); //Invokes the OnClicked event - IF not null
                clicked = true;                     //Sets animation parameters
                clickedTimer = 0;
            }
        }

        //Set When button gets enabled in case the button has been disabled at the time
        // immediate change to avoid flickering
        private void OnEnable()
        {
            hover = false;
            clicked = false;
            clickedTimer = 0;
            hoverTimer = 0;


            // Applies the final tint immediately on enable so no stale colour shows for a frame.
            if (!interactable)
                for (int i = 0; i < graphics.Length; i++)
                    graphics[i].color = graphicsStartColor[i] * disabledColor;
            else
                for (int i = 0; i < graphics.Length; i++)
                    graphics[i].color = graphicsStartColor[i];
        }

        //script that gets called when the button is left
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            hover = false;
            hoverAnimationComplete = false;
        }

        //script that gets called when the button is hovered over
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            hover = true;
            hoverAnimationComplete = false;
        }

        //Updates the UI RectTransform sizeDelta to match the preffered width of a textcomponent
        public virtual void UpdateTextField()
        {
            if (!text)
                return;

            RectTransform r = (RectTransform)transform;

            // The button only grows with its text, never shrinks below its laid-out size; e.g.
            // text 40 wider than at Awake makes the button 40 wider.
            float diff = text.preferredWidth - preferredStartSize.x;

            if (diff > 0)
                r.sizeDelta = new Vector2(textStartSize.x + diff, textStartSize.y);
            else
                r.sizeDelta = textStartSize;
        }

        //Clears the button of its action
        public void ClearAction()
        {
            // Removes every subscriber, including ones added elsewhere, such as the home handler.
            OnClicked = null;
        }

        //Handles the animations for the button
        protected virtual void LateUpdate()
        {
            // With animations off, LateUpdate leaves colours alone so others can set them, for
            // example quiz answers.
            if (!animationsEnabled)
                return;

            if (interactable)
            {
                Color clickColor = Color.white;         // current color on click
                Color hoverColors = hover ? hoverColor : Color.white; // current color on hover

                if (clickedTimer > 0 || clicked)        // Animate if timer > 0 and not complete
                {
                    // Clicking rises five times faster than it decays: 0.02 s up to full tint, 0.1
                    // s back down.
                    clickedTimer += clicked ? (Time.deltaTime * 5) : -Time.deltaTime; // add to timer every frame
                    clicked = (clickedTimer < clickedDuration) && clicked;            // check if timer has reached limit
                    // The ratio can pass 1 or drop below 0; Color.Lerp clamps it.
                    clickColor = Color.Lerp(Color.white, clickedColor, clickedTimer / clickedDuration); // Lerp to desired color (animate)
                }

                if (!hoverAnimationComplete)                // Animate if not complete
                {
                    hoverTimer += hover ? Time.deltaTime * hoverEnterMult : -Time.deltaTime;    // add to timer every frame
                    hoverAnimationComplete = hover ? (hoverTimer > hoverDuration) : (hoverTimer < 0); // check if timer is complete
                    // Clamps the timer to its end value so the next hover starts from a consistent
                    // point.
                    hoverTimer = hoverAnimationComplete ? (hover ? hoverDuration : 0) : hoverTimer;
                    hoverColors = Color.Lerp(Color.white, hoverColor, hoverTimer / hoverDuration); // Lerp to desired collor (animate)
                }

                for (int i = 0; i < graphics.Length; i++)
                    graphics[i].color = graphicsStartColor[i] * clickColor * hoverColors;
            }
            else
            {
                for (int i = 0; i < graphics.Length; i++)
                {
                    graphics[i].color = graphicsStartColor[i] * disabledColor;
                }
            }
        }
    }
}
