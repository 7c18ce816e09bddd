using UnityEngine;

public class NavMeshSamplePosition : MonoBehaviour
{
    public Transform samPos;
    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.K)) {
            Sam();
        }
    }

    void Sam() {
        NavMeshHit hit;

        // Looks for a point within 15 units. All nav areas are passed as the area mask argument.
        if( NavMesh.SamplePosition(transform.position,out hit,15.0f,NavMesh.AllAreas)) {
            samPos.position = hit.position;
        }

    }
}
