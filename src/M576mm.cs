/*
 * Plays two animation sets, _anim and _soldierAnim, side by side through idle, move, attack, fire
 * and death. _Fire moves each shot sideways by up to hitRange. StartDie schedules EndDie after the
 * longer of the two death clips.
 */
using UnityEngine;
using System.Collections;

public class M576mm : HeavyGun
{
    protected override string GetGunTransName()
    {
        return  "paoguan";
    }

    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        attackerInfo.isCRI = IsCRI();
        bool isPlayedAudio = false;
        // Each pass fires one shell and stops early if a newer fire call changed fireCoroutineID
        // or the target is gone.
        for (int i = 0; i < attackAttribute.bulletCountPerInterval; i++)
        {
            if (fireCoroutineID != _fireCoroutineID || target == null)
            {
                break;
            }

            Vector3 tarPoint = target.transform.position;
            // Example: a hitRange of 40 moves the aim anywhere from 40 left to 40 right; y is
            // untouched.
            tarPoint.x += Random.Range(-attackAttribute.hitRange, attackAttribute.hitRange);     // 砲击时，施加横向精度影响
            tarPoint = DataUtil.GetSuitablePos(tarPoint);
            if (myFirePos != null)
            {
                BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(myFirePos.position),
                    DataUtil.GetVisableZ(tarPoint), attackerInfo, target, i);
            }

            _anim["fire"].time = 0f;
            _anim.Play("fire");
            
            _soldierAnim["fire"].time = 0f;
            _soldierAnim.Play("fire");

            // The sound plays once per burst.
            if (!isPlayedAudio)
            {
                isPlayedAudio = true;
                UnitsAudioHelper.PlayClip(unitCode, curPosition, SoundType.fire);
            }

            yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
        }
    }
    public override void StartIdle()
    {
        PreEnterIdle();

        ResetDefaultMoveDir();
        _anim.CrossFade("stand");
        _soldierAnim.CrossFade("stand");
    }

    public override void StartMove()
    {
        PreEnterMove();

        _anim.CrossFade("run");
        _soldierAnim.CrossFade("run");
        if (moveComponent != null) moveComponent.StartMove();
    }

    public override void StartAttack(BasicUnit _tar)
    {
        PreEnterAttack(_tar);
        if (_anim.IsPlaying("run"))
        {
            _anim.Stop("run");
        }
        if (_anim.IsPlaying("stand"))
        {
            _anim.Stop("stand");
        }

        // Once-wrap on the soldier stand clip stops it from looping during the attack.
        _soldierAnim["stand"].wrapMode = WrapMode.Once;

        _soldierAnim.CrossFade("stand");
    }

    public override void StartDie()
    {
        PreEnterDie();
        if (moveComponent != null) moveComponent.ClearPath();
		UnitsAudioHelper.PlayClip(unitCode, _transform.position, SoundType.expl);
        // Vector3.back places the explosion one unit nearer on z than the unit itself.
        ExplosionManager.instance.MakeExpEffect(ExplosionType.BZB, _transform.position + Vector3.back, _transform.rotation);
        try
        {
            _anim.Play("destroy", PlayMode.StopAll);
            _soldierAnim.Play("dead", PlayMode.StopAll);
            // Example: a 2 s destroy clip and a 1.5 s dead clip call EndDie after 2 s.
            float delay = Mathf.Max(_anim["destroy"].length, _soldierAnim["dead"].length);
            Invoke("EndDie", delay);
        }
        catch
        {
            Debug.LogError(unitCode + "      did not have destroy animation");
            Invoke("EndDie", 3f);
        }
    }
}
