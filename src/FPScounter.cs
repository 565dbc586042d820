/*
 * Runs an endless coroutine from Start that writes a frame-rate estimate into a UI text while time
 * scale is exactly 1, and a pause label otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FPScounter : MonoBehaviour
{
    private float count;
    public Text textObject;
    private string label = string.Empty;

    private IEnumerator Start()
    {
        while (true)
        {
            if (Time.timeScale == 1)
            {
                yield return new WaitForSeconds(0.1f);
                // This uses only the last frame's duration, with no averaging; for example, a
                // deltaTime of 0.02 gives 50.
                count = 1 / Time.deltaTime;
                label = "FPS :" + Mathf.Round(count);
                textObject.text = label;
            }
            else
            {
                label = "Pause";
                textObject.text = label;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
