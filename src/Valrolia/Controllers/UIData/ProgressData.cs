/*
 * Stores saved progress for one topic: an unlocked flag, a completed flag and a list of exercise
 * attempt states. Each state holds a normalized score, coin counts and a list of key to bool[]
 * entries, searched linearly as a small dictionary. UIDataController keeps these objects inside
 * SaveData and writes them out as JSON.
 */
using System;
using System.Collections.Generic;

namespace Valrolia.Controllers.UIData
{
    [Serializable]
    public class ProgressData
    {

        public string topicName;
        public bool unlocked;
        public bool completed;

        public List<QuizSaveAbleState> ExerciseScoreData;

        /// <summary>
        /// Keeps the largest ScoreNormal over all states, starting from 0, so an empty list or
        /// all-negative scores give 0.
        /// </summary>
        public float bestNormalScore
        {
            get
            {
                float best = 0;
                for (int i = 0; i < ExerciseScoreData.Count; i++)
                {
                    if (ExerciseScoreData[i].ScoreNormal > best) best = ExerciseScoreData[i].ScoreNormal;
                }
                return best;
            }
        }

        public int Length => ExerciseScoreData.Count;

        public QuizSaveAbleState this[int index] => ExerciseScoreData[index];

        /// <summary>
        /// A new topic starts locked and not completed, with one empty state, so Length is 1 and
        /// this[0] can be read at once.
        /// </summary>
        public ProgressData(string topicName)
        {
            this.topicName = topicName;
            this.ExerciseScoreData = new List<QuizSaveAbleState>() { new QuizSaveAbleState() };
            this.unlocked = false;
            this.completed = false;
        }

        [Serializable]
        public class QuizSaveAbleState
        {
            public List<QuizDictonaryEntry> quizState;

            public float ScoreNormal;
            public int coinsCollected;
            public int coinsHighscore;

            public QuizSaveAbleState(List<QuizDictonaryEntry> quizState, float scoreNormal)
            {
                this.quizState = quizState;
                ScoreNormal = scoreNormal;
            }

            public QuizSaveAbleState()
            {
                this.quizState = new List<QuizDictonaryEntry>();
            }

            public QuizSaveAbleState(float scoreNormal, int coinsCollected, int coinsHighscore)
            {
                this.quizState = new List<QuizDictonaryEntry>();
                ScoreNormal = scoreNormal;
                this.coinsCollected = coinsCollected;
                this.coinsHighscore = coinsHighscore;
            }

            public void Clear()
            {
                quizState.Clear();
            }

            /// <summary>
            /// Returns the index of the first entry with the key, or -1 if there is none. A null
            /// list is replaced by an empty one first, so later reads and writes do not hit null.
            /// </summary>
            public int FindIndex(string key)
            {
                if (quizState == null)
                    quizState = new List<QuizDictonaryEntry>();
                for (int i = 0; i < quizState.Count; i++)
                {
                    if (quizState[i].key == key)
                        return i;
                }
                return -1;
            }

            /// <summary>
            /// The getter returns null for a missing key. The setter replaces an existing entry or
            /// appends a new one, so each key appears at most once when written this way. The array
            /// is stored by reference, so later changes to it show in the saved state.
            /// </summary>
            public bool[] this[string key]
            {
                get
                {
                    int index = FindIndex(key);
                    if (index != -1)
                    {
                        return quizState[index].value;
                    }
                    return null;
                }
                set
                {
                    int index = FindIndex(key);
                    if (index != -1)
                    {
                        // The entry is a struct, so the list holds copies; the whole entry must be
                        // assigned back rather than changing its value field in place.
                        quizState[index] = new QuizDictonaryEntry(key, value);
                    }
                    else
                    {
                        quizState.Add(new QuizDictonaryEntry(key, value));
                    }
                }
            }
            [Serializable]
            public struct QuizDictonaryEntry
            {
                public string key;
                public bool[] value;
                public QuizDictonaryEntry(string key, bool[] value)
                {
                    this.key = key;
                    this.value = value;
                }
            }
        }
    }
}
