/*
 * Moves a large projectile to a target point, on either a straight line or a curved arc, and deals
 * area damage when its flight time runs out. SetUp must run first. It stores the attack info,
 * works out the direction or the vertical deceleration plus the flight time, and schedules a
 * return to the object pool after three seconds. Update counts the flight time down and moves the
 * object each frame. When the time reaches zero, Hit marks the shot as hit, applies damage through
 * ProcHitted, plays a sound and spawns an explosion. ProcHitted sorts opposing units into a close
 * circle and a wider rectangle, and each group is damaged differently.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigBullet2D : MonoBehaviour
{

    public float speedOri;
    public float speedYOri;

    private float speed;
    private float speedY;

    public UnityEngine.ParticleSystem par;

    private Vector3 tarPos;
    private Vector3 dir; //direction

    float accValue;
    AttackerInfo2D atkInfo;
    bool hitted;
    bool isPlayer;
    bool isCurve;

    float hitTime;
    List<BasicUnit> heartList = new List<BasicUnit>();
    List<BasicUnit> critHeartList = new List<BasicUnit>();

    float innerRange;
    float outerRange;

    void OnDestroy()
    {
        atkInfo = null;
    }

    public void SetUp(Vector3 pos, AttackerInfo2D _atkInfo, bool _isCurve)
    {
        tarPos = pos;
        atkInfo = _atkInfo;
        isPlayer = atkInfo.IsA();
        isCurve = _isCurve;
        hitted = false;
        speed = speedOri;
        speedY = speedYOri;

        // These speedY overrides only matter on the curved path, because the straight path never
        // reads speedY.
        if(atkInfo.AttackerCode.Contains("E6"))
        {
            speedY = 3000;
        }
        else if(atkInfo.AttackerCode.Contains("AH1"))
        {
            speedY = 800;
        }

        par.Play();
        Vector3 tmpPos = this.transform.position;

        if (!isCurve)
        {
            dir = tarPos - tmpPos;
            dir.Normalize();

            float dis = Vector3.Distance(new Vector3(tmpPos.x,tmpPos.y,0f), new Vector3(tarPos.x,tarPos.y,0f));

            // The flight stops 40 units short of the target, clamped at zero. For example, a
            // distance of 440 at speed 200 gives a hitTime of (440 - 40) / 200 = 2 seconds.
            dis = Mathf.Max(dis - 40.0f, 0.0f);
            hitTime = dis / speed;
        }
        else
        {
            // The two sign flips cancel out, so an enemy shot fired on the Right battle site keeps
            // a positive horizontal speed.
            if (!isPlayer)
            {
                speed = -speed;
            }

            if(BattleManager.Inst.LocalBattleSite == BattleSite.Right)
            {
                speed = -speed;
            }

            float distanceX = tarPos.x - tmpPos.x;

            // When distanceX is zero, accValue and hitTime keep whatever values they held before
            // this call.
            if (distanceX != 0f)
            {
                // The horizontal speed v is constant and the vertical speed starts at speedY and
                // falls by a each second, so reaching (dx, dy) after t = dx / v needs a =
                // 2v(speedY·dx − v·dy) / dx². For example, v = 400, speedY = 800, dx = 800 and dy
                // = 0 give a = 800 and t = 2, so speedY goes from 800 to −800.
                accValue = (2f * speed * (speedY * distanceX - speed * (tarPos.y - tmpPos.y))) / (distanceX * distanceX);
                accValue = Mathf.Abs(accValue);

                hitTime = distanceX / speed;
            }
        }

        // This timer runs whether or not the shot has hit, so the pooled object is always returned
        // three seconds after SetUp.
        Invoke("SelfDestroy", 3.0f);
    }

    void ProcHitted()
    {        
        // A player-side shot damages UnitListB, and any other shot damages UnitListA.
        List<BasicUnit> units = isPlayer ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;

        BasicUnit unit;
        heartList.Clear();
        critHeartList.Clear();

        float range = atkInfo.GetSqrHitRange();
        outerRange = Mathf.Sqrt(range);
        // range is already squared, so range · 0.16 is (0.4 · outerRange)². For example, a range
        // of 10000 gives an outer reach of 100, a close radius of 40 and a rectangle half-height
        // of 50.
        float minRange = range * 0.16000001f;
        innerRange = outerRange * 0.5f;

        Vector3 tmpVec3;
        int count = units.Count;
        for (int i = 0; i < count; ++i)
        {
            unit = units[i];
            if(unit == null)
            {
                continue;
            }

            Vector3 pos = unit.transform.position;
            tmpVec3 = pos - tarPos;
            tmpVec3.z = 0;
            // Units inside the close circle go to critHeartList only. Any other unit within
            // outerRange horizontally and innerRange vertically goes to heartList.
            if (tmpVec3.sqrMagnitude < minRange)
            {
                critHeartList.Add(unit);
            }
            else if (Mathf.Abs(pos.x - tarPos.x) < outerRange && Mathf.Abs(pos.y - tarPos.y) < innerRange)
            {
                heartList.Add(unit);       
            }
        }

        foreach (BasicUnit bu in heartList)
        {
            if(bu != null)
            {
                // Rectangle units get BeAttack with an extra 0.3 argument, while close units get
                // the plain call below.
                bu.BeAttack(atkInfo, 0.3f);
            }
        }

        foreach (BasicUnit bu in critHeartList)
        {
            if (bu != null)
            {
                bu.BeAttack(atkInfo);
            }
        }

        // The unit code is checked in order, so a code that contains both "T3" and "T4" gets the
        // first shake.
        if (InGameCameraControl.IsExsit)
        {
            if (atkInfo.attacker.UnitCode.Contains("T3"))
            {
                InGameCameraControl.Inst.ShakeCamera(2.0f, 0.2f);
            }
            else if (atkInfo.attacker.UnitCode.Contains("T4"))
            {
                InGameCameraControl.Inst.ShakeCamera(5.0f, 0.25f);
            }
            else if (atkInfo.attacker.UnitCode.Contains("U2"))
            {
                InGameCameraControl.Inst.ShakeCamera(5.0f, 0.25f);
            }
        }
    }

    void SelfDestroy()
    {
        par.Stop();
        par.Clear();
        // The object goes back to the pool instead of being destroyed, so SetUp has to reset every
        // per-shot field on reuse.
        ObjectPoolManager.destroyPooled(this.gameObject);
    }


    // Update is called once per frame
    void Update()
    {
        if(hitted)
        {
            return;
        }

        // hitTime is lowered before the check, so the frame that takes it to zero or below
        // triggers Hit instead of moving.
        hitTime -= Time.deltaTime;

        if (isCurve)
        {
            if (hitTime > 0)
            {
                // Lowering speedY by accValue each second bends the path into a parabola that
                // lands after hitTime seconds.
                speedY = speedY - accValue * Time.deltaTime;
                transform.Translate(speed * Time.deltaTime, speedY * Time.deltaTime, 0);
            }
            else
            {
                Hit();
            }
        }
        else
        {
            if (hitTime > 0)
            {
                transform.Translate(dir * speed * Time.deltaTime);
            }
            else
            {
                Hit();
            }
        }
    }

    void Hit()
    {
        hitted = true;
        par.Stop();
        ProcHitted();

        if (atkInfo != null)
        { 
            UnitsAudioHelper.PlayClip(atkInfo.AttackerCode, this.transform.position, SoundType.bomb);
        }

        // "T4" is tested before the broader "U" match, and the two branches pass different size
        // values to MakeExpEffect.
        if (atkInfo.attacker.UnitCode.Contains("T4"))
        {
            ExplosionManager.instance.MakeExpEffect(ExplosionType.BZD, tarPos, Quaternion.identity, 120, 50);
        }
        else if (atkInfo.attacker.UnitCode.Contains("U"))
        {
            ExplosionManager.instance.MakeExpEffect(ExplosionType.BZD, tarPos, Quaternion.identity, 192, 80);
        }
        else
        {
            ExplosionManager.instance.MakeExpEffect(ExplosionType.BZD, tarPos, Quaternion.identity);
        }
    }

    void OnDrawGizmos()
    {
        // The sphere shows the close radius (0.4 · outerRange) and the box shows the wider damage
        // rectangle.
        Gizmos.DrawWireSphere(tarPos, outerRange * 0.4f);
        Gizmos.DrawWireCube(tarPos, new Vector3(outerRange * 2, innerRange * 2, 1));
    }

}
