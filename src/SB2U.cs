/*
 * Drops a line of small bombs across the target point. _Fire starts 84 units back on the facing
 * side, adds any ADDAMMO tech bonus and rolls the critical flag once for the whole run. Each bomb
 * then steps 31.5 units along x every 0.1 s, with y spread about ±31.5.
 */
using UnityEngine;
using System.Collections;

public class SB2U : BomberAircraft
{
    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        Vector3 tarPos;
        if (FaceDirection == UnitDirection.RIGHT)
        {
            tarPos = targetPoint - new Vector3(84f, 0f, 0f);
        }
        else
        {
            tarPos = targetPoint + new Vector3(84f, 0f, 0f);
        }

        int bulletCnt = attackAttribute.bulletCountPerInterval;
        TechRecord _techRecord = null;
        _techRecord = isA ? TechnologyManager.Instance.GetTechRecord(unitCode) : TechnologyManager.Instance.GetOppositeTechRecord(unitCode, level);
        if (_techRecord != null && !_techRecord.IsEmpty())
        {
            bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
        }
        float sign = FaceDirection == UnitDirection.RIGHT ? 1 : -1;
        attackerInfo.isCRI = IsCRI();

        for (int i = 0; i < bulletCnt; i++)
        {
            tarPos.y = targetPoint.y + Random.Range(-31.499998f, 31.499998f);

            float deltaX = 31.499998f;
            if (!isA) deltaX = -deltaX;
            if (BattleManager.Inst.LocalBattleSite == BattleSite.Right)
                deltaX = -deltaX;
            tarPos.x += deltaX;
            // Each bomb aims 50 units behind tarPos against the facing. Example: facing right on
            // side A at the left site, the first tarPos is 52.5 short of the target and the bomb
            // aims 102.5 short.
            BulletMgr2D.instance.MakeLittleBomb(
                DataUtil.GetVisableZ(transform.position),
                DataUtil.GetVisableZ(tarPos - new Vector3(sign * 50f, 0f, 0f)), attackerInfo);

            yield return new WaitForSeconds(0.1f);
        }
    }
}
