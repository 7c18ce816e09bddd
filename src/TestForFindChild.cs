/*
 * Pressing N looks for a child named "6" under this transform and logs whether it was found.
 */
using UnityEngine;

public class TestForFindChild : MonoBehaviour
{
    void Update() {
        if (Input.GetKeyDown(KeyCode.N)) {
            Transform t = transform.FindChild( "6");
            if(t == null){
                Debug.Log(" can not find !");
            }else{
                Debug.Log(t.gameObject.name+"   be finded!!");
            }
        }
    }
}
