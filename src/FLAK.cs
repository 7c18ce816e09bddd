/*
 * Starts an attack by stopping the run and stand clips, then plays "ready" forward against an
 * AIRFORCE target or in reverse against anything else, and sets "fire" to play once.
 */
using UnityEngine;

public class FLAK : GunRotatableTank
{
    protected override string GetGunTransName()
    {
        return "gun";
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
		if(_tar != null)
		{
			if (target.Category == ArmyCategory.AIRFORCE)
			{
				// Jumps to the end of the clip if it had already advanced, otherwise starts it
				// from zero.
				_anim["ready"].time = _anim["ready"].time > 0 ? _anim["ready"].length : 0;
				_anim["ready"].speed = 1;
				_anim.Play("ready");
			}else{
				_anim["ready"].time = _anim["ready"].time < _anim["ready"].length ? _anim["ready"].time : _anim["ready"].length;
				_anim["ready"].speed = -1;
				_anim.Play("ready");
			}
		}
        
        _anim["fire"].wrapMode = WrapMode.Once;

    }
}
