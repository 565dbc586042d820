/*
 * Each frame, copies the active exercise's time left and score into the time and score texts.
 * Shows the portrait layout when the back button is clicked or the screen turns to portrait. A
 * static lookup finds an instance on first use.
 */
using Valrolia.Exercises;
using Valrolia.UI.BaseElements;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.UI.VR
{ 
    public class VRUIControler : MonoBehaviour
    {
        #region Fields
        private static VRUIControler instance;

        [SerializeField] private Text ScoreText, TimeText;
        [SerializeField] private BaseButton backButton;
        [SerializeField] private GameObject PortraitContianer, LandscapeContainer;
        #endregion

        public static VRUIControler GetInstance()
        {
            // Unity's null check also treats a destroyed instance as missing, so a later call
            // searches the scene again.
            if (!instance)
            {
                instance = FindObjectOfType<VRUIControler>();
            }
            return instance;
        }

        private void Awake()
        {
            backButton.OnClicked += BackButton_OnClicked;
        }

        private void BackButton_OnClicked(string obj)
        {
            PortraitContianer.SetActive(true);
            LandscapeContainer.SetActive(false);
        }

        #region methods
        private ScreenOrientation lastOrientation;

        private void OnEnable()
        {
            
        }

        public void SetTime(string time)
        {
            TimeText.text = time;
        }

        public void SetScore(string score)
        {
            ScoreText.text = score;
        }

        private void Update()
        {
            // With no controller or active exercise the text becomes empty; these writes each
            // frame also replace anything set through SetTime or SetScore.
            TimeText.text = ExerciseController.Instance?.ActiveExercise?.TimeLeft.ToString() ?? string.Empty;
            ScoreText.text = ExerciseController.Instance?.ActiveExercise?.CurrentScore.ToString() ?? string.Empty;

            // lastOrientation starts at the enum default, so the first frame with a different
            // orientation runs the switch; only Portrait changes the layout, and other
            // orientations are just recorded.
            if (lastOrientation != Screen.orientation)
            {
                switch (Screen.orientation)
                {
                    case ScreenOrientation.Portrait:
                        {
                            PortraitContianer.SetActive(true);
                            LandscapeContainer.SetActive(false);
                            Debug.Log("Portait");
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                lastOrientation = Screen.orientation;
            }
        }
        #endregion
    }
}
