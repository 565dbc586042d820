    /*
     * Abstract base for a timed VR exercise. StartExercise resets the state and runs a coroutine
     * that places the player, schedules random customer interruptions, calls Prepare, starts the
     * music, plays the counter, adds HUD elements, calls OnStart and raises Started. It then
     * advances the timer every unpaused frame until Running turns false. Time left is timeLimit
     * minus elapsed time minus a masked reserve, which UnmaskTime releases during play.
     * StopExercise cancels interruptions, calls OnEnd, raises Stopped and clears the HUD and
     * displays. Subclasses supply Prepare, OnStart, OnPause and OnEnd.
     */
    using Valrolia.Exercises.VR;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

namespace Valrolia.Exercises
{
    public abstract class BaseExercise : MonoBehaviour
    {
        [Tooltip("Linked ID. So other scripts know what to start and it's not order depending")]
        public string ExerciseLinkID;
        [Tooltip("The maximum amount of time for this exercise in seconds, including masked time")]
        [SerializeField]
        private int timeLimit;

        [Tooltip("The amount of time which is initially not available, but might be added later in the exercise.")]
        [SerializeField]
        private int maskedTime;
        [Tooltip("Starting position for this exercise")]
        [SerializeField]
        private MovementPoint startPosition;

        [SerializeField]
        [Header("Random customer options")]
        CustomerBehaviour customer;
        [SerializeField]
        private int numberOfInterruptions;

        protected int NumberOfInterruptions => numberOfInterruptions;

        protected int RemainingInterruptions { get; private set; }

        public int CurrentScore { get; protected set; }

        public bool Paused { get; private set; }

        public bool Running { get; private set; }

        [Header("Exercise HUD elements")]
        [SerializeField]
        private List<GameObject> hudElements;

        /// <summary>
        /// Example: timeLimit 120, maskedTime 30 and 50 s elapsed give 40 s left; UnmaskTime(10)
        /// raises this to 50. The result never goes below 0.
        /// </summary>
        public float TimeLeft => Mathf.Max(0, timeLimit - timePast - activeTimeMask);
        public float TimePast => Mathf.Max(0, timePast);

        public event EventHandler Started;
        public event EventHandler Stopped;

        protected abstract void Prepare();
        protected abstract void OnStart();
        protected abstract void OnPause(bool paused);
        protected abstract void OnEnd();

        [Header("Sounds")]
        [SerializeField]
        private AudioClip backGroundMusic;
        [SerializeField]
        private AudioClip timeOutWarning;
        [SerializeField]
        private AudioClip successSound;
        [SerializeField]
        private AudioClip failureSound;
        protected AudioClip SuccessClip => successSound;
        protected AudioClip FailureClip => failureSound;

        [SerializeField] private GameObject rewardPrefab;
        protected GameObject RewardPrefab => rewardPrefab;

        [SerializeField] protected int HelpCustomerCorrectReward = 500;

        [Header("Base Rewards")]
        [SerializeField]
        protected int timeScoreMultiplier;

        [Header("Performance: Specific object toggle")]
        [SerializeField]
        private GameObject[] objectsToDisable;
        [SerializeField]
        private GameObject[] objectsToEnable;
        Coroutine interruptionsCoroutine;

        VR.Display[] displays;


        float timePast;
        /// <summary>
        /// Reset to maskedTime on each start and reduced by UnmaskTime.
        /// </summary>
        private float activeTimeMask;


        /// <summary>
        /// A second call while running is ignored. The Display children, including inactive ones,
        /// are found once and cached for StopExercise.
        /// </summary>
        public void StartExercise()
        {
            if (Running)
            {
                return;
            }
            ToggleSpecificObjects(ref objectsToDisable, true); 
            
            if (displays == null)
                displays = GetComponentsInChildren<VR.Display>(true);
            foreach (var display in displays)
            {
                display.gameObject.SetActive(true);
            }

            Running = true;
            Paused = false;
            activeTimeMask = maskedTime;
            timePast = 0;
            CurrentScore = 0;
            // objectsToDisable stay off for the whole run, and StopExercise switches them back on.
            ToggleSpecificObjects(ref objectsToDisable, false);
            ToggleSpecificObjects(ref objectsToEnable, true);
            StartCoroutine(StartExerciseAsync());
        }
        void ToggleSpecificObjects(ref GameObject[] _list, bool _active)
        {
            foreach (var g in _list)
            {
                g.SetActive(_active);
            }
        }

