/*
 * Limits the UI manager to one touch at a time when the scene starts.
 */
using UnityEngine;

public class TouchController : MonoBehaviour {
    void Start()
    {
        UIManager.instance.numTouches = 1;
    }
}
