/*
 * Holds the list of exercises and a single static Instance that other scripts use to reach the
 * active one. currentExercise indexes that list; ActiveExercise returns null when the index is out
 * of range, while Start assumes it is in range. OpenExercise activates and starts the matching
 * exercise and deactivates every other one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valrolia.Exercises
{
    public class ExerciseController : MonoBehaviour
    {
        [SerializeField]
        private List<BaseExercise> exercises;
        public int currentExercise;

        internal static ExerciseController Instance { get; private set; }

        public BaseExercise ActiveExercise
        {
            get
            {
                if (currentExercise >= 0 && currentExercise < exercises.Count)
                    return exercises[currentExercise];

                return null;
            }
        }

        public void OpenExercise(BaseExercise _exercise)
        {
            foreach (BaseExercise _e in exercises)
            {
                // A null argument matches nothing, so every exercise is deactivated.
                if (_exercise != null && _e == _exercise)
                {
                    _e.gameObject.SetActive(true);
                    _e.StartExercise();

                    continue;
                }

                _e.gameObject.SetActive(false);
            }
        }

        public int NumberOfExercises
        {
            get
            {
                return exercises.Count;
            }
        }

        /// <summary>
        /// Singleton
        /// </summary>
        private void Awake()
        {
            // A later copy destroys its whole GameObject, so the first instance stays in place.
            if (Instance != null)
            {
                Destroy(this.gameObject);
                this.gameObject.SetActive(false);

                return;
            }
            Instance = this;
        }
        private void Start()
        {
            ActiveExercise.gameObject.SetActive(true);
        }

        public BaseExercise GetExercise(string linkedID)
        {
            // Linear search that returns the first exercise whose link ID matches, or null if none
            // does.
            for (int i = 0; i < exercises.Count; i++)
            {
                if (exercises[i].ExerciseLinkID == linkedID)
                    return exercises[i];
            }
            return null;
        }
    }
}
