/*
 * Drives one product in the promotion exercise. SetData configures it, RotateProduct turns it with
 * an animated rotation, and PlaceObject drops it under gravity onto a grid target. Only a product
 * whose ID and rotation are both Correct at the moment of placement is assigned to the target.
 * After the fall, such a product snaps to the target's world position and raises PlacedCorrectly;
 * any other product raises PlacedIncorrectly with a hint and is destroyed. Each coroutine is
 * stopped before it is restarted, so at most one rotation and one fall move the transform at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Valrolia.Exercises.Promotion
{
    public class PromotionProduct : MonoBehaviour
    {
        /// <summary>
        /// Yaw in degrees for each rotation state, read by SetData and RotateTowardsAngle. Every
        /// state that can occur needs an entry here, or the dictionary lookup throws.
        /// </summary>
        private Dictionary<ProductRotationState, float> rotationAngles = new Dictionary<ProductRotationState, float>
        {
            {ProductRotationState.Correct, 0},
            {ProductRotationState.TwistedLeft, 90},
            {ProductRotationState.TwistedBack, 180},
            {ProductRotationState.TwistedRight, -90}
        };

        [SerializeField] private LocalizedString wasThatFront;
        [SerializeField] private LocalizedString wrongProduct;


        [Space(10)] [SerializeField] private ProductID productID;
        [SerializeField] private ProductRotationState rotationState = ProductRotationState.Correct;
        [SerializeField] private bool placed;
        private bool placedCorrectly;
        private float currentRotation;

        private Coroutine rotationRoutine;
        private Coroutine droppingRoutine;

        public ProductID ProductID => productID;
        public ProductRotationState RotationState => rotationState;
        public bool Placed => placed;

        public event System.Action PlacedCorrectly;
        public event System.Action<string> PlacedIncorrectly;

        private GridTarget target;
        private PromotionExercise manager;

        /// <summary>
        /// Must be called before PlaceObject, which reads manager to find the grid. The rotation is
        /// applied at once here, with no animation.
        /// </summary>
        public void SetData(ProductID _id, ProductRotationState _rotState, bool _placed, PromotionExercise _manager)
        {
            manager = _manager;
            productID = _id;
            rotationState = _rotState;
            placed = _placed;

            transform.rotation = Quaternion.Euler(0, rotationAngles[_rotState], 0);
        }

        /// <summary>
        /// Any rotation still running is stopped first, so two coroutines never lerp the rotation
        /// toward different angles at the same time.
        /// </summary>
        public void RotateProduct()
        {
            rotationState = rotationState.Next();
            if (rotationRoutine != null)
            {
                StopCoroutine(rotationRoutine);
                rotationRoutine = null;
            }

            rotationRoutine = StartCoroutine(RotateTowardsAngle(rotationState));
        }

        public void PlaceObject(GridTarget _target, Transform _spawn)
        {
            // Correctness is decided here, at placement, and is stored in placedCorrectly for
            // DropProduct to act on once the fall ends.
            if (productID == ProductID.Correct && rotationState == ProductRotationState.Correct)
            {
                _target.assignedProduct = this;
                placedCorrectly = true;
            }

            target = _target;
            placed = true;
            // The straight-line distance from the spawn point to the target's world position (grid
            // corner plus the target's local offset) sets how far the product falls.
            var dropDistance = Vector3.Distance(manager.GridBottomLeftCorner.position + _target.localPosition,
                _spawn.position);

            if (droppingRoutine != null)
            {
                StopCoroutine(droppingRoutine);
                droppingRoutine = null;
            }

            droppingRoutine = StartCoroutine(DropProduct(dropDistance));
        }

        private IEnumerator RotateTowardsAngle(ProductRotationState _state)
        {
            float timer = 0;
            
                
            while (timer < 1)
            {
                // The timer grows by 3 per second, so the turn lasts about a third of a second.
                // Quaternion.Lerp clamps its factor, so the last frame lands exactly on the target
                // angle.
                timer += 3 * Time.deltaTime;
                transform.rotation = Quaternion.Lerp(transform.rotation,
                        Quaternion.Euler(0, rotationAngles[_state], 0), timer);
                yield return null;
            }
        }

        private IEnumerator DropProduct(float _dropDistance)
        {
            float timer = 0;
            // This is free-fall time, the square root of 2d/g. For example, a distance of 4.903325
            // gives sqrt(4.903325 / 0.5 / 9.80665) = 1 second.
            float dropTime = Mathf.Pow(_dropDistance / 0.5f / 9.80665f,0.5f);
            
                
            while (timer < 1)
            {
                timer += Time.deltaTime / dropTime;
                timer = Mathf.Clamp01(timer);
                // The height is -½·g·t². Because timer is clamped to 1, the last frame sits
                // exactly at -dropDistance. With a dropTime of 1 s, that is about -4.9.
                var yPosition = -( 0.5f * 9.80665f * Mathf.Pow(timer * dropTime, 2));
                Debug.Log(yPosition);
                transform.localPosition = new Vector3(transform.localPosition.x,yPosition, transform.localPosition.z);
                yield return null;
            }

            if (!placedCorrectly)
            {
                // A correct product that was only rotated wrongly gets the wasThatFront hint; any
                // other product gets wrongProduct.
                PlacedIncorrectly?.Invoke(productID == ProductID.Correct ? wasThatFront : wrongProduct);
                Destroy(gameObject);
            }
            else
            {
                PlacedCorrectly?.Invoke();
                // A correct product snaps to the exact grid position, so its final place does not
                // depend on the fall's local-space arithmetic.
                transform.position = manager.GridBottomLeftCorner.position + target.localPosition;
            }
        }
    }
}
