/*
 * Scene-wide MonoBehaviour that holds the topic configurations and the saved progress. Awake loads
 * progress from PlayerPrefs as JSON, and focus changes, pause and quit write it back. Selecting a
 * topic by index or by name sets currentDataSet and currentProgressData, creates or repairs the
 * topic's progress entry, and raises OnDataSetSelected for listeners such as VRControler.
 */
using I2.Loc;
using Valrolia.Controllers.UIData;
using Valrolia.Exercises;
using Valrolia.Exercises.VR;
using Valrolia.UI;
using Valrolia.UI.Scenes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valrolia.Controllers
{
    public class UIDataController : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by GetInstance; the static lookups go through it.
        /// </summary>
        private static UIDataController instance;
        public UIDataSet[] UIDataSets;

        public PreformanceTextData preformanceText;

        public InfoPageData creditPageText;

        [Util.ReadOnly]
        public SaveData saveData;
        [Util.ReadOnly]
        public UIDataSet currentDataSet;
        [Util.ReadOnly]
        public ProgressData currentProgressData;

        public event Action<UIDataSet, ProgressData> OnDataSetSelected;

        const string prefSaveString = "progressData";

        /// <summary>
        /// Unity's overloaded bool test also treats a destroyed object as missing, which triggers a
        /// new search. If no controller exists in the scene, the result is null.
        /// </summary>
        public static UIDataController GetInstance()
        {
            if (!instance)
            {
                instance = FindObjectOfType<UIDataController>();
            }
            return instance;
        }

        /// <summary>
        /// Compares against the localization term key (mTerm), not the translated text. An unknown
        /// topic logs an error and returns null.
        /// </summary>
        public static UIDataSet GetDataSetByTopic(string topic)
        {
            GetInstance();
            for (int i = 0; i < instance.UIDataSets.Length; i++)
            {
                if (instance.UIDataSets[i].topicName.mTerm == topic)
                {
                    return instance.UIDataSets[i];
                }
            }

            Debug.LogError("Topic not found");
            return null;
        }

        /// <summary>
        /// Never returns null. A missing topic gets a new locked entry with one empty state,
        /// appended to the list that Save writes out.
        /// </summary>
        public static ProgressData GetProgressDataByTopic(string topic)
        {
            GetInstance();
            for (int i = 0; i < instance.progressData.Count; i++)
            {
                if (instance.progressData[i].topicName == topic)
                {
                    return instance.progressData[i];
                }
            }
            instance.progressData.Add(new ProgressData(topic));
            return instance.progressData[instance.progressData.Count - 1];
        }

        #region Datahandeling
        /// <summary>
        /// The getter creates saveData and its list on demand, so callers always get a usable list.
        /// The setter does not create saveData.
        /// </summary>
        public List<ProgressData> progressData
        {
            get
            {
                if (saveData == null)
                    saveData = new SaveData();
                if (saveData.progressData == null)
                    saveData.progressData = new List<ProgressData>();
                return saveData.progressData;
            }
            set => saveData.progressData = value;
        }

        /// <summary>
        /// An index at or beyond UIDataSets.Length returns null and leaves the current selection
        /// unchanged.
        /// </summary>
        public UIDataSet selectDataSetByIndex(int index)
        {

            if (index < UIDataSets.Length)
            {

                currentDataSet = UIDataSets[index];
                currentProgressData = GetProgressDataByTopic(currentDataSet.topicName.mTerm);
                // A loaded entry can have an empty state list, so one state is added to keep
                // ExerciseScoreData[0] valid for callers.
                if (currentProgressData.ExerciseScoreData.Count == 0)
                {
                    currentProgressData.ExerciseScoreData.Add(new ProgressData.QuizSaveAbleState());
                }

                if (currentDataSet != null)
                {
                    OnDataSetSelected?.Invoke(currentDataSet, currentProgressData);
                    return currentDataSet;
                }
            }
            return null;
        }

        /// <summary>
        /// For an unknown topic, GetDataSetByTopic returns null, yet a progress entry is still
        /// created. The method then returns null without raising OnDataSetSelected.
        /// </summary>
        public UIDataSet selectDatasetByTopic(string topic)
        {
            currentDataSet = GetDataSetByTopic(topic);
            currentProgressData = GetProgressDataByTopic(topic);
            if (currentProgressData.ExerciseScoreData.Count == 0)
            {
                currentProgressData.ExerciseScoreData.Add(new ProgressData.QuizSaveAbleState());
            }

            if (currentDataSet != null)
            {
                OnDataSetSelected?.Invoke(currentDataSet, currentProgressData);
                return currentDataSet;
            }
            return null;
        }


        /// <summary>
        /// Matches by reference, not by content; returns -1 if the set is not in the array.
        /// </summary>
        public int getDatasetIndex(UIDataSet s)
        {
            for (int i = 0; i < UIDataSets.Length; i++)
            {
                if (UIDataSets[i] == s)
                    return i;
            }
            return -1;
        }

        #endregion

        #region Privacy

        /// <summary>
        /// Loading in Awake fills saveData before any topic is selected.
        /// </summary>
        private void Awake()
        {
            Load();
        }

        /// <summary>
        /// Runs on both gaining and losing focus, and OnApplicationPause runs on both pause and
        /// resume, so progress is written at each of these transitions.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            Save();
        }

        private void OnApplicationPause(bool pause)
        {
            Save();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// The whole SaveData object becomes one JSON string under a single PlayerPrefs key;
        /// PlayerPrefs.Save then writes it to disk.
        /// </summary>
        void Save()
        {
            if (saveData == null)
                saveData = new SaveData();
            PlayerPrefs.SetString(prefSaveString, JsonUtility.ToJson(saveData));
            PlayerPrefs.Save();
        }
        /// <summary>
        /// A missing key creates and saves an empty SaveData. A stored string that deserializes to
        /// null is also replaced and saved, so saveData is non-null after this method.
        /// </summary>
        void Load()
        {
            if (PlayerPrefs.HasKey(prefSaveString))
            {
                saveData = JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString(prefSaveString));
            }
            else
            {
                saveData = new SaveData();
                Save();
            }

            if (saveData == null)
            {
                saveData = new SaveData();
                Save();
            }
        }

        /// <summary>
        /// Replaces all saved progress with an empty SaveData and writes it out at once.
        /// </summary>
        [ContextMenu("Reset Progress")]
        public void ClearProgress()
        {
            saveData = new SaveData();
            Save();
        }

        /// <summary>
        /// Goes through saveData.progressData directly, not the progressData property. If one topic
        /// has several entries, each of them is unlocked.
        /// </summary>
        [ContextMenu("Unlock All")]
        public void UnlockAll()
        {
            for (int i = 0; i < UIDataSets.Length; i++)
            {
                UIDataSet data = UIDataSets[i];
                bool exists = false;
                for (int j = 0; j < saveData.progressData.Count; j++)
                {
                    ProgressData progData = saveData.progressData[j];
                    if (progData.topicName == data.topicName.mTerm)
                    {
                        exists = true;
                        progData.unlocked = true;
                    }
                }

                // Topics with no saved entry are created unlocked and completed; existing entries
                // are unlocked.
                if (!exists)
                {
                    saveData.progressData.Add(new ProgressData(data.topicName.mTerm));

                    ProgressData progData = saveData.progressData[saveData.progressData.Count - 1];
                    progData.unlocked = true;
                    progData.completed = true;

                }

            }
            // The changes are written out at once rather than waiting for the next focus or pause
            // event.
            Save();
        }
        #endregion
    }
}
