/*
 * Scrolls the fog right at 100 units per second and wraps it back to x -5000 once its x passes
 * 5000.
 */
using UnityEngine;

public class MoveFogControl : MonoBehaviour {
	
	float maxDis = 5000f;

	void Start () {
	
	}
	
	void Update () {
		if(transform.position.x > maxDis)
		{
			// The wrap keeps the current local y and z.
			transform.position = new Vector3(-maxDis,transform.localPosition.y,transform.localPosition.z);
		}
		transform.Translate(Vector3.right * 100 * Time.deltaTime);
	}
}
