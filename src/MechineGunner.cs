/*
 * A machine gunner fires bursts. Each shot plays the fire animation and sound, then at half the
 * animation length shows a muzzle flash and sparks a bullet carrying its burst index and a fresh
 * dodge roll.
 */
using UnityEngine;
using System.Collections;

public class MechineGunner : General_Soldier_2D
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
		// A new ID invalidates any burst still running, which then breaks out of its loop.
		fireCoroutineID ++;
		StartCoroutine(_Fire(fireCoroutineID));

	}

	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
		// Crit is rolled once per burst, while dodge is rolled per shot.
		attackerInfo.isCRI = IsCRI();

		for (int i=0; i<attackAttribute.bulletCountPerInterval; ++i) {
			if(fireCoroutineID != _fireCoroutineID || target == null || curState == UnitState.Die )
				break;

			float animLen = animController.Fire();
			// The bullet appears halfway through the fire animation, and the shot index is passed
			// along.
			StartCoroutine(_FireEffect(animLen*0.5f,attackerInfo,i));

			// The sound plays when the animation starts, not when the bullet appears.
			UnitsAudioHelper.PlayClip (unitCode,curPosition,SoundType.fire);

			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}

	IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo,int _idx)
	{
		yield return new WaitForSeconds(_delay);
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			// The bullet is dodged when a uniform roll in [0,1) falls below the target's
			// AvoidRate. An AvoidRate of 0.3 means about 30% of shots miss.
			atkInfo.isAvoid =  UnityEngine.Random.Range(0,1f) < target.AvoidRate;
			Vector3 expPoint = myFirePos.position;
			Vector3 tarPoint = target.transform.position;

			expPoint = DataUtil.GetSuitablePos (expPoint);
			PackedSprite spr = ExplosionManager.instance.MakeExpEffect(ExplosionType.GUNFIRE, expPoint,Quaternion.identity);
			// The flash sprite is mirrored around the y axis for units on the Right battle site.
			if(BattleManager.Inst.GetBattleSite(isA)==BattleSite.Right)
				spr.transform.Rotate(0,180,0);
			// The bullet starts at the muzzle-flash point, which has been adjusted by
			// GetSuitablePos.
			BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ( expPoint), DataUtil.GetVisableZ( tarPoint),attackerInfo,target,_idx);

		}
	}
	#endregion
}