        /// <summary>
        /// Running is cleared first so that the timer loop and InterruptAsync stop on their next
        /// check. OnEnd runs before Stopped, so handlers of Stopped see the subclass's finished
        /// state.
        /// </summary>
        public void StopExercise()
        {
            if (!Running)
            {
                return;
            }
            Running = false;
            if (interruptionsCoroutine != null)
            {
                StopCoroutine(interruptionsCoroutine);
            }

            OnEnd();
            Stopped?.Invoke(this, new EventArgs());

            Player.Instance.PlayerUI.SetPointerEnabled(false);
            Player.Instance.PlayerUI.ClearHud();
            foreach (var display in displays)
            {
                display.gameObject.SetActive(false);
            }
            ToggleSpecificObjects(ref objectsToDisable, true);
            Player.Instance.StopBGM();
            RemainingInterruptions = 0;
        }

        public void AddPoints(int points)
        {
            CurrentScore += points;
        }

        /// <summary>
        /// Stops the warning effect when the added time lifts TimeLeft from 10 s or less to above
        /// 10 s. For example, 8 s left plus 5 s gives 13 s and stops the effect.
        /// </summary>
        public void UnmaskTime(int seconds)
        {
            if (TimeLeft <= 10 && TimeLeft + seconds > 10)
            {
                Player.Instance.StopEffect();
            }

            activeTimeMask -= seconds;
        }

        /// <summary>
        /// While paused, timePast does not grow, so the timer and the scheduled customer arrivals
        /// both wait.
        /// </summary>
        public void Pause()
        {
            Paused = true;
            OnPause(true);
        }

        public void Resume()
        {
            Paused = false;
            OnPause(false);
        }

        /// <summary>
        /// Spreads the customers over the time limit. Example: timeLimit 120 gives a span of 115 -
        /// 5 = 110 s. The fit is (int)(110/16 - 0.5) = 6, capped by numberOfInterruptions, say 3.
        /// The gap is then 36.67 s with up to 20.67 s of jitter, so customer i arrives between 5 +
        /// 36.67i and 25.67 + 36.67i seconds. Each window ends before the next begins, so the times
        /// are in ascending order. A count of 0 or less schedules nothing.
        /// </summary>
        private void AddInterruptions()
        {
            float explanationDuration = 5;
            float epsilon = 5;
            float minimumGap = 16;

            float minimumOffset = explanationDuration;
            float maximumStart = timeLimit - epsilon;

            int interruptionsCount = (int)((maximumStart - minimumOffset) / minimumGap - 0.5f);
            interruptionsCount = Math.Min(interruptionsCount, numberOfInterruptions);

            float regularGap = (maximumStart - minimumOffset) / interruptionsCount;
            double gapJitter = regularGap - minimumGap;

            var timestamps = new List<int>();
            var rnd = new System.Random();
            for (int i = 0; i < interruptionsCount; i++)
            {
                var startCandidate = i * regularGap + minimumOffset;

                int startTime = (int)(startCandidate + rnd.NextDouble() * gapJitter);
                timestamps.Add(startTime);
            }

            RemainingInterruptions += timestamps.Count;
            interruptionsCoroutine = StartCoroutine(InterruptAsync(timestamps));

            if (interruptionsCount < numberOfInterruptions)
            {
                Debug.LogWarning("Warning, not enough time left to scedule all requested customers.");
            }
            Debug.Log("Interrupts planned for: [" + string.Join(",", timestamps) + "]");
        }

