/*
 * Each frame turns the object to face the way the main camera faces, then zeroes pitch and roll so
 * it stays upright.
 */
using UnityEngine;

namespace Util
{
    public class BillboardBehaviour : MonoBehaviour
    {

        private void Update()
        {
            Camera cam = Camera.main;
            transform.LookAt(transform.position + cam.transform.rotation * Vector3.forward,
                             cam.transform.rotation * Vector3.up);
            transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y, 0f);
        }
    }
}
