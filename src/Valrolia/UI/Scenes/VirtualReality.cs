/*
 * Switches a VR scene between three views: 360 rotation, VR rotation and mode selection. Each Show
 * method activates its own container and deactivates the other two, so after any call exactly one
 * is visible. The public buttons get no handlers in this class.
 */
namespace Valrolia.UI.Scenes
{
    using UnityEngine;
    using BaseElements;

    public class VirtualReality : BaseUIScene
    {
        #region Fields

        [SerializeField]
        private GameObject Container360Rotation;

        [SerializeField]
        private GameObject ContainerVrRotation;

        [SerializeField]
        private GameObject ContainerModeSelect;

        public BaseButton Backbutton;
        public BaseButton Button360Mode;

        public BaseButton ButtonVrMode;

        #endregion
        #region methods

        public void Show360Rotation()
        {
            this.Container360Rotation.SetActive(true);
            this.ContainerModeSelect.SetActive(false);
            this.ContainerVrRotation.SetActive(false);
        }

        public void ShowVrRotation()
        {
            this.Container360Rotation.SetActive(false);
            this.ContainerModeSelect.SetActive(false);
            this.ContainerVrRotation.SetActive(true);
        }

        public void ShowModeSelect()
        {
            this.Container360Rotation.SetActive(false);
            this.ContainerModeSelect.SetActive(true);
            this.ContainerVrRotation.SetActive(false);
        }

        #endregion
    }
}
