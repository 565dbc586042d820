using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.VR
{
    /// <summary>
    /// Heads-up display for the player: reticle pointer, queued pop-up messages, counters and HUD
    /// point elements.
    /// </summary>
    public class PlayerUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject hudPoint;

        [SerializeField]
        private GameObject messageBox;

        [SerializeField]
        private CounterBehaviour counter;

        [SerializeField]
        private CountDownBehavior countDown;

        [SerializeField]
        private float fadeTime;

        private GvrReticlePointer pointer;
        private Queue<string> messages = new Queue<string>();

        private void Awake()
        {
            pointer = GetComponentInChildren<GvrReticlePointer>();
            // The reticle starts hidden; SetPointerEnabled must be called to show it.
            pointer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the state of the pointer.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public void SetPointerEnabled(bool enabled)
        {
            pointer.gameObject.SetActive(enabled);
        }


        /// <summary>
        /// Adds a given message to the UI to be shown to the player.
        /// </summary>
        /// <param name="message">The message.</param>
        public void AddMessage(string message)
        {
            // Messages are shown one at a time, in order, by ShowMessagesAsync; adding many just
            // lengthens the queue.
            messages.Enqueue(message);
        }

        /// <summary>
        /// Starts the countdown
        /// </summary>
        /// <param name="_on">if set to <c>true</c> [on].</param>
        /// <param name="_totalCountdownTime">The total countdown time.</param>
        public void CheckForCountDown(bool _on, float _timeLeft = 0, float _totalCountdownTime = 10)
        {
            countDown.CheckForCountDown(_on, _timeLeft, _totalCountdownTime);
        }

        /// <summary>
        /// Starts the counter to measure the VR exercises Coroutine
        /// </summary>
        public IEnumerator CountAsync()
        {
            yield return counter.CountAsync();
        }

        private void Start()
        {
            StartCoroutine(ShowMessagesAsync());
        }

        /// <summary>
        /// Task that handles the message queue
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowMessagesAsync()
        {
            // The box slides by offset while fading; startPos is 250 units above its resting
            // position, so t = 1 puts it back where it was laid out.
            var rectTransform = messageBox.GetComponent<RectTransform>();
            var offset = new Vector3(0, -250, 0);
            var startPos = rectTransform.localPosition - offset;

            while (true)
            {
                // Each message fades and slides in over fadeTime, stays for 1 s, then fades and
                // slides out before the next is dequeued.
                if (messages.Count > 0)
                {
                    var message = messages.Dequeue();
                    messageBox.GetComponentInChildren<Text>().text = message;

                    yield return TimestepAsync((t) =>
                    {
                        t = Mathf.SmoothStep(0, 1, t);
                        rectTransform.localPosition = startPos + t * offset;
                        messageBox.GetComponentInChildren<CanvasGroup>().alpha = t;
                    });

                    yield return new WaitForSeconds(1);

                    yield return TimestepAsync((t) =>
                    {
                        t = Mathf.SmoothStep(0, 1, t);
                        rectTransform.localPosition = startPos + (1 - t) * offset;
                        messageBox.GetComponentInChildren<CanvasGroup>().alpha = 1 - t;
                    });
                }

                yield return null;
            }
        }

        /// <summary>
        /// Task that steps the action from 0 to 1 over the fade time
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        private IEnumerator TimestepAsync(System.Action<float> action)
        {
            // fadeTime must be above zero; at zero the step is infinite or NaN and the loop ends
            // at once or never. With fadeTime 0.5 at 60 fps, t grows by about 0.033 per frame.
            for (var t = 0f; t < 1; t += Time.deltaTime / fadeTime)
            {
                action(t);
                yield return null;
            }

            // Ensures the end state is applied exactly at 1, since the loop exits before reaching
            // it.
            action(1);
        }

        /// <summary>
        /// Adds the hud element: points.
        /// </summary>
        /// <param name="element">The element.</param>
        public void AddHudElement(GameObject element)
        {
            Instantiate(element, hudPoint.transform);
        }

        /// <summary>
        /// Clears the points.
        /// </summary>
        public void ClearHud()
        {
            foreach (Transform element in hudPoint.transform)
                Destroy(element.gameObject);
        }
    }
}
