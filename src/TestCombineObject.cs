using UnityEngine;

public class TestCombineObject : MonoBehaviour
{


    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.P)) {
            // Static-batches this object's children on P. After that they can no longer be moved.
            StaticBatchingUtility.Combine(gameObject);
        }
    }
}
