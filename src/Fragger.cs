/*
 * A grenadier soldier throws grenades. Each Fire call starts a burst coroutine, and each shot in
 * the burst schedules its grenade at 60% of the fire animation.
 */
using UnityEngine;
using System.Collections;

public class Fragger : General_Soldier_2D
{
	#region implemented abstract members of General_Soldier_2D

	protected override string GetGunTransName ()
	{
		return "gun";
	}

	protected override void Fire (BasicUnit _target)
	{
		// Firing is suppressed until fixedAPT seconds have passed since the unit entered its
		// current state.
		if (Time.time - lastEnterStateTime < fixedAPT)
			return;
		lastAttackTime = Time.time;
		// Bumping the ID makes any older burst stop at its next loop check.
		fireCoroutineID ++;
		StartCoroutine(_Fire(fireCoroutineID));

	}

	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
		// A single crit roll covers the whole burst.
		attackerInfo.isCRI = IsCRI();
		
		for (int i=0; i<attackAttribute.bulletCountPerInterval; ++i) {
			// The burst stops early once it is superseded, the target is gone, or the unit is
			// dying.
			if(fireCoroutineID != _fireCoroutineID || target == null || curState == UnitState.Die )
				break;

			float animLen = animController.Fire();
			// The grenade release is delayed to 60% of the fire animation length.
			StartCoroutine(_FireEffect(animLen*0.6f,attackerInfo));
			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}

	protected virtual IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo)
	{
		yield return new WaitForSeconds(_delay);
		// The conditions are checked again after the delay, because the unit or the target may
		// have changed.
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			Vector3 tarPoint = target.transform.position;
			// Unlike bullets, the grenade lands on a position adjusted by GetSuitablePos.
			tarPoint = DataUtil.GetSuitablePos(tarPoint);
			BulletMgr2D.instance.ThrowGrenade(DataUtil.GetVisableZ( myFirePos.position), DataUtil.GetVisableZ( tarPoint),attackerInfo);
		}
	}

	#endregion

}
