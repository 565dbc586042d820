/*
 * Runs one customer interruption. On enable it picks a random look and question, posts a help
 * message and starts a timeout. If the trainee calls StartHelp first, the active exercise pauses
 * and the three answer buttons appear; a click goes to Answer, which applies the reward or
 * penalty, resumes the exercise and schedules destruction. If the timeout expires first, the
 * ignore penalties apply and destruction is scheduled. The startedHelp and destroyed flags, shared
 * by these paths, keep StartHelp from acting twice or after destruction has begun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Valrolia.Exercises.VR;
using System.Linq;

namespace Valrolia.Exercises
{
    /// <summary>
    /// A customer that interrupts the active exercise with one multiple-choice question; the
    /// trainee has timeToAnswer seconds to start helping, otherwise the ignore penalties apply.
    /// </summary>
    public class CustomerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Question data set in the editor. SetRandomQuestion reads the correct answer and the
        /// first two wrongAnswers entries, so each question needs at least two wrong answers.
        /// </summary>
        [System.Serializable]
        public class CustomerQuestion
        {
            public LocalizedString question;
            [Space(10f)]
            public LocalizedString correctAnswer;
            [Space(10f)]
            public LocalizedString[] wrongAnswers;
        }
        [Header("Translation terms")]
        [SerializeField]
        LocalizedString customerNeedsHelp;

        [Space(15f)]
        [SerializeField]
        List<Material> variants;

        [SerializeField]
        List<CustomerQuestion> questions;

        [SerializeField]
        GameObject rewardEffect;

        [Header("Score Options")]
        [SerializeField]
        private int ignoreTimePenalty;
        [SerializeField]
        private int ignoreScorePenalty;

        [SerializeField]
        private int failedTimePenalty;
        [SerializeField]
        private int failedScorePenalty;

        [SerializeField]
        private int successTimeReward;
        [SerializeField]
        private int successScoreReward;

        [Header("Start UI elements")]
        [SerializeField]
        private GameObject startPanel;

        [Header("Question UI elements")]
        [SerializeField]
        private GameObject questionPanel;
        [SerializeField]
        private Text questionField;
        [SerializeField]
        private Button[] answerFields;

        [Header("Completed UI elements")]
        [SerializeField]
        private GameObject succesPanel;

        [SerializeField]
        private GameObject failedPanel;

        [SerializeField]
        private AudioClip succesClip;
        [SerializeField]
        private AudioClip failedClip;

        private bool startedHelp = false;
        private bool destroyed = false;

        /// <summary>
        /// With these defaults, an ignored customer shows the failed panel after 10 seconds and is
        /// destroyed 5 seconds later, so MaxTimeAlive is 15.
        /// </summary>
        private float timeToAnswer = 10;
        private float timeToDestroy = 5;
        public float MaxTimeAlive
        {
            get
            {
                return timeToAnswer + timeToDestroy;
            }
        }
        private void OnEnable()
        {
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            // Random.Range with ints excludes the upper bound, so every variant can be picked;
            // variants must not be empty.
            meshRenderer.material = variants[Random.Range(0, variants.Count)];
            SetRandomQuestion();
            startPanel.SetActive(true);
            questionPanel.SetActive(false);
            succesPanel.SetActive(false);
            failedPanel.SetActive(false);

            Player.Instance.PlayerUI.AddMessage(customerNeedsHelp);
            // The timeout starts at once; StartHelp only stops it from acting by setting
            // startedHelp, it does not stop the coroutine.
            StartCoroutine(TimeoutAsync());
        }
        public void StartHelp()
        {
            // Refuses a second call, and any call after DestroyAsync has set destroyed, which is
            // what the timeout path does.
            if (!startedHelp && !destroyed)
            {
                // This Pause is balanced by Resume in Answer, and the player's current position
                // stays disabled until Answer re-enables it.
                ExerciseController.Instance.ActiveExercise.Pause();
                Player.Instance.CurrentPosition.SetEnabled(false);

                startPanel.SetActive(false);
                questionPanel.SetActive(true);

                startedHelp = true;
            }
        }
        /// <summary>
        /// Applies the ignore penalties only if StartHelp was never called within timeToAnswer
        /// seconds.
        /// </summary>
        private IEnumerator TimeoutAsync()
        {
            yield return new WaitForSeconds(timeToAnswer);
            // startedHelp is read after the wait, so once help has started the outcome is left to
            // Answer and the timeout does nothing.
            if (!startedHelp)
            {
                startPanel.SetActive(false);
                questionPanel.SetActive(false);
                succesPanel.SetActive(false);
                failedPanel.SetActive(true);

                ExerciseController.Instance.ActiveExercise.UnmaskTime(ignoreTimePenalty);
                ExerciseController.Instance.ActiveExercise.AddPoints(ignoreScorePenalty);

                yield return DestroyAsync();
            }
        }

        private void SetRandomQuestion()
        {
            CustomerQuestion question = questions[Random.Range(0, questions.Count)];

            questionField.text = question.question;

            // Picks which of the three buttons is correct (0 to 2). wrongIndex only advances on
            // wrong slots: with correctIndex 1, button 0 gets wrongAnswers[0], button 1 the
            // correct answer and button 2 wrongAnswers[1].
            int correctIndex = Random.Range(0, 3);
            int wrongIndex = 0;
            for (int i = 0; i < 3; i++)
            {
                Text text = answerFields[i].GetComponentInChildren<Text>();
                bool correct = i == correctIndex;
                text.text = correct ? question.correctAnswer : question.wrongAnswers[wrongIndex++];

                // correct is declared inside the loop, so each listener captures its own button's
                // value, not the last one.
                answerFields[i].onClick.AddListener(() =>
               {
                   Answer(correct);
               });
            }
        }
        private void Answer(bool correct)
        {
            questionPanel.SetActive(false);
            succesPanel.SetActive(correct);
            failedPanel.SetActive(!correct);

            // Uses the same two calls as the ignore path, with the success or failed values chosen
            // by the answer.
            ExerciseController.Instance.ActiveExercise.UnmaskTime(correct ? successTimeReward : failedTimePenalty);
            ExerciseController.Instance.ActiveExercise.AddPoints(correct ? successScoreReward : failedScorePenalty);

            // Undoes the Pause made in StartHelp.
            ExerciseController.Instance.ActiveExercise.Resume();

            if (correct)
            {
                if (rewardEffect)
                    Instantiate(rewardEffect, transform.position + Vector3.up * 1.5f, this.transform.rotation * Quaternion.Euler(-90f, 0, 0));
            }

            if (correct)
                Player.Instance.GetComponentInChildren<AudioSource>().PlayOneShot(succesClip);
            else
                Player.Instance.GetComponentInChildren<AudioSource>().PlayOneShot(failedClip);

            Player.Instance.CurrentPosition.SetEnabled(true);
            // The completed panel stays visible for timeToDestroy seconds before the object is
            // destroyed.
            StartCoroutine(DestroyAsync());
        }

        private IEnumerator DestroyAsync()
        {
            // Set before the wait, so StartHelp is refused while the completed panel is showing.
            destroyed = true;
            yield return new WaitForSeconds(timeToDestroy);
            Destroy(this.gameObject);
        }
    }
}
