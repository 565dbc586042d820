/*
 * Each frame eases this object's yaw toward the main camera's yaw, keeping pitch and roll at zero.
 */
using UnityEngine;

public class EndScreenRotator : MonoBehaviour
{
    void Update()
    {
        var yRotation = Camera.main.transform.rotation.eulerAngles.y;
        transform.rotation = Quaternion.Lerp(transform.rotation,Quaternion.Euler(0,yRotation, 0), 5 * Time.deltaTime);
    }
}
