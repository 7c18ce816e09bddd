using UnityEngine;

public class TestProgressBar : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// Pressing P forces the bar to half full, which gives a quick visual check of the bar's
		// rendering.
		if(Input.GetKeyDown(KeyCode.P))
		{
			GetComponent<UIProgressBar>().Value = 0.5f;
		}	
	}
}
