/*
 * A MonoBehaviour with no fields or methods, so it adds no behaviour.
 */
using UnityEngine;

namespace Valrolia.Exercises.Promotion
{
    public class PromotionInputController : MonoBehaviour
    {

    }
}
