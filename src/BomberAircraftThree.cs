/*
 * A bomber spreads its bombs along x around the target, offsetting the second bomb upward by 50,
 * with spacing set by maxDis and the facing direction.
 */
using UnityEngine;
using System.Collections;

public class BomberAircraftThree : GeneralAircraft
{
	/// <summary>
	/// This sets the spacing unit. Each bomb index moves 2.1 × maxDis along x.
	/// </summary>
	float maxDis = 50;
	protected override IEnumerator _Fire (int _fireCoroutineID)
	{
		int bulletCnt = attackAttribute.bulletCountPerInterval;

		TechRecord _techRecord = null;
		if (isA)
			_techRecord = TechnologyManager.Instance.GetTechRecord (unitCode);
		else 
			_techRecord = TechnologyManager.Instance.GetOppositeTechRecord (unitCode, level);
		
		if (_techRecord != null && !_techRecord.IsEmpty()) {
			bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
		}
		float sign = FaceDirection == UnitDirection.RIGHT ? 1 : -1;
		float dis = sign * maxDis;
		// The start offset sits 100 units behind the target relative to the facing direction.
		float preDis = -sign * 100f;
		for (int i=0; i<bulletCnt; ++i) {
				float yOffset = 0;
				if(i == 1)
				{
					yOffset = 50;
				}
				// Facing right with three bombs: dis = 50 and preDis = −100, so the x offsets are
				// −100, 5 and 110, and only bomb 1 gets y + 50.
				BulletMgr2D.instance.MakeSuperBomb(DataUtil.GetVisableZ( transform.position), DataUtil.GetVisableZ(targetPoint + new Vector3(dis * i * 2.1f + preDis,yOffset,0)),attackerInfo);
			yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
		}
	}
}
