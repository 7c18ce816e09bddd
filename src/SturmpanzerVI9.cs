/*
 * When an attack begins, chooses how to run the "ready" clip from animState: it keeps the clip
 * running, cross-fades it back from reverse, or plays it fresh. "fire" is set to ClampForever only
 * in the last case and in the fire state.
 */
using UnityEngine;

public class SturmpanzerVI9 : GunRotatableTank
{
    protected override string GetGunTransName()
    {
        return  "paoguan";
    }

    public override void StartAttack(BasicUnit _tar)
    {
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
        _anim["fire"].wrapMode = WrapMode.ClampForever;
    }
}
