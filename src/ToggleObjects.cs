/*
 * Activates every object in one serialized list, then deactivates every object in the other, so an
 * object in both lists ends up inactive.
 */
using UnityEngine;

public class ToggleObjects : MonoBehaviour {
    [SerializeField]
    private GameObject[] enable;
    [SerializeField]
    private GameObject[] disable;

    public void ToggleObjectList()
    {
        if(enable.Length > 0)
            foreach (GameObject g in enable)
                g.SetActive(true);

        if(disable.Length > 0)
            foreach (GameObject g in disable)
                g.SetActive(false);
    }
}
