/*
 * A tank drives a legacy Animation through the state-machine hooks: a stand animation while idle,
 * a looping run animation that plays backward while retreating, the fire animation set to play
 * once when attacking, and on death an explosion and a destroy animation followed by a one-second
 * fade before EndDie.
 */
using UnityEngine;

public class SimpleTank : General_Tank_2D
{
	/// <summary>
	/// This marks the moment the destroy sequence ends and is used to drive the fade.
	/// </summary>
	float dieTime;
	/// <summary>
	/// Holds the child renderers captured at death so that the fade can change their alpha.
	/// </summary>
	Renderer[] r;
	#region implemented abstract members of StateableUnit


	public override void ResetMoveDir(UnitDirection _moveDir)
	{
		base.ResetMoveDir(_moveDir);

		// A speed of −1 plays the run animation in reverse while retreating.
		_anim["run"].speed = isRetreating ? -1 : 1;
	}

	public override void StartIdle()
	{
		PreEnterIdle();

		ResetDefaultMoveDir();

		_anim.Play("stand");
	}

	public override void IdleProgress()
	{
		// Waits for any fire animation to finish before re-entering attack.
		if (_anim.IsPlaying("fire"))
			return;
		if (isONA)
			return;

		if (target!=null) {
			StartAttack(target);
		}
	}

	public override void EndIdle()
	{
	}

	public override void StartMove()
	{
		PreEnterMove();

		// Run loops for the whole move state, and CrossFade blends it in from the current
		// animation.
		_anim["run"].wrapMode = WrapMode.Loop;
		_anim.CrossFade("run");

		if(moveComponent != null)
			moveComponent.StartMove();
	}

	public override void MoveProgress()
	{
		if (isONA)
			return;

		if (target!=null) {
			StartAttack(target);
		}
	}

	public override void EndMove()
	{
		if(moveComponent != null)
			moveComponent.StopMove();
	}

	public override void StartAttack(BasicUnit _tar)
	{
		PreEnterAttack(_tar);

		// A fire animation already in progress is allowed to finish, and everything else is
		// stopped.
		if (!_anim.IsPlaying("fire"))
			_anim.Stop();

		// This only configures fire to play once and does not start it.
		_anim["fire"].wrapMode = WrapMode.Once;
	}

	public override void AttackProgress()
	{
		base.AttackProgress();
	}

	public override void EndAttack()
	{
		// Ending an attack drops the target, so IdleProgress and MoveProgress will not attack
		// again until a new target is set.
		target = null;
	}

	public override void StartDie()
	{
		PreEnterDie();

		if(moveComponent != null)
		{
			// Clears the remaining path so the wreck does not keep moving.
			moveComponent.ClearPath();
		}

		UnitsAudioHelper.PlayClip(unitCode,_transform.position,SoundType.expl);
		// Vector3.back moves the explosion toward the camera so it draws in front of the tank.
		ExplosionManager.instance.MakeOverExp(_transform.position + Vector3.back);
		_anim.Stop();

		if(levelSpr != null)
			levelSpr.Hide(true);

		if (_anim.AnimationClipExists("destroy")) {
			_anim["destroy"].wrapMode = WrapMode.ClampForever;
			_anim.Play("destroy");
			// With a destroy animation, EndDie runs after 5 s and the fade starts at second 4.
			Invoke("EndDie", 5f);
			dieTime = Time.time+5;
		} else {
			Debug.Log(unitCode+"      did not have destroy animation");
			// Without one, EndDie runs after 3 s and dieTime is not updated.
			Invoke ("EndDie", 3);
		}
		r = this.gameObject.GetComponentsInChildren<Renderer>();
	}

	public override void DieProgress() {
		// Alpha equals the time left before dieTime. With dieTime = 105 at Time.time 104.5 the
		// alpha is 0.5, and it reaches 0 at 105.
		if (Time.time > dieTime - 1 && r!=null) {
			foreach (Renderer rr in r) {
				PackedSprite p = rr.GetComponent<PackedSprite>();
				// Packed sprites keep a white tint, while material renderers get a 0.5 grey tint
				// with the same alpha.
				if(p!=null)p.SetColor(new Color(1,1,1,dieTime-Time.time));
				else foreach (Material m in rr.materials) {
					m.SetColor("_Color",new Color(0.5f,0.5f,0.5f,dieTime-Time.time));
				}					
				
			}
		}
	}

	public override void EndDie()
	{
		PreExitDie();
	}

	#endregion

	void OnDrawGizmos() {
		if (_transform!=null) {
			// This draws a 10-unit cube at the tank's position as an editor marker.
			Gizmos.DrawCube(_transform.position, new Vector3(10,10,10));
		}
	}

}
