using UnityEngine;

public class Empty_Test : MonoBehaviour
{
    public SmoothMoves.BoneAnimation _anim;

    // Use this for initialization
    void Start() {
        // Plays the "fire" clip on start and again on each press of F.
        _anim.Play("fire");
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.F)) {
            _anim.Play("fire");
        }
    }

}
