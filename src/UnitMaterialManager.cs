/*
 * Holds soldier materials behind a static Instance set by the last Awake, and keeps the object
 * across scene loads.
 */
using UnityEngine;

public class UnitMaterialManager : MonoBehaviour {
	
	public Material mat_soldierDefault;
	public Material mat_soldierDE;
	
	private static UnitMaterialManager _inst = null;
	public static UnitMaterialManager Instance{
		get{return _inst;}
	}
	
	void Awake(){
		_inst = this;
		DontDestroyOnLoad(gameObject);
	}
}
