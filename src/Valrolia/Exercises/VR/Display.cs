/*
 * Base class for text displays. Awake finds the child Text and calls Init for subclass setup.
 * Every frame, the result of GetDisplayText is written into that Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.VR
{
    public abstract class Display : MonoBehaviour
    {
        protected Text displayText;

        private void Awake()
        {
            displayText = GetComponentInChildren<Text>();
            // Init runs after displayText is assigned, so subclasses can rely on it.
            Init();
        }

        protected virtual void Init()
        {
        }

        private void Update()
        {
            displayText.text = GetDisplayText();
        }

        protected abstract string GetDisplayText();
    }
}
