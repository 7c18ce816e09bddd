/*
 * Fires shells whose launch is tied to the fire animation. Fire waits fixedAPT after the state is
 * entered. _Fire then plays the clip for each shell and starts _FireEffect. After two-thirds of
 * the clip, _FireEffect re-aims at the current target and launches only if the clip is still
 * playing.
 */
using UnityEngine;
using System.Collections;

public class MorserKarl : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "gun01";
    }

    protected override void Fire(BasicUnit _target)
    {
        if (Time.time - lastEnterStateTime < fixedAPT) return;

        _anim.Stop();
        _anim["fire"].wrapMode = WrapMode.Once;

        lastAttackTime = Time.time;
        // Bumping the id makes any earlier _Fire loop stop at its next check.
        fireCoroutineID++;
        StartCoroutine(_Fire(fireCoroutineID));
    }

    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        attackerInfo.isCRI = IsCRI();
        for (int i = 0; i < attackAttribute.bulletCountPerInterval; i++)
        {
            if (fireCoroutineID != _fireCoroutineID || target == null)
            {
                break;
            }
            Vector3 expPoint = target.transform.position;
            expPoint = DataUtil.GetSuitablePos(expPoint);
            _anim["fire"].time = 0f;
            _anim.Play("fire");
            // Example: with a 1.5 s fire clip, the shell launches about 0.99 s after the clip
            // starts.
            StartCoroutine(_FireEffect(_anim["fire"].length * 0.66f, expPoint, i));
            yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
        }
    }

    protected virtual IEnumerator _FireEffect(float _delay, Vector3 _tarPoint, int _idx)
    {
        yield return new WaitForSeconds(_delay);
        if (target != null)     //再延迟的时候，原敌人不存在，这个强行获取地方为null会出错，所以这里补丁下.
        {
            _tarPoint = target.transform.position;
            _tarPoint = DataUtil.GetSuitablePos(_tarPoint);
        }

        // If the fire clip stopped during the delay, neither the shell nor its sound is produced.
        if (myFirePos != null && _anim.IsPlaying("fire"))
        {
            UnitsAudioHelper.PlayClip(unitCode, curPosition, SoundType.fire);
            BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(myFirePos.position),
                DataUtil.GetVisableZ(_tarPoint), attackerInfo, target, _idx);
        }
    }
}
