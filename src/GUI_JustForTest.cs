/*
 * GoGame loads the Level_MiddleEast_J1 scene synchronously, replacing the current scene.
 */
using UnityEngine;

public class GUI_JustForTest : MonoBehaviour
{
    void GoGame() {
        Application.LoadLevel("Level_MiddleEast_J1");
    }
}
