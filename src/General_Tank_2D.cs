/*
 * Ground vehicle that fires bursts through the legacy Animation component. Start finishes setup
 * once Init has run: it faces and moves toward the side's assault direction and registers with the
 * unit manager. Fire starts a _Fire coroutine tagged with a new fireCoroutineID, and every bullet
 * checks that tag, so a newer Fire or a lost target ends the older burst.
 */
using System.Collections;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class General_Tank_2D : GroundMovableUnit
{

    protected override void Start()
    {
        // isReady is set only at the end, so an uninitialised unit, which gets disabled below, can
        // run the full setup on a later call.
        if ( isReady ) return;

        base.Start();
        EquipMoveComponent();

        if ( !isInited )
        {
            enabled = false;
            return;
        }
        enabled = true;

        //set direction
        var assultDir = BattleManager.Inst.GetAssultDirection( isA );
        ResetFaceDir( assultDir );
        ResetMoveDir( assultDir );

        UnitManager2D.Instance.RegisterInUnitPool( this );
        if ( !isONA )
            UnitManager2D.Instance.RegisterInSearchQueue( this );

        moveComponent.Activate( this, isShowPath );

        UnitManager2D.Instance.DispatchUnitStartedEnd( this );

        ManagerFirePos();

        isReady = true;
    }

    #region IUnitStateSwitch

    /// <summary>
    /// An unchanged direction returns early; otherwise isRetreating becomes true when the new
    /// direction differs from the assault direction.
    /// </summary>
    public override void ResetMoveDir( UnitDirection _moveDir )
    {
        base.ResetMoveDir( _moveDir );
        if ( curMoveDirection == _moveDir ) return;

        if ( _moveDir == UnitDirection.INIT ) {
            Debug.LogError( "Do not set init move direction ! You need not do this any more!" );
            return;
        }

        curMoveDirection = _moveDir;
        isRetreating = ( BattleManager.Inst.GetAssultDirection( isA ) != curMoveDirection );
    }

    /// <summary>
    /// The shot is skipped until fixedAPT seconds have passed since entering the current state.
    /// </summary>
    protected override void Fire( BasicUnit _target )
    {
        //delay to fire after move
        if ( Time.time - lastEnterStateTime < fixedAPT ) {
            return;
        }

        _anim.Stop( "stand" );

        lastAttackTime = Time.time;
        // Bumping the id makes any running burst stop at its next bullet.
        fireCoroutineID++;
        StartCoroutine( _Fire( fireCoroutineID ) );
    }

    protected override IEnumerator _Fire( int _fireCoroutineID )
    {
        // The crit is rolled once and shared by every bullet of the burst.
        attackerInfo.isCRI = IsCRI();

        for ( int i = 0; i < attackAttribute.bulletCountPerInterval; ++i ) {
            //interrupt fire when state has changed
            if ( fireCoroutineID != _fireCoroutineID || target == null ) {
                break;
            }

            Vector3 expPoint = target.transform.position;
            //ground unit's explote point always on their ground
            expPoint = DataUtil.GetSuitablePos( expPoint );
            if ( myFirePos != null ) {
                // Only unit codes containing these substrings roll the target's AvoidRate per
                // bullet; other codes leave isAvoid as it was.
                if ( ( unitCode.Contains( "Z1" ) ) || ( unitCode.Contains( "S1" ) )) {
                    //normal type have a probabilty to avoid bullet
                    if ( UnityEngine.Random.Range( 0f, 1f ) < target.AvoidRate ) {
                        attackerInfo.isAvoid = true;
                    } else
                        attackerInfo.isAvoid = false;
                }
                BulletMgr2D.instance.SparkBullet( DataUtil.GetVisableZ( myFirePos.position ),
                    DataUtil.GetVisableZ( expPoint ), attackerInfo, target, i );
            }
            _anim[ "fire" ].time = 0;
            _anim.Play( "fire" );
            UnitsAudioHelper.PlayClip( unitCode, curPosition, SoundType.fire );
            // With 3 bullets and a 0.1 s interval, shots go out at 0, 0.1 and 0.2 s.
            yield return new WaitForSeconds( attackAttribute.sparkOneBulletInterval );
        }
    }

    public override void PlayModelAnim( bool isPlay )
    {
        _anim.playAutomatically = false;
        if ( isPlay ) {
            _anim.Play( "stand", PlayMode.StopAll );
        } else {
            _anim.Stop();
        }
    }

    #endregion
}
