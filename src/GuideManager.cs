/*
 * Starts the first-time guide and narrows UI input to the guide layers while it runs. Awake
 * registers the static _inst and calls StartGuide. Some players have tried the tutorial without
 * really playing it; for them, Awake first records the guide and help as done, so StartGuide
 * skips. StartGuide swaps the UI camera's mask to guideMask. After one second it broadcasts the
 * "PlayButton" step, which activates the matching GuideButton.
 */
using UnityEngine;

public class GuideManager : MonoBehaviour 
{
	public Camera uiCamera;
	public LayerMask guideMask;
	public LayerMask normalmask;
	public bool inGuide=false;
	public static GuideManager _inst=null;
	public void StartGuide(){
		if(PersistentDataHelper.IsTriedTutorial() && !PersistentDataHelper.isCompletedGuide()){
			this.inGuide=true;
			// Completion is recorded before the guide runs, so a guide left midway is not started
			// again on a later Awake.
			PersistentDataHelper.RecordCompletedGuide();
			this.LockOtherLayer();
			this.Invoke("Guide1",1);
		}
	}
	void Awake(){
		_inst=this;
		if(PersistentDataHelper.IsTriedTutorial() && !PersistentDataHelper.isRealyPlayTutorial()){
			PersistentDataHelper.RecordCompletedGuide();
			PersistentDataHelper.RecordShownHelp();
		}
		StartGuide();
	}
	
	void OnDestroy(){
		_inst=null;
	}
	
	void Start () {
	}
	void Guide1(){
		Messenger<string>.Broadcast("GuideStep","PlayButton");
	}
	/// <summary>
	/// Replaces the camera at index 0 with uiCamera filtered by guideMask. Any exception from the
	/// swap is swallowed, and the finally block re-enables UIManager either way.
	/// </summary>
	void LockOtherLayer(){
		try{
			UIManager.instance.enabled=false;
			UIManager.instance.RemoveCamera(0);
			UIManager.instance.AddCamera(uiCamera,this.guideMask,float.PositiveInfinity,0);
		}catch(System.Exception){
		}finally{
			UIManager.instance.enabled=true;
		}
	}
	void UnlockOtherLayer(){
		try{
			UIManager.instance.enabled=false;
			UIManager.instance.RemoveCamera(0);
			UIManager.instance.AddCamera(uiCamera,this.normalmask,float.PositiveInfinity,0);
		}catch(System.Exception){
		}finally{
			UIManager.instance.enabled=true;
		}
	}
}
