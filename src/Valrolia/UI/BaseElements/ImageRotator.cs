using UnityEngine;

namespace Valrolia.UI.BaseElements
{
    /// <summary>
    /// Rotates the image constantly, following a curve.
    /// </summary>
    public class ImageRotator : MonoBehaviour
    {
        private float timer;                    //timer variable

        [Range(0, 360), SerializeField]
        private float offsetRotation;           // Beginning rotation

        [SerializeField]
        private AnimationCurve curve = new AnimationCurve();    //Rotation curve

        [SerializeField]
        private float duration = 1;             //Duration of animation

        private void Update()
        {
            transform.rotation = Quaternion.Euler(0, 0,
                curve.Evaluate(timer / duration) * 360 + offsetRotation);   //Sets new rotation

            // Wraps to 0 rather than carrying over, so each loop restarts exactly at the curve
            // start.
            timer = ((Time.deltaTime + timer) > duration) ? (0) : (timer + Time.deltaTime);  //Adjusts timer variable to loop animation
        }
    }
}
