using UnityEngine;

public class TestClearComponents : MonoBehaviour
{
    // Use this for initialization
    void Start() {
    }
}
