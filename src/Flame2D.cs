using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Invisible detector of a flame thrower's shot. It runs from the muzzle to the aim point at the
/// speed of the flame particles and burns every enemy it passes within the attacker's hit range,
/// each one once. The visible flame is a separate particle system.
/// </summary>
public class Flame2D : MonoBehaviour
{

    /// <summary>
    /// Same speed as the flame particles of FireGunner and FireTank, so the damage arrives with
    /// the flame.
    /// </summary>
    public float speed = 500;

    private const float MIN_RANGE = 40f;

    private Vector3 tarPos;
    private Vector3 dir; //direction

    AttackerInfo2D atkInfo;
    bool isPlayer;
    bool finished;
    float flyTime;
    float sqrRange;

    HashSet<BasicUnit> burntUnits = new HashSet<BasicUnit>();
    List<BasicUnit> heartList = new List<BasicUnit>();

    void OnDestroy()
    {
        atkInfo = null;
        burntUnits.Clear();
    }

    public void SetUp(Vector3 pos, AttackerInfo2D _atkInfo)
    {
        tarPos = pos;
        atkInfo = _atkInfo;
        isPlayer = atkInfo.IsA();
        finished = false;
        burntUnits.Clear();

        Vector3 tmpPos = this.transform.position;
        dir = tarPos - tmpPos;
        dir.z = 0;
        float dis = dir.magnitude;
        dir.Normalize();

        flyTime = dis / speed;
        // A flame always reaches at least MIN_RANGE around itself, so the target it was aimed at
        // is burnt even when the attacker has no hit range.
        sqrRange = Mathf.Max(atkInfo.GetSqrHitRange(), MIN_RANGE * MIN_RANGE);

        // Units right at the muzzle are burnt at once.
        Detect();
    }

    void Update()
    {
        if (finished)
        {
            return;
        }

        flyTime -= Time.deltaTime;
        if (flyTime > 0)
        {
            transform.Translate(dir * speed * Time.deltaTime, Space.World);
            Detect();
        }
        else
        {
            transform.position = tarPos;
            Detect();
            finished = true;
            ObjectPoolManager.destroyPooled(this.gameObject);
        }
    }

    /// <summary>
    /// A player's flame only checks list B, any other flame only list A. Depth is ignored.
    /// </summary>
    void Detect()
    {
        List<BasicUnit> units = isPlayer ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;
        Vector3 curPos = this.transform.position;

        heartList.Clear();
        int count = units.Count;
        for (int i = 0; i < count; ++i)
        {
            BasicUnit unit = units[i];
            if (unit == null || burntUnits.Contains(unit))
            {
                continue;
            }

            // Flames stay on the ground, so aircraft are never burnt.
            if (unit.Category == ArmyCategory.AIRFORCE)
            {
                continue;
            }

            Vector3 offset = unit.transform.position - curPos;
            offset.z = 0;
            if (offset.sqrMagnitude < sqrRange)
            {
                heartList.Add(unit);
            }
        }

        foreach (BasicUnit bu in heartList)
        {
            burntUnits.Add(bu);
            if (bu != null)
            {
                bu.BeAttack(atkInfo);
            }
        }
    }
}
