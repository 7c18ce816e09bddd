/*
 * On Awake, hides the fog-of-war GameObject and destroys the referenced FOWEffect component.
 */
using UnityEngine;

public class DebugChangeData : MonoBehaviour
{
    public GameObject FogOfWarObj;
    public FOWEffect fowEffect;

    void Awake() {
        FogOfWarObj.SetActive(false);

        GameObject.Destroy( fowEffect);

    }
}
