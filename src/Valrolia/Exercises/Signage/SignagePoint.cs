/*
 * A point that shows a tag with supplied text and exposes fixed feedback and tag strings. The tag
 * object is hidden in Awake. StickTag only shows the tag when stick is true; a false call leaves
 * it as it is. The feedback properties return the localized strings' text.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class SignagePoint : MonoBehaviour
    {
        [SerializeField] private LocalizedString correctMessage;
        [SerializeField] private LocalizedString wrongMessage;
        [SerializeField] private GameObject tagObject;
        [SerializeField] private string tagMessage;

        public string CorrectAssessmentFeedback => correctMessage;
        public string WrongAssessmentFeedback => wrongMessage;
        public string Tag => tagMessage;

        private void Awake()
        {
            tagObject.SetActive(false);
        }

        public void StickTag(string tag, bool stick)
        {
            if (stick)
            {
                tagObject.SetActive(true);
                tagObject.GetComponentInChildren<Text>().text = tag;
            }
        }
    }
}
