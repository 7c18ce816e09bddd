/*
 * Artillery piece whose crew has a bone animation driven alongside the gun's legacy Animation. Its
 * state methods play the gun's "ready" clip forwards to deploy for attack and backwards before
 * idling or moving. Meanwhile the crew cross-fades between stand, run, back and fire. Bursts
 * follow the same coroutine-id check as General_Tank_2D, but without the avoid roll and with a
 * single fire sound per burst.
 */
using System.Collections;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class HeavyGun : GunRotatableTank
{
    public SmoothMoves.BoneAnimation _soldierAnim;

    protected override string GetGunTransName()
    {
        return "Longtom_paoguan";
    }

    protected override IEnumerator _Fire( int _fireCoroutineID )
    {
        attackerInfo.isCRI = IsCRI();

        // Limits the fire sound to the first bullet of the burst.
        bool isPlayedAudio = false;
        for ( int i = 0; i < attackAttribute.bulletCountPerInterval; ++i ) {
            //interrupt fire when state has changed
            if ( fireCoroutineID != _fireCoroutineID || target == null ) {
                break;
            }

            // The crew's fire clip is restarted alongside the gun's for every bullet.
            Vector3 tarPoint = target.transform.position;
            //ground unit's explote point always on their ground
            tarPoint = DataUtil.GetSuitablePos( tarPoint );
            if ( myFirePos != null ) {
                BulletMgr2D.instance.SparkBullet( DataUtil.GetVisableZ( myFirePos.position ),
                    DataUtil.GetVisableZ( tarPoint ), attackerInfo, target, i );
            }
            _anim[ "fire" ].time = 0;
            _anim.Play( "fire" );
            _soldierAnim[ "fire" ].time = 0;
            _soldierAnim.Play( "fire" );
            if ( !isPlayedAudio ) {
                isPlayedAudio = true;
                UnitsAudioHelper.PlayClip( unitCode, curPosition, SoundType.fire );
            }
            yield return new WaitForSeconds( attackAttribute.sparkOneBulletInterval );
        }
    }


    #region IUnitStateSwitch

    public override void ResetMoveDir( UnitDirection _moveDir )
    {
        base.ResetMoveDir( _moveDir );
        // Retreating plays the gun's run clip backwards and loops the crew's back clip in reverse;
        // advancing restores forward speed.
        if ( isRetreating ) {
            _anim[ "run" ].speed = -1;
            _soldierAnim[ "back" ].speed = -1;
            _soldierAnim[ "back" ].wrapMode = WrapMode.Loop;
            _soldierAnim.CrossFade( "back" );
        } else {
            _anim[ "run" ].speed = 1;
            _soldierAnim[ "run" ].wrapMode = WrapMode.Loop;
            _soldierAnim.CrossFade( "run" );
        }
    }

    public override void StartIdle()
    {
        PreEnterIdle();
        ResetDefaultMoveDir();
        // The clip time is clamped to its length so reverse play starts at most from the end, e.g.
        // 1.4 on a 1.0 s clip becomes 1.0.
        _anim[ "ready" ].time = _anim[ "ready" ].time < _anim[ "ready" ].length ? _anim[ "ready" ].time : _anim[ "ready" ].length;
        _anim[ "ready" ].speed = -1;
        _anim.Play( "ready" );
        _anim.CrossFade( "stand" );
        _soldierAnim.CrossFade( "stand" );
    }

    public override void StartMove()
    {
        PreEnterMove();
        _anim[ "ready" ].time = _anim[ "ready" ].time < _anim[ "ready" ].length ? _anim[ "ready" ].time : _anim[ "ready" ].length;
        _anim[ "ready" ].speed = -1;
        _anim.Play( "ready" );
        _anim.CrossFade( "run" );
        _soldierAnim.CrossFade( "run" );
        if ( moveComponent != null ) {
            moveComponent.StartMove();
        }
    }

    public override void StartAttack( BasicUnit _tar )
    {
        PreEnterAttack( _tar );
        if ( _anim.IsPlaying( "run" ) )
            _anim.Stop( "run" );
        if ( _anim.IsPlaying( "stand" ) )
            _anim.Stop( "stand" );

        // A ready clip with any progress jumps to its end, and an unplayed one restarts at 0; it
        // then plays forwards to deploy.
        _anim[ "ready" ].time = _anim[ "ready" ].time > 0 ? _anim[ "ready" ].length : 0;
        _anim[ "ready" ].speed = 1;
        _anim.Play( "ready" );

        // The crew's stand clip plays once instead of looping during the attack.
        _soldierAnim[ "stand" ].wrapMode = WrapMode.Once;
        _soldierAnim.CrossFade( "stand" );
    }

    public override void StartDie()
    {
        PreEnterDie();
        if ( moveComponent != null ) {
            moveComponent.ClearPath();
        }

        UnitsAudioHelper.PlayClip( unitCode, _transform.position, SoundType.expl );
        ExplosionManager.instance.MakeExpEffect( ExplosionType.BZB, _transform.position + Vector3.back, _transform.rotation );

        try {
            _anim.Play( "destroy", PlayMode.StopAll );
            _soldierAnim.Play( "dead", PlayMode.StopAll );
            // EndDie waits for the longer of the two death clips; if a clip lookup throws, the
            // catch logs it and falls back to 3 seconds.
            float clipTime = Mathf.Max( _anim[ "destroy" ].length, _soldierAnim[ "dead" ].length );
            Invoke( "EndDie", clipTime );
        } catch {
            Debug.LogError( unitCode + "      did not have destroy animation" );
            Invoke( "EndDie", 3f );
        }
    }

    #endregion
}
