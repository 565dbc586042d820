/*
 * Shows one presentation part in either its correct state or one of several wrong states, each
 * with its own object, looping audio clip and feedback text. SetState hides the old state's
 * object, picks the new state, restarts the AudioSource with that state's clip and shows the new
 * object. PresentationExercise reads CurrentState to decide how a click is scored.
 */
using I2.Loc;
using UnityEngine;

namespace Valrolia.Exercises.Presentation
{
    public class PresentationItem : MonoBehaviour
    {
        [System.Serializable]
        public class PresentationState
        {
            public GameObject presentation;
            public AudioClip audioClip;
            public LocalizedString m_feedback;
            public string feedback
            {
                get
                {
                    return m_feedback.ToString();
                }
            }
            public bool correct;
        }

        [SerializeField]
        private PresentationState correctState;

        [SerializeField]
        private PresentationState[] wrongStates;

        private PresentationState activeState;
        public PresentationState CurrentState
        {
            get
            {
                return activeState;
            }
        }
        /// <summary>
        /// Starts in the correct state, with every wrong state's object hidden.
        /// </summary>
        public void Awake()
        {
            activeState = correctState;
            correctState.presentation.SetActive(true);
            foreach (var item in wrongStates)
                item.presentation.SetActive(false);
        }

        /// <summary>
        /// Stops and clears the item's audio so nothing keeps looping while the item is disabled.
        /// </summary>
        public void OnDisable()
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source)
            {
                source.loop = true;
                source.Stop();
                source.clip = null;
                source.volume = 0.02f;
            }
        }

        /// <summary>
        /// On re-enable, restarts the active state's clip, if it has one, at the same low volume
        /// SetState uses.
        /// </summary>
        private void OnEnable()
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source)
            {
                source.loop = true;
                source.Stop();
                source.clip = null;
                source.volume = 0.02f;

                if (activeState.audioClip)
                {
                    source.clip = activeState.audioClip;
                    source.Play();
                    source.volume = 0.02f;
                }
            }
        }

        public void SetState(bool correct)
        {
            if (activeState != null)
                activeState.presentation.SetActive(false);

            if (correct)
                activeState = correctState;
            else
                activeState = wrongStates[Random.Range(0, wrongStates.Length)];

            AudioSource source = GetComponent<AudioSource>();
            if (source)
            {
                source.loop = true;
                source.Stop();
                source.clip = null;
                source.volume = 0.02f;

                if (activeState.audioClip)
                {
                    source.clip = activeState.audioClip;
                    source.Play();
                    source.volume = 0.02f;
                }
            }
            activeState.presentation.SetActive(true);
        }
    }
}
