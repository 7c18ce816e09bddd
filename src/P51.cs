/*
 * Strafes the target point. _Fire starts 168 units back on the facing side and adds any ADDAMMO
 * bonus from the side's tech record to the bullet count. Each bullet steps 21 units along x every
 * 0.07 s at a random y, with a fire sound per bullet.
 */
using UnityEngine;
using System.Collections;

public class P51 : FighterAircraft
{
    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        float deltaY = 10.5f;
        float oriY = targetPoint.y - 10.5f;
        Vector3 tarPos;
        if (FaceDirection == UnitDirection.RIGHT)
        {
            tarPos = targetPoint - new Vector3(168f, 0f, 0f);
        }
        else
        {
            tarPos = targetPoint + new Vector3(168f, 0f, 0f);
        }

        int bulletCnt = attackAttribute.bulletCountPerInterval;
        TechRecord _techRecord = null;
        _techRecord = isA ? TechnologyManager.Instance.GetTechRecord(unitCode) : TechnologyManager.Instance.GetOppositeTechRecord(unitCode, level);
        if (_techRecord != null && !_techRecord.IsEmpty())
        {
            bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
        }

        for (int i = 0; i < bulletCnt; i++)
        {
            // Random.Range with ints excludes 15, so y falls between 42 below and 18.9 above
            // targetPoint.y, in 2.1-unit steps.
            tarPos.y = (int)Random.Range(-15, 15) * 2.1f + oriY;

            float deltaX = 21f;
            if (!isA) deltaX = -deltaX;
            if (BattleManager.Inst.LocalBattleSite == BattleSite.Right)
                deltaX = -deltaX;
            tarPos.x += deltaX;
            BulletMgr2D.instance.MakeSuperBullet(
                DataUtil.GetVisableZ(transform.position),
                DataUtil.GetVisableZ(tarPos), attackerInfo);

            deltaY = -deltaY;
            UnitsAudioHelper.PlayClip(unitCode, tarPos, SoundType.fire);
            yield return new WaitForSeconds(0.07f);
        }
    }
}
