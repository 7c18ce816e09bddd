/*
 * Every frame, Update calls TestFireClip, which checks whether F went down this frame and runs an
 * empty branch.
 */
using UnityEngine;

public class AudioTester : MonoBehaviour 
{
	[SerializeField] string unitCode;
	[SerializeField] int loopTimes;
 
	void Update () 
	{
		TestFireClip();
	}
	
	void TestFireClip ()
	{
		if (Input.GetKeyDown(KeyCode.F))
		{
		}
	}
}
