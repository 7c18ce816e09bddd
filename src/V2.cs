/*
 * A bomber that hides modelObj at start and moves to its target point with zero arrival distance,
 * then launches rockets. Each rocket starts 1000 units behind and 500 above the unit and lands 105
 * units apart around targetPoint. ADDAMMO tech adds extra rockets.
 */
using UnityEngine;
using System.Collections;

public class V2 : BomberAircraft
{
    public GameObject modelObj;
    /// <summary>
    /// Half of the spacing; the landing offset uses maxDis * 2.1 = 105 units per rocket.
    /// </summary>
    float maxDis = 50f;

    public override void Regression()
    {
        base.Regression();

        if (moveComponent != null) moveComponent.Inactivate();
    }

    protected override void EquipMoveComponent()
    {
        modelObj.SetActive(false);
        moveComponent = gameObject.GetComponent<MC_Aircraft>();
        if (moveComponent == null)
        {
            moveComponent = gameObject.AddComponent<MC_Aircraft>();
        }
        moveComponent.StartMove(targetPoint, curMoveDirection, this, 0f);
    }

    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        int bulletCnt = attackAttribute.bulletCountPerInterval;
        TechRecord _techRecord = null;
        _techRecord = isA ? TechnologyManager.Instance.GetTechRecord(unitCode) : TechnologyManager.Instance.GetOppositeTechRecord(unitCode, level);
        if (_techRecord != null && !_techRecord.IsEmpty())
        {
            bulletCnt += _techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
        }

        float dis = 0f;
        float fireDis = 0f;
        if (FaceDirection == UnitDirection.RIGHT)
        {
        	// fireDis flips with the facing, so the launch point sits on the side opposite the
        	// facing.
        	dis = maxDis;
            fireDis = 1000f;
        }
        else
        {           
            dis = -maxDis;            
            fireDis = -1000f;
        }
        
        for (int i = 0; i < bulletCnt; i++)
        {
            float deltaY = 0f;
            if (i == 1) deltaY = 30;
            // Example facing right: rocket 0 lands 105 left of targetPoint, rocket 1 lands on it
            // but 30 higher, and rocket 2 lands 105 right.
            BulletMgr2D.instance.MakeV2Rocket(DataUtil.GetVisableZ(transform.position+new Vector3(-fireDis, 500f, 0f)),
                DataUtil.GetVisableZ(targetPoint + new Vector3(dis*(i-1)*2.1f,deltaY,0f)), attackerInfo);
            yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
        }
    }
}
