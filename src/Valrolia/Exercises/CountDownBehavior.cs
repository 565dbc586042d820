/*
 * Shows or hides the countdown fill and clock images; when shown, the fill is the share of the
 * countdown left, for example 4 of 10 s gives 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises
{
    public class CountDownBehavior : MonoBehaviour
    {
        [SerializeField]
        private Image fillImage;
        [SerializeField]
        private Image clockImage;

        public void CheckForCountDown(bool _on, float _timeLeft = 0, float _totalCountdownTime = 0)
        {
            fillImage.gameObject.SetActive(_on);
            clockImage.gameObject.SetActive(_on);
            if (!_on)
                return;

            fillImage.fillAmount = _timeLeft / _totalCountdownTime;
        }
    }
}
