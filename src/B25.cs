/*
 * A B25 bomber drops a line of small bombs that alternate above and below the target height and
 * march across the target in the facing direction. It flies with MC_Aircraft, passing 800 as the
 * extra StartMove argument.
 */
using UnityEngine;
using System.Collections;

public class B25 : BomberAircraft
{

	protected override IEnumerator _Fire (int _fireCoroutineID)
	{
		Vector3 tarPos = targetPoint;
		int bulletCnt = attackAttribute.bulletCountPerInterval;
		TechRecord _techRecord = null;
		if (isA)
			_techRecord = TechnologyManager.Instance.GetTechRecord (unitCode);
		else 
			_techRecord = TechnologyManager.Instance.GetOppositeTechRecord (unitCode, level);

		if (_techRecord != null && !_techRecord.IsEmpty()) {
			// Technology upgrades only ever add bombs: the base count per interval plus the
			// ADDAMMO bonus from the local or opposing record.
			bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
		}
		float interval = 0.08f;
		float sign = FaceDirection == UnitDirection.RIGHT ? 1 : -1;
		float deltaY = 10.5f;
		for (int i=0; i<bulletCnt; ++i) {
			// Each bomb steps 52.5 units (25 × 2.1) along x from an offset of about 210 behind the
			// target. Facing right, bomb 0 lands at −210, bomb 4 lands about at the target, and
			// bomb 8 lands at +210.
			tarPos.x = targetPoint.x + sign * 25f * 2.1f * i - 209.99998f * sign;
			tarPos.y = targetPoint.y + deltaY;
			// Flipping the sign each shot makes the y offsets alternate +10.5, −10.5, +10.5, and
			// so on.
			deltaY = -deltaY;
				BulletMgr2D.instance.MakeLittleBomb(DataUtil.GetVisableZ( transform.position), DataUtil.GetVisableZ(tarPos),attackerInfo);
			yield return new WaitForSeconds(interval);
		}
	}



	protected override void EquipMoveComponent()
    {
        moveComponent = GetComponent<MC_Aircraft>();
        if (moveComponent == null)
            moveComponent = gameObject.AddComponent<MC_Aircraft>();
		// The trailing 800 is the only difference from the other bombers' StartMove calls.
		moveComponent.StartMove(targetPoint, curMoveDirection,this,800);
    }
}
