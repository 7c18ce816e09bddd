/*
 * Drives a flame-firing tank. Each shot in _Fire sends a flame detector toward the target. A
 * separate particle flame is created on StartAttack, re-aimed and stretched on each AttackProgress
 * and SearchTarget, and stopped on EndAttack or StartDie. The flame is created once and reused:
 * FlameOff stops it and schedules ClearFlame, and a later FlameOn cancels that through
 * CancelInvoke.
 */
using UnityEngine;
using System.Collections;

public class FireTank : SimpleTank
{
    protected ParticleSystem myFlame;
    /// <summary>
    /// Flame speed, used to turn the distance to the target into particle lifetime.
    /// </summary>
    float fVel = 500;
    protected override string GetGunTransName()
    {
        return "Stuart_paoguan";
    }

    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        attackerInfo.isCRI = IsCRI();
        bool isPlayedAudio = false;
        for (int i = 0; i < attackAttribute.bulletCountPerInterval; i++)
        {
            // A newer fire call bumps fireCoroutineID, so this loop stops as soon as it is
            // outdated or the target is gone.
            if (fireCoroutineID != _fireCoroutineID || target == null)
            {
                break;
            }

            if (myFirePos != null) BulletMgr2D.instance.MakeFlameDetector(DataUtil.GetVisableZ(myFirePos.position),
            	DataUtil.GetVisableZ(target.transform.position), attackerInfo);

            _anim["fire"].time = 0f;
            _anim.Play("fire");
            // The sound plays once per burst, not once per shot.
            if (!isPlayedAudio)
            {
                isPlayedAudio = true;
                UnitsAudioHelper.PlayClip(unitCode, curPosition, SoundType.fire);
            }

            yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
        }
    }

    void FlameOn(Vector3 tarPos)
    {
        CancelInvoke();
        Vector3 dis = tarPos - myFirePos.position;
        float angle = Mathf.Atan2(tarPos.y - myFirePos.position.y, tarPos.x - myFirePos.position.x);
        dis.z = 0;
        // Example: a target 250 units away in x and y gives 250 / 500 + 0.1 = 0.6 seconds of
        // lifetime.
        float time = dis.magnitude / fVel + 0.1f;

        if (myFlame == null)
        {
            myFlame = BulletMgr2D.instance.MakeFlame(DataUtil.GetVisableZ(myFirePos.position), angle);
        }
        myFlame.startLifetime = time;
        myFlame.Play();
    }

    void ResetFlame(Vector3 tarPos)
    {
        if (myFlame == null)
        {
            return;
        }

        Vector3 dis = tarPos - myFirePos.position;
        float angle = Mathf.Atan2(tarPos.y - myFirePos.position.y, tarPos.x - myFirePos.position.x);
        dis.z = 0;
        float time = dis.magnitude / fVel + 0.1f;

        // Atan2 returns radians; multiplying by 180/3.1415 turns the angle into degrees around the
        // z axis.
        myFlame.transform.rotation = Quaternion.AngleAxis(angle * 180 / 3.1415f, Vector3.forward);
        myFlame.startLifetime = time;
    }

    void FlameOff()
    {
        if (myFlame != null)
        {
            myFlame.Stop();
            // ClearFlame removes the remaining particles 0.8 s later, unless FlameOn cancels it
            // first.
            Invoke("ClearFlame", 0.8f);
        }
    }

    void ClearFlame()
    {
        myFlame.Clear();
    }

    public override void StartAttack(BasicUnit _tar)
    {
        base.StartAttack(_tar);
        FlameOn(DataUtil.GetVisableZ(_tar.transform.position));
    }

    public override void AttackProgress()
    {
        base.AttackProgress();
        if (myFlame != null)
        {
            myFlame.transform.position = DataUtil.GetVisableZ( myFirePos.position);
            if (target != null)
            {
                ResetFlame(target.transform.position);
            }
        }
    }

    public override void EndAttack()
    {
        FlameOff();
        base.EndAttack();
    }

    public override void StartDie()
    {
        FlameOff();
        base.StartDie();
    }

    public override BasicUnit SearchTarget()
    {
        BasicUnit mtarget = base.SearchTarget();
        if (mtarget != null)
        {
            ResetFlame(DataUtil.GetVisableZ(mtarget.transform.position));
        }
        return mtarget;
    }
}
