/*
 * A flying label spawned at the camera when the player attempts to label a product. The exercise
 * calls SetTarget right after Instantiate, before Start runs, to fill in the price label and
 * choose the mode. A hit flies to the product's tag and disappears on arrival. A miss flies to the
 * point the player looked at, then falls two units before disappearing. Each phase is capped at
 * timeToLive seconds. The sticker is also destroyed as soon as the product's tag object no longer
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class StickerGun : MonoBehaviour
    {
        private Vector3 cachedPosition;
        private Vector3 targetPosition;
        private Transform target;
        private Vector3 velocity;
        private Vector3 velocityDown;
        private bool shouldFallDown;

        [SerializeField] private Text productname;
        [SerializeField] private Text pricetag;
        [SerializeField] private Text pricetagBehindComma;
        [SerializeField] private List<Texture> overwriteDiscountTexture;
        [SerializeField] private List<Text> allTextComponents;
        [SerializeField] private MeshRenderer labelRenderer = null;

        /// <summary>
        /// Upper limit in seconds for each phase, the flight and the fall. After it, the sticker is
        /// destroyed even if it has not arrived.
        /// </summary>
        private float timeToLive = 5;

        private void Start()
        {
            cachedPosition = transform.position;
            StartCoroutine(FlyToTarget());
        }

        /// <summary>
        /// Used for a correct label: it flies to the tag's position at this moment and shows this
        /// product's price. For example, 3.99 shows 3 and 99.
        /// </summary>
        public void SetTarget(SignageProduct _target)
        {
            target = _target.TagObject.transform;
            targetPosition = target.position;
            productname.text = _target.ProductID;
            pricetag.text = Mathf.FloorToInt(_target.Price).ToString();
            pricetagBehindComma.text =
                Mathf.RoundToInt(100 * (_target.Price - Mathf.Floor(_target.Price))).ToString("00");
            labelRenderer.material.mainTexture = _target.IsDiscountProduct ? overwriteDiscountTexture[1] : overwriteDiscountTexture[0];
            foreach (var text in allTextComponents)
            {
                text.color = _target.IsDiscountProduct ? Color.white : Color.black;
            }
        }

        /// <summary>
        /// Used for a miss: it flies to the hit point but shows the active product's data, and sets
        /// shouldFallDown so it drops after arriving.
        /// </summary>
        public void SetTarget(SignageProduct _target, Vector3 _hitPos, SignageProduct _activeProduct)
        {
            target = _target.TagObject.transform;
            targetPosition = _hitPos;
            productname.text = _activeProduct.ProductID;
            pricetag.text = Mathf.FloorToInt(_activeProduct.Price).ToString();
            pricetagBehindComma.text =
                Mathf.RoundToInt(100 * (_activeProduct.Price - Mathf.Floor(_activeProduct.Price))).ToString("00");
            shouldFallDown = true;
            labelRenderer.material.mainTexture = _activeProduct.IsDiscountProduct ? overwriteDiscountTexture[1] : overwriteDiscountTexture[0];
            foreach (var text in allTextComponents)
            {
                text.color = _activeProduct.IsDiscountProduct ? Color.white : Color.black;
            }
        }

        private IEnumerator FlyToTarget()
        {
            yield return null;
            float timer = 0;

            while (timer < timeToLive)
            {
                timer += Time.deltaTime;
                // target is the product's tag transform. Once that object is destroyed, the
                // sticker goes too.
                if (target != null)
                {
                    transform.LookAt(targetPosition);
                    transform.position =
                        Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, 0.2f);

                    if (Vector3.Distance(transform.position, targetPosition) <= 0.01f)
                    {
                        // Destroy takes effect at the end of the frame, which also ends this
                        // coroutine.
                        if (!shouldFallDown)
                            Destroy(gameObject);
                        else
                        {
                            // The flight coroutine ends here so that only FallToGround moves the
                            // sticker from now on.
                            StartCoroutine(FallToGround());
                            yield break;
                        }
                    }
                }
                else
                {
                    Destroy(gameObject);
                }

                yield return null;
            }

            Destroy(gameObject);
        }

        private IEnumerator FallToGround()
        {
            // The sticker drops 2 units below where it landed; for example, a hit at y 1.5 falls
            // to y -0.5.
            targetPosition = new Vector3(targetPosition.x, targetPosition.y - 2.0f, targetPosition.z);
            float timer = 0;

            while (timer < timeToLive)
            {
                timer += Time.deltaTime;
                if (target != null)
                {
                    transform.position =
                        Vector3.SmoothDamp(transform.position, targetPosition, ref velocityDown, 0.5f);

                    if (Vector3.Distance(transform.position, targetPosition) <= 0.01f)
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    Destroy(gameObject);
                }

                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
