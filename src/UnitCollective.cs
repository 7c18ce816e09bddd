/*
 * Registers this transform with UnitManager2D as side A's or B's collective, and in PVP destroys
 * all its child objects.
 */
using UnityEngine;

public class UnitCollective : MonoBehaviour {
	
	public bool isA;
	
	void Start () {
		UnitManager2D.Instance.RegisterCollective(transform,isA);
		if(GlobalStateKeeper.Instance.IsPVP())
		{
			ClearChildren();
		}
	}
	
	void OnDestroy(){
		
	}
	
	private void ClearChildren(){
		int childCount = transform.childCount;
		// Destroy is deferred until the end of the frame, so GetChild(i) stays valid across this
		// loop.
		for(int i=0;i<childCount;i++){
			Destroy(transform.GetChild(i).gameObject);
		}
	}
}