        /// <summary>
        /// Waits for each timestamp in order, measured by timePast. A stopped exercise ends the
        /// coroutine before any further customer is spawned.
        /// </summary>
        private IEnumerator InterruptAsync(List<int> interruptTimestamps)
        {
            foreach (var interruptTimestamp in interruptTimestamps)
            {
                yield return new WaitUntil(() => timePast >= interruptTimestamp);
                if (!Running)
                {
                    yield break;
                }

                RemainingInterruptions--;

                Debug.Log(((int)timePast) + ": customer interrupt!");


                var playerPoint = Player.Instance.CurrentPosition;
                // Prefers a neighbouring CustomerPoint. Otherwise the customer goes halfway to the
                // first neighbour and 0.5 to the side in the horizontal plane; for a neighbour 2
                // units along +x, that is player + (1, 0, -0.5).
                var customerPoint = playerPoint.Neighbours.Where(n => n is CustomerPoint).FirstOrDefault();
                Vector3 customerPos;
                if (customerPoint)
                {
                    customerPos = customerPoint.transform.position;
                }
                else
                {
                    var playerPos = playerPoint.transform.position;
                    var neighbourPos = playerPoint.Neighbours.First().transform.position;

                    var toNeighbour = neighbourPos - playerPos;

                    var sideways = new Vector3(toNeighbour.z, 0, -toNeighbour.x).normalized;

                    customerPos = playerPos + 0.5f * toNeighbour + 0.5f * sideways;
                }

                Instantiate(customer, customerPos, Quaternion.identity);
            }
        }

        /// <summary>
        /// Interruptions are scheduled before the counter, but timePast stays at 0 until
        /// TimeExerciseAsync runs, so their times count from the end of the counter.
        /// </summary>
        private IEnumerator StartExerciseAsync()
        {
            if (startPosition)
            {
                Player.Instance.SetCurrentPosition(startPosition);
            }

            AddInterruptions();

            Prepare();
            Player.Instance.PlayBGM(backGroundMusic);

            yield return Player.Instance.PlayerUI.CountAsync();


            foreach (var element in hudElements)
            {
                Player.Instance.PlayerUI.AddHudElement(element);
            }

            Player.Instance.PlayerUI.SetPointerEnabled(true);
            // As above, the start position is optional.
            if (startPosition)
            {
                startPosition.SetEnabled(true);
            }
            OnStart();
            Started?.Invoke(this, new EventArgs());


            yield return TimeExerciseAsync();
        }

        protected virtual void OnTimeOut()
        {
            StopExercise();
        }

        /// <summary>
        /// The 10 s warning sound plays only on the frame where TimeLeft crosses 10 s, which is why
        /// the earlier value is buffered. The countdown display stays on while 10 s or less remain.
        /// OnTimeOut runs on every unpaused frame with no time left until Running is false; the
        /// default implementation stops the exercise at once.
        /// </summary>
        private IEnumerator TimeExerciseAsync()
        {
            yield return null;

            while (Running)
            {
                if (!Paused)
                {
                    var bufferedTimeLeft = TimeLeft;

                    timePast += Time.deltaTime;

                    if (bufferedTimeLeft > 10 && TimeLeft <= 10)
                    {
                        Player.Instance.PlayEffect(timeOutWarning);
                    }

                    const float duration = 10;
                    Player.Instance.PlayerUI.CheckForCountDown(TimeLeft <= 10, TimeLeft, duration);

                    if (TimeLeft <= 0)
                    {
                        OnTimeOut();
                    }
                }

                // Escape sets TimeLeft to 0 and cancels the pending customers; the timeout then
                // follows on the next unpaused frame.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    timePast = timeLimit - activeTimeMask;
                    RemainingInterruptions = 0;
                    if (interruptionsCoroutine != null)
                    {
                        StopCoroutine(interruptionsCoroutine);
                    }
                }

                yield return null;
            }

            // Hides the countdown display once the exercise has stopped.
            const float countdownDuration = 10;
            Player.Instance.PlayerUI.CheckForCountDown(false, 0, countdownDuration);
        }
    } 
}
