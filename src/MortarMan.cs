/*
 * A mortar soldier fires bursts. Each shot triggers the fire animation, and at 60% of its length a
 * delayed effect plays the sound and sparks a bullet toward the target.
 */
using UnityEngine;
using System.Collections;

public class MortarMan : General_Soldier_2D
{
	#region implemented abstract members of General_Soldier_2D

	protected override string GetGunTransName ()
	{
		return "gun";
	}

	protected override void Fire (BasicUnit _target)
	{
		// Firing is suppressed until fixedAPT seconds have passed since entering the current
		// state.
		if (Time.time - lastEnterStateTime < fixedAPT)
			return;
		lastAttackTime = Time.time;
		// Incrementing the ID makes any older burst coroutine stop at its next check.
		fireCoroutineID ++;
		StartCoroutine(_Fire(fireCoroutineID));

	}

	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
		// Crit is rolled once and shared by every shot in the burst.
		attackerInfo.isCRI = IsCRI();
		
		for (int i=0; i<attackAttribute.bulletCountPerInterval; ++i) {
			// The burst ends early once it is superseded, the target is gone, or the unit is
			// dying.
			if(fireCoroutineID != _fireCoroutineID || target == null || curState == UnitState.Die )
				break;
			
			float animLen = animController.Fire();
			// The release is delayed to 60% of the fire animation length.
			StartCoroutine(_FireEffect(animLen*0.6f,attackerInfo,i));
			
			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}

	IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo,int _idx)
	{
		yield return new WaitForSeconds(_delay);
		// The state is rechecked after the delay because the unit may have died or lost its
		// target.
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			Vector3 tarPoint = target.transform.position;

			// Unlike the rifleman, the mortar plays its sound when the round leaves, not when the
			// animation starts.
			UnitsAudioHelper.PlayClip (unitCode,curPosition,SoundType.fire);
			// This version rolls no dodge and shows no muzzle flash.
			BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ( myFirePos.position), DataUtil.GetVisableZ( tarPoint),attackerInfo,target,_idx);

		}
	}
	#endregion
}
