/*
 * Flies a small bullet in a straight line toward a point near its target unit and deals one
 * BeAttack to that unit when it gets within 70 units. SetUp aims and rotates the bullet, uses a
 * per-code probability to decide whether its particle trail plays, hides the sprite after 0.3
 * seconds and returns the object to the pool after 2 seconds. Update moves the bullet in world
 * space until it arrives, then stops it, spawns blood for soldier targets and applies the damage
 * once.
 */
using UnityEngine;
using System.Collections;

public class Bullet2D : MonoBehaviour
{

    public float speed;
    public UnityEngine.ParticleSystem par;
    public PackedSprite spr;

    Vector3 tarPos;
    Vector3 dir; //direction
    BasicUnit tarUnit;

    AttackerInfo2D atkInfo;
    bool hitted;
    bool isPlayer;

    int bulletIdx;

    private static Hashtable table;
    private bool needBlood = true;

    static Bullet2D()
    {
        table = new Hashtable();
        // The listed attacker codes get a 50% trail chance, and every other code gets 100 from
        // GetParticleSystemProb.
        table.Add("AE1", 50);
        table.Add("AE2", 50);
        table.Add("AE4", 50);
        table.Add("GE1", 50);
        table.Add("GE2", 50);
        table.Add("GE4", 50);
    }

    private static int GetParticleSystemProb(string _unitCode)
    {
        int result = 100;
        if (table.ContainsKey(_unitCode))
        {
            result = (int)table[_unitCode];
        }

        return result;
    }

    void OnDestroy()
    {
        tarUnit = null;
        atkInfo = null;
    }

    public void SetUp(Vector3 pos, BasicUnit _tarUnit, AttackerInfo2D _atkInfo, int _idx)
    {
        bulletIdx = _idx;

        tarPos = pos;
        // The aim point is raised by 40 and then jittered. Integer Random.Range excludes its
        // maximum, so the offset is −40..39 when the attack is avoided and −10..9 otherwise.
        tarPos.y += 40;
        if (_atkInfo.isAvoid)
        {
            tarPos.y += UnityEngine.Random.Range(-40, 40);
        }
        else
        {
            tarPos.y += UnityEngine.Random.Range(-10, 10);
        }

        tarUnit = _tarUnit;
        atkInfo = _atkInfo;
        isPlayer = atkInfo.IsA();

        Vector3 tmpPos = this.transform.position;
        float radius = Mathf.Atan2((tarPos.y - tmpPos.y), (tarPos.x - tmpPos.x));
        dir = tarPos - tmpPos;
        dir.Normalize();

        // Atan2 returns radians, which are turned into degrees here with 3.1415 as the value of
        // pi.
        this.transform.rotation = Quaternion.AngleAxis(radius * 180 / 3.1415f, Vector3.forward);

        par.Clear();
        // Only the bullet with index 0 can show a trail, so a volley plays at most one trail.
        if (bulletIdx == 0)
        {
            int prob = GetParticleSystemProb(_atkInfo.AttackerCode);
            if (UnityEngine.Random.Range(0, 100) < prob)
            {
                par.Play();
            }
            else
            {
                par.Stop();
            }
        }
        else
        {
            par.Stop();
        }
        
        spr.Hide(false);
        hitted = false;
        Invoke("SelfHide", 0.3f);
        Invoke("SelfDestroy", 2.0f);
        
        // Blood is spawned on impact only for SOLDIERS targets.
        if (tarUnit.Category == ArmyCategory.SOLDIERS)
        {
            needBlood = true;
        }
        else
        {
            needBlood = false;
        }
    }

    void SelfHide()
    {
        spr.Hide(true);
    }

    void SelfDestroy()
    {
        ObjectPoolManager.destroyPooled(this.gameObject);
    }

    void MakeBlood()
    {
        tarPos = DataUtil.GetSuitablePos(tarPos);
        tarPos.y += 5;
        tarPos.z -= 5;
        PackedSprite pSpr = ExplosionManager.instance.MakeExpEffect(ExplosionType.BLOOD, tarPos, Quaternion.identity);

        if (isPlayer)
        {
            // Player shots turn the blood effect 180 degrees around the y axis so that it faces
            // the other way.
            pSpr.transform.Rotate(0, 180, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (hitted)
        {
            return;
        }

        // Squared distances are compared against 70². An avoided attack never meets this
        // condition, so it flies on until the 2-second pool return.
        if ((tarPos - this.transform.position).sqrMagnitude < 70 * 70 && !atkInfo.isAvoid)
        {
            hitted = true;
            par.Stop();
            spr.Hide(true);
            if (needBlood)
            {
                MakeBlood();
            }

            if (tarUnit != null)
            {
                tarUnit.BeAttack(atkInfo);
            }
        }
        else
        {
            transform.Translate(dir * speed * Time.deltaTime, Space.World);
        }
    }
}
