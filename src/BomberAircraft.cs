/*
 * A general bomber drops bombs one after another on a single target point, pausing
 * sparkOneBulletInterval between drops.
 */
using UnityEngine;
using System.Collections;

public class BomberAircraft : GeneralAircraft
{
	protected override IEnumerator _Fire (int _fireCoroutineID)
	{
		// The base count comes from the attack attributes. ADDAMMO can only add to it.
		int bulletCnt = attackAttribute.bulletCountPerInterval;

		TechRecord _techRecord = null;
		// Own units read their own tech record; opposing units read the opponent's record for this
		// level.
		if (isA)
			_techRecord = TechnologyManager.Instance.GetTechRecord (unitCode);
		else 
			_techRecord = TechnologyManager.Instance.GetOppositeTechRecord (unitCode, level);
		
		if (_techRecord != null && !_techRecord.IsEmpty()) {
			bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
		}
		
		for (int i=0; i<bulletCnt; ++i) {
				// Every bomb aims at the same targetPoint, with z adjusted by GetVisableZ at both
				// ends.
				BulletMgr2D.instance.MakeSuperBomb(DataUtil.GetVisableZ( transform.position), DataUtil.GetVisableZ(targetPoint),attackerInfo);
			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}
}
