/*
 * Shows two buttons: one logs every loaded Material with itself as context, and the other unloads
 * unreferenced assets.
 */
using UnityEngine;

public class FindLeaks : MonoBehaviour {
	
	
	void Start () {
		
	}
	
	void OnGUI() {
		if (GUI.Button(new Rect(100, 100, 100, 80), "Materials")) {
			
			Object[] m = Resources.FindObjectsOfTypeAll(typeof(Material));
			foreach(Object s in m) {
				Debug.Log (s.name, s);
			}
			
		}
		if (GUI.Button(new Rect(100, 300, 100, 80), "UnLoad")) {
		Resources.UnloadUnusedAssets();
		}
	}
	
}
