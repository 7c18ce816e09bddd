/*
 * A fighter strafes across the target: it starts 168 units behind it and steps 21 units per
 * bullet, alternating bullets above and below the target height, with a sound at the start and at
 * each impact point.
 */
using UnityEngine;
using System.Collections;

public class FighterAircraft : GeneralAircraft
{
	protected override IEnumerator _Fire (int _fireCoroutineID)
	{
		float deltaY = 10.5f;
		// With deltaY starting at 10.5, the first bullet lands at target.y, the next at target.y −
		// 21, and they keep alternating.
		float oriY =  targetPoint.y  - 10.5f;
		Vector3 tarPos;
		if (FaceDirection == UnitDirection.RIGHT) {
			// The strafe begins 168 units behind the target on the side the fighter comes from.
			tarPos = targetPoint - new Vector3 (168f, 0, 0);
		} else {
			tarPos = targetPoint + new Vector3 (168f, 0, 0);
		}
		int bulletCnt = attackAttribute.bulletCountPerInterval;
		TechRecord _techRecord = null;
		if (isA)
			_techRecord = TechnologyManager.Instance.GetTechRecord (unitCode);
		else 
			_techRecord = TechnologyManager.Instance.GetOppositeTechRecord (unitCode, level);

		if (_techRecord != null && !_techRecord.IsEmpty()) {
			bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
		}
		UnitsAudioHelper.PlayClip(unitCode,_transform.position,SoundType.fire);
		for (int i=0; i<bulletCnt; ++i) {
			tarPos.y = deltaY + oriY;
			// Facing right with 8 bullets, eight steps of 21 bring x from target − 168 to exactly
			// target.x.
			float deltaX = 21f;
			if(!isA)
				deltaX = -deltaX;
			// The two flips cancel each other when a non-A unit is viewed from the Right site.
			if(BattleManager.Inst.LocalBattleSite == BattleSite.Right)
				deltaX = -deltaX;
			tarPos.x+=deltaX;
				BulletMgr2D.instance.MakeSuperBullet(DataUtil.GetVisableZ( transform.position), DataUtil.GetVisableZ(tarPos),attackerInfo);
			deltaY = -deltaY;
			UnitsAudioHelper.PlayClip(unitCode,tarPos,SoundType.fire);
			// This uses a fixed 0.05 s between bullets rather than sparkOneBulletInterval.
			yield return new WaitForSeconds(0.05f);
		}
	}
}
