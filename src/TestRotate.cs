using UnityEngine;

public class TestRotate : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Nothing in this class calls this method. It rotates at a fixed 45 degrees per second, so a
	/// longer turn takes proportionally longer.
	/// </summary>
	private void StartRo(Quaternion _wannaRo)
	{
		iTween.RotateTo(gameObject, iTween.Hash("name", "MoveRight", 
				"rotation", _wannaRo.eulerAngles,
				"islocal", false, "speed", 45, "easetype", iTween.EaseType.linear));
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
