/*
 * Plays a looping guide animation along a named iTween path. The object hides itself in Awake.
 * StartAnim shows it and starts a 0-to-1 value tween that repeats every second. Each UpdateValue
 * call places the object at that fraction of the path.
 */
using UnityEngine;

public class GuideAnim : MonoBehaviour {

    public iTweenLocalPath localPath;
    public Vector3[] paths;
    bool inAnim = false;

	// Use this for initialization
	void Awake () {
        gameObject.SetActive(false);
	}
	
    public void StartAnim()
    {
        gameObject.SetActive(true);
        // inAnim is set only by the first UpdateValue call, so any StartAnim after that just
        // reactivates the object.
        if (!inAnim)
        {
            paths = iTweenLocalPath.GetPath(localPath.pathName);
            iTween.ValueTo(gameObject, iTween.Hash( "from", 0, "to", 1, "time", 1, "looptype", iTween.LoopType.loop, "onupdatetarget", gameObject, "onupdate", "UpdateValue"));  
        }                 
                   
    }

    void UpdateValue(float newValue)  
    {
        inAnim = true;
        iTween.PutOnPath(gameObject, paths, newValue);
    }


    public void StopAnim()
    {
        gameObject.SetActive(false);

    }
}
