/*
 * A node in a graph of points the VR player can move to. Each point starts inactive. SetEnabled
 * shows or hides its listed neighbours, and MoveToPoint moves the player to this point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valrolia.Exercises.VR
{
    public class MovementPoint : MonoBehaviour
    {
        [SerializeField] private List<MovementPoint> neighbours = null;

        public List<MovementPoint> Neighbours => neighbours;

        private void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the neighbours change state; this point's own active state is left as it is.
        /// </summary>
        public virtual void SetEnabled(bool enabled)
        {
            foreach (var _point in neighbours)
            {
                _point.gameObject.SetActive(enabled);
            }
        }

        public virtual void MoveToPoint()
        {
            VR.Player.Instance.MoveToPosition(this);
        }
    }
}
