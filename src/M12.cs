/*
 * StartAttack chooses how to run the "ready" clip from the current animState. _Fire spreads each
 * shot within a 75-unit circle around the target and rolls a dodge when hitRange is near zero. It
 * sends bullets through BulletMgr2D, restarting the fire clip per shot and playing one sound per
 * burst.
 */
using UnityEngine;
using System.Collections;

public class M12 : GunRotatableTank
{
    protected override string GetGunTransName()
    {
        return "body03";
    }

    public override void StartAttack(BasicUnit _tar)
    {
        // Stopping every coroutine here also ends any _Fire still running from an earlier attack.
        StopAllCoroutines();
        PreEnterAttack(_tar);

        if (animState == AnimState.ready)
        {
            _anim["ready"].speed = 1;
            return;
        }
        else if (animState == AnimState.readyReverse)
        {
            _anim["ready"].speed = 1;
            AnimationCrossFade("ready");
            return;
        }
        else if (animState != AnimState.fire)
        {
            _anim["ready"].speed = 1;
            AnimationPlay("ready");
        }
        // Reached from the fire state or after starting "ready" fresh; ClampForever holds the last
        // fire frame.
        _anim["fire"].wrapMode = WrapMode.ClampForever;
    }

    protected override IEnumerator _Fire(int _fireCoroutineID)
    {
        attackerInfo.isCRI = IsCRI();
        bool isPlayedAudio = false;
        for (int i = 0; i < attackAttribute.bulletCountPerInterval; i++)
        {
            if (fireCoroutineID != _fireCoroutineID || target == null)
            {
                break;
            }
            Vector3 tarPoint = target.transform.position;
            // Example: a sample of (0.4, -0.2) shifts the aim by (30, -15).
            Vector2 randomRange = Random.insideUnitCircle * 75f;
            tarPoint.x += randomRange.x;
            tarPoint.y += randomRange.y;
            tarPoint = DataUtil.GetSuitablePos(tarPoint);
            if (myFirePos != null)
            {
                // When hitRange is at least 0.1, the avoid flag keeps whatever value it already
                // had.
                if (attackAttribute.hitRange < 0.1f)
                {
                    if (Random.Range(0f, 1f) < target.AvoidRate)
                    {
                        attackerInfo.isAvoid = true;
                    }
                    else
                    {
                        attackerInfo.isAvoid = false;
                    }
                }

                BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(myFirePos.position),
                    DataUtil.GetVisableZ(tarPoint), attackerInfo, target, i);
            }

            _anim.Stop();
            _anim["fire"].time = 0f;
            AnimationPlay("fire");
            if (!isPlayedAudio)
            {
                isPlayedAudio = true;
                UnitsAudioHelper.PlayClip(unitCode, curPosition, SoundType.fire);
            }

            yield return new WaitForSeconds(attackAttribute.sparkOneBulletInterval);
        }
    }
}
