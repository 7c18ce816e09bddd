using UnityEngine;

public class Component1 : MonoBehaviour
{


    void Awake() {
        Debug.Log("Component is Awale now " + Time.time);
    }
    // Use this for initialization
    void Start() {
        Debug.Log("Yes Component Started" + Time.time);
    }

    // Update is called once per frame
    void Update() {
        // Logs every frame.
        Debug.Log("update now " + Time.time);
    }

    public void ShowMessage() {
        Debug.Log("here you are!!" + Time.time);
        // Moves the object up 10 units in local space on every call.
        transform.Translate(Vector3.up * 10.0f);
    }
}
