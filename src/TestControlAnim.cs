/*
 * Test driver for a bone animation: keys 0 to 3 play the looping stand, a one-shot idle, fire, or
 * stop. Every 3 seconds Update also checks whether the random idle time has passed while stand1 is
 * playing. If so, it plays stand2 once and queues stand1 after it.
 */
using UnityEngine;

public class TestControlAnim : MonoBehaviour
{
	[SerializeField] SmoothMoves.BoneAnimation boneAnim;
	
	private float nextPlayIdleTime;
	private float lastSeekIdleTime;
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			PlayStand();
		}
		else if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			PlayIdle();
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			boneAnim.Play("fire");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			boneAnim.Stop();
		}
		
		if (Time.time - lastSeekIdleTime > 3)
		{
			lastSeekIdleTime = Time.time;
			if (Time.time > GetNextPlayIdleTime())
			{
				if (boneAnim.IsPlaying("stand1"))
				{
					PlayIdle();
				}
			}
		}
	}
	
	void PlayStand ()
	{
		boneAnim["stand1"].wrapMode = WrapMode.Loop;
		boneAnim.CrossFade("stand1", 0.1f);
		ResetNextPlayIdleTime();
	}
	
	void PlayIdle ()
	{
		boneAnim["stand2"].wrapMode = WrapMode.Once;
		boneAnim.CrossFade("stand2");
		boneAnim.CrossFadeQueued("stand1");
          
		ResetNextPlayIdleTime();
	}
	
	float GetNextPlayIdleTime ()
	{
		if (nextPlayIdleTime == 0)
		{
			ResetNextPlayIdleTime();
		}
		
		return nextPlayIdleTime;
	}
	
	void ResetNextPlayIdleTime ()
	{
		// Random.Range with ints leaves out the maximum, so the next idle comes 20 to 34 whole
		// seconds from now.
		nextPlayIdleTime = Time.time + Random.Range(20, 35); 
	}
}
