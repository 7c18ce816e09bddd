using UnityEngine;

public class TestForMono : MonoBehaviour
{
    void Start() {
        // Logs right away. Test runs 6 seconds later.
        Invoke("Test", 6.0f);
        Debug.Log("Invoke next ---------- " +Time.time);
	}

    void Test() {

    }

    // Update is called once per frame
    void Update() {
        
    }
}
