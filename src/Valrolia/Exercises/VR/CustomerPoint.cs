/*
 * A movement point that deactivates itself whenever it is enabled, and ignores both neighbour
 * toggling and move requests.
 */
using UnityEngine;

namespace Valrolia.Exercises.VR
{
    public class CustomerPoint : MovementPoint
    {
        private void OnEnable()
        {
            gameObject.SetActive(false);
        }

        public override void SetEnabled(bool enabled)
        {
        }

        public override void MoveToPoint()
        {
        }
    }
}
