/*
 * Rifleman animation: looping stand with a random speed, run, and fire. Update checks every 0.5 s
 * and, once the next idle time has passed while "stand1" plays, plays "stand2" once and then
 * queues "stand1" again. Each reset schedules the next idle 8 to 15 s later.
 */
using UnityEngine;
using SmoothMoves;

public class RifleManAnimController : SoldierAnimationController {
	
	private float nextPlayIdleTime;
	private float lastSeekIdleTime;
	
	public override float Fire(){
		boneAnim["fire"].time = 0;
		boneAnim.Play ("fire");
		// This sets the default wrap mode for the whole animation, not just the fire clip.
		boneAnim.wrapMode = WrapMode.ClampForever;
		return boneAnim["fire"].length;
	}

	public override bool IsFiring ()
	{
		return boneAnim.IsPlaying("fire");
	}

	public override void CrossFadeToStand(){
		boneAnim.Stop ();
		string anim = "stand1";
		boneAnim[anim].wrapMode = WrapMode.Loop;
		// The speed is picked from 0.9 to 1.2 on each call, so soldiers' stand loops vary.
		boneAnim[anim].speed = Random.Range(0.9f,1.2f);
		boneAnim.CrossFade(anim);
		ResetNextPlayIdleTime();
	}

	public override void CrossFadeToRun(){
		if(!boneAnim.IsPlaying("run")){
			boneAnim.Stop ();
			boneAnim["run"].wrapMode = WrapMode.Loop;
			boneAnim.CrossFade("run");
		}
	}

	public override void ReadyToAttack(){
		boneAnim.Stop ("run");
		boneAnim.Stop ("stand1");
		if(!boneAnim.IsPlaying("fire")){
			boneAnim["stand1"].wrapMode = WrapMode.Once;
			boneAnim.CrossFade("stand1");
		}
	}

	public override float DestroyAnim ()
	{
		boneAnim["dead1"].wrapMode = WrapMode.Once;
		boneAnim.CrossFade("dead1");
		return boneAnim["dead1"].length;
	}

	public override void StopAllAnim ()
	{
		boneAnim.Stop ();
	}
	
	void Update () {
		if(Time.time - lastSeekIdleTime > 0.5f){
			lastSeekIdleTime = Time.time;
			if(Time.time > GetNextPlayIdleTime()){
				if(boneAnim.IsPlaying("stand1")){
					Idle();	
				}
			}
		}
	}
	
	private void Idle(){
		boneAnim.Stop ();
		boneAnim["stand2"].wrapMode = WrapMode.Once;
		boneAnim.CrossFade("stand2");
		boneAnim["stand1"].wrapMode = WrapMode.Loop;
		boneAnim["stand1"].speed = Random.Range(0.9f,1.2f);
		boneAnim.CrossFadeQueued("stand1");
		ResetNextPlayIdleTime();
	}
	
	private float GetNextPlayIdleTime(){
		// Zero means not scheduled yet, so the first query sets a time.
		if(nextPlayIdleTime == 0){
			ResetNextPlayIdleTime();
		}
		return nextPlayIdleTime;
	}
	
	private void ResetNextPlayIdleTime(){
		// Uses the per-object seeded random from the base class, giving a delay in [8, 15)
		// seconds.
		float val = 8f + (float)random.NextDouble() * 7f;
		nextPlayIdleTime = Time.time + val;
	}
}
