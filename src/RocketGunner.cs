/*
 * A rocket soldier reuses the rifleman burst and replaces each shot's effect with a bullet aimed
 * at a GetSuitablePos-adjusted target point.
 */
using UnityEngine;
using System.Collections;

public class RocketGunner : RifleMan
{
	protected override string GetGunTransName ()
	{
		return "gun";
	}

	protected override IEnumerator _FireEffect(float _delay,AttackerInfo2D atkInfo,int _idx)
	{
		yield return new WaitForSeconds(_delay);
		// There is no dodge roll or muzzle flash here, only the rechecked state before firing.
		if(curState != UnitState.Die && animController.IsFiring() && target!=null)
		{
			Vector3 tarPoint = target.transform.position;
			tarPoint = DataUtil.GetSuitablePos(tarPoint);
			BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ( myFirePos.position), DataUtil.GetVisableZ( tarPoint),attackerInfo,target,_idx);
		}
	}

}
