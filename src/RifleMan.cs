/*
 * A rifleman is the base soldier that the flamethrower, rocket, medic, commander and sniper units
 * build on. Fire starts a burst coroutine, and each shot plays the animation and sound and starts
 * an overridable _FireEffect that rolls the dodge, shows a muzzle flash and sparks a bullet.
 */
using UnityEngine;
using System.Collections;

public class RifleMan : General_Soldier_2D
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
		// Each new burst gets a new ID, so older bursts notice the mismatch and stop.
		fireCoroutineID ++;
		StartCoroutine(_Fire(fireCoroutineID));

	}

	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
        // One crit roll covers the whole burst.
        attackerInfo.isCRI = IsCRI();

		for (int i=0; i<attackAttribute.bulletCountPerInterval; ++i) {
			// The loop breaks when a newer burst has started, the target is lost, or the unit is
			// dying.
			if(fireCoroutineID != _fireCoroutineID || target == null || curState == UnitState.Die)
				break;

			animController.Fire();
			// The effect is started with zero delay, while subclasses override _FireEffect to
			// change what a shot produces.
			StartCoroutine(_FireEffect(0,attackerInfo,i));

			UnitsAudioHelper.PlayClip (unitCode,curPosition,SoundType.fire);

			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}

	protected virtual IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo,int _idx)
	{
		yield return new WaitForSeconds(_delay);
		// Each check guards against changes that happen while the coroutine waits.
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			// The dodge roll succeeds when Random.Range(0,1) is below AvoidRate. An AvoidRate of
			// 0.25 dodges about a quarter of shots.
			atkInfo.isAvoid =  UnityEngine.Random.Range(0,1f) < target.AvoidRate;

			Vector3 expPoint = myFirePos.position;
			Vector3 tarPoint = target.transform.position;

			expPoint = DataUtil.GetSuitablePos (expPoint);
			PackedSprite spr = ExplosionManager.instance.MakeExpEffect(ExplosionType.GUNFIRE, expPoint,Quaternion.identity);
			// The flash sprite is flipped 180° around y for units on the Right battle site.
			if(BattleManager.Inst.GetBattleSite(isA)==BattleSite.Right)
				spr.transform.Rotate(0,180,0);
			// The bullet starts from the raw muzzle position, while the flash uses the
			// GetSuitablePos-adjusted point.
			BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ( myFirePos.position), DataUtil.GetVisableZ( tarPoint),attackerInfo,target,_idx);

		}
	}
	#endregion

}
