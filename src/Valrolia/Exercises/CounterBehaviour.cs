/*
 * Plays a start sequence. Start hides all counters; CountAsync waits one frame, then shows each
 * counter in turn for interval seconds, hiding the previous one. The last counter is hidden at the
 * end, so 3 counters with an interval of 1 take about 3 s.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Valrolia.Exercises
{
    public class CounterBehaviour : MonoBehaviour
    {
        public GameObject[] counters;

        public float interval;

        void Start()
        {
            foreach (var counter in counters)
            {
                counter.SetActive(false);
            }
        }

        public IEnumerator CountAsync()
        {
            yield return null;

            // Assumes at least one counter is set in the inspector.
            counters[0].SetActive(true);

            yield return new WaitForSeconds(interval);

            for (var i = 1; i < counters.Length; i++)
            {
                counters[i - 1].SetActive(false);
                counters[i].SetActive(true);
                yield return new WaitForSeconds(interval);
            }

            counters.Last().SetActive(false);

        }
    }
}
