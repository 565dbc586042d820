/*
 * Per-stage settings that SignageExercise reads: where the player stands, how many seconds the
 * stage adds, how many products must be labelled, and how many of those become discounts.
 */
using Valrolia.Exercises.VR;
using UnityEngine;
using UnityEngine.UI;

namespace Valrolia.Exercises.Signage
{
    public class SignageStage : MonoBehaviour
    {
        [SerializeField] private MovementPoint linkedMovementPoint;
        [SerializeField] private int secondsAdded;
        [SerializeField] private int missingTags;
        [SerializeField] private int amountOfDiscounts;

        public MovementPoint LinkedMovementPoint => linkedMovementPoint;

        public int SecondsAdded => secondsAdded;

        public int MissingTags => missingTags;

        public int AmountOfDiscounts => amountOfDiscounts;
    }
}
