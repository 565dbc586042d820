using System.Collections;
using UnityEngine.XR;
using Valrolia.Exercises.VR;

namespace Util
{
    /// <summary>Switches the headset device on and off.</summary>
    public static class VRHelper
    {
        /// <summary>
        /// Loads the cardboard device and enables XR; in 360 mode the phone's normal screen stays.
        /// </summary>
        public static IEnumerator StartVR()
        {
            if (Player.Instance._360Mode)
            {
                yield break;
            }
            XRSettings.LoadDeviceByName("cardboard");
            // The device loads at the end of a frame.
            while (XRSettings.loadedDeviceName != "cardboard")
            {
                yield return null;
            }
            XRSettings.enabled = true;
        }

        /// <summary>Unloads the device and disables XR.</summary>
        public static IEnumerator StopVR()
        {
            XRSettings.LoadDeviceByName("");
            while (XRSettings.loadedDeviceName != "")
            {
                yield return null;
            }
            XRSettings.enabled = false;
        }
    }
}
