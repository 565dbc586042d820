/*
 * Controls entering and leaving VR for the selected topic. Awake subscribes to scene switches,
 * topic selection and the VR score overview's next and repeat buttons. Opening the VR scene shows
 * mode selection; picking 360 or VR mode runs StartVR, which opens the topic's linked exercise.
 * When the exercise stops, the end screen appears; "next" runs StopVR, which returns to the canvas
 * and the TaskComplete scene, and "repeat" restarts the exercise.
 */
using Valrolia.Exercises;
using Valrolia.UI;
using Valrolia.UI.Scenes;
using System;
using System.Collections;
using UnityEngine;

namespace Valrolia.Controllers
{
    public class VRControler : MonoBehaviour
    {
        VirtualReality vrScene;
        UIScene lastScene;

        UIData.UIDataSet currentUIDataset;

        /// <summary>
        /// True once a mode is picked; it decides whether the back button leaves VR or leaves the
        /// scene.
        /// </summary>
        bool selectedMode = false;

        /// <summary>
        /// UIController, UIDataController and the VR Player must all exist when this Awake runs,
        /// because the subscriptions go straight through their instances.
        /// </summary>
        private void Awake()
        {
            UIController.GetInstance().OnSceneSwitch += VRControler_OnSceneSwitch;
            UIDataController.GetInstance().OnDataSetSelected += VRControler_OnDataSetSelected;

            Exercises.VR.Player.Instance.ScoreOverView.onNext += StoppingVR;
            Exercises.VR.Player.Instance.ScoreOverView.onRepeat += RepeatVR;
        }

        private void VRControler_OnDataSetSelected(UIData.UIDataSet uiDataSet, UIData.ProgressData progressData)
        {
            currentUIDataset = uiDataSet;
        }

        /// <summary>
        /// Button handlers are attached to the scene object passed with each switch to the VR
        /// scene.
        /// </summary>
        private void VRControler_OnSceneSwitch(UIScene newScene, BaseUIScene sceneObject, Type type)
        {
            if (newScene == UIScene.VirtualReality)
            {
                vrScene = (VirtualReality)sceneObject;
                vrScene.Backbutton.OnClicked += Backbutton_OnClicked;

                vrScene.Button360Mode.OnClicked += VRScene_360ModeButtonPressed;
                vrScene.ButtonVrMode.OnClicked += VRScene_VRModeButtonPressed;
                // Resetting here makes the first back press leave for the Quiz scene.
                selectedMode = false;
                vrScene.ShowModeSelect();
            }
            else
            {
                //unsuscribe not needed, because the scene got redmoved anyway
            }
            lastScene = newScene;
        }

        /// <summary>
        /// The string argument is ignored; the 360 choice differs from the VR choice only in the
        /// rotation hint shown and the Player's _360Mode flag.
        /// </summary>
        private void VRScene_360ModeButtonPressed(string s)
        {
            vrScene.Show360Rotation();
            selectedMode = true;
            Exercises.VR.Player.Instance._360Mode = true;
            StartCoroutine(StartVR());
        }

        private void VRScene_VRModeButtonPressed(string s)
        {
            vrScene.ShowVrRotation();
            selectedMode = true;
            Exercises.VR.Player.Instance._360Mode = false;
            StartCoroutine(StartVR());
        }

        /// <summary>
        /// StopAllCoroutines first cancels any StartVR still running. StopVR(false) then leaves VR
        /// but stays on this scene, so mode selection can be shown again.
        /// </summary>
        private void Backbutton_OnClicked(string obj)
        {
            if (selectedMode)
            {
                StopAllCoroutines();
                StartCoroutine(StopVR(false));
                vrScene.ShowModeSelect();
                selectedMode = false;
            }
            else
            {
                UIController.GetInstance().SetScene(UIScene.Quiz);
            }
        }

        /// <summary>
        /// Hides the end-screen objects and restarts the active exercise; StartExercise does
        /// nothing if that exercise is still running.
        /// </summary>
        void RepeatVR()
        {
            Exercises.VR.Player.Instance.RotateBack.SetActive(false);
            Exercises.VR.Player.Instance.ScoreHolder.SetActive(false);
            Exercises.VR.Player.Instance.ScoreOverviewObject.SetActive(false);
            ExerciseController.Instance.ActiveExercise.StartExercise();
        }
        /// <summary>
        /// RotateBack and the score overview are shown while VRHelper.StopVR runs, and StopVR hides
        /// them again afterward.
        /// </summary>
        void StoppingVR()
        {
            Exercises.VR.Player.Instance.RotateBack.SetActive(true);
            Exercises.VR.Player.Instance.ScoreHolder.SetActive(false);
            Exercises.VR.Player.Instance.ScoreOverviewObject.SetActive(true);
            StartCoroutine(StopVR());
        }

        /// <summary>
        /// Needs currentUIDataset from an earlier OnDataSetSelected event. If no exercise matches
        /// the linked ID, only the camera reset happens. Otherwise the order is: subscribe to the
        /// exercise events, enter VR, set the exercise index, open the exercise, then hide the 2D
        /// canvas.
        /// </summary>
        IEnumerator StartVR()
        {
            Exercises.BaseExercise exercise = ExerciseController.Instance.GetExercise(currentUIDataset.VRExerciseLinkedID);
            Exercises.VR.Player.Instance.ResetCameraRotations();

            if (exercise)
            {
                // Removed before they are added, so repeated starts with the same exercise keep
                // one subscription each.
                exercise.Started -= Exercise_Started;
                exercise.Started += Exercise_Started;
                exercise.Stopped -= Exercise_Stopped;
                exercise.Stopped += Exercise_Stopped;
                yield return Util.VRHelper.StartVR();
                int exerciseIndex = 0;
                // A non-numeric ID leaves the index at 0.
                int.TryParse(currentUIDataset.VRExerciseLinkedID, out exerciseIndex);
                ExerciseController.Instance.currentExercise = exerciseIndex;
                ExerciseController.Instance.OpenExercise(exercise);
                UIController.GetInstance().toggleCanvas(false);
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// The end screen raised here offers the next and repeat buttons that lead to StoppingVR or
        /// RepeatVR.
        /// </summary>
        private void Exercise_Stopped(object sender, EventArgs e)
        {
            Exercises.VR.Player.Instance.EnableEndscreen();
        }

        private void Exercise_Started(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// changeScene is false only for the back button, which stays on the VR scene; the default
        /// moves on to TaskComplete.
        /// </summary>
        IEnumerator StopVR(bool changeScene = true)
        {
            yield return Util.VRHelper.StopVR();
            UIController.GetInstance().toggleCanvas(true);
            Exercises.VR.Player.Instance.ScoreHolder.SetActive(false);
            Exercises.VR.Player.Instance.RotateBack.SetActive(false);
            Exercises.VR.Player.Instance.ScoreOverviewObject.SetActive(false);
            if (changeScene)
            {
                UIController.GetInstance().SetScene(UIScene.TaskComplete);
            }
        }

    }
}
