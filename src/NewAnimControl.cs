/*
 * Steps through the BoneAnimation clips on this GameObject with the arrow keys. Right and Left
 * move the clip index with wrap-around and play that clip, while Down stops and restarts the
 * current clip. Without a BoneAnimation, clipCnt stays 0 and Update returns immediately.
 */
using UnityEngine;

public class NewAnimControl : MonoBehaviour
{
    private SmoothMoves.BoneAnimation _anim;
    private int clipCnt = 0;
    private int curClip = 0;
    // Use this for initialization
    void Start() {

        _anim = GetComponent<SmoothMoves.BoneAnimation>();
        if( _anim != null){
            clipCnt = _anim.GetClipCount();
        }

        curClip = 0;
    }

    // Update is called once per frame
    void Update() {
        if(clipCnt == 0) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            curClip++;
            // With 3 clips, index 2 advances to 3 and wraps to 0.
            curClip %= clipCnt;
            if(_anim != null){
            _anim.Play(curClip);
            }
        } else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            curClip--;
            // Stepping back from 0 wraps to the last clip, for example index 2 when there are 3
            // clips.
            if (curClip < 0) {
                curClip = clipCnt - 1;
            }
            if(_anim != null){
            _anim.Play(curClip);
            }
        } else if (Input.GetKeyDown(KeyCode.DownArrow)) {
            if(_anim != null){
            _anim.Stop();
            _anim.Play(curClip);
            }
        }
    }
}
