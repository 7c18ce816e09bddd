using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class General_Soldier_2D : GroundMovableUnit
{
    public SoldierAnimationController animController;

    public override void Regression()
    {
        base.Regression();
        animController.Regression();
    }

    protected override void Start()
    {
        if ( isReady ) return;

        base.Start();
        EquipMoveComponent();

        // A unit that was never Init'ed stays disabled. Init calls Start again later to finish the
        // setup.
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

        // isReady is set only after registration, so a second Start cannot register the unit in
        // the pools twice.
        isReady = true;
    }


    #region IUnitStateSwitch

    // set animation play speed by current move speed
    public override void SetSpeedRate()
    {
        // Animation speed scales with move speed. For example, a 1.5× speed plays the run
        // animation at 1.5×.
        float rate = speed / normalSpeed;
        animController.ResetRunAnimSpeed( rate );
    }

    public override void ResetMoveDir( UnitDirection _moveDir )
    {
        base.ResetMoveDir( _moveDir );
        // Soldiers always face the way they move. The retreat flag is true when the move direction
        // differs from the side's assault direction.
        ResetFaceDir( _moveDir );

        if ( curMoveDirection == _moveDir ) return;

        if ( _moveDir == UnitDirection.INIT ) {
            Debug.LogError( "Do not set init move direction ! You need not do this any more!" );
            return;
        }

        curMoveDirection = _moveDir;
        isRetreating = ( BattleManager.Inst.GetAssultDirection( isA ) != curMoveDirection );
    }

    public override void ResetFaceDir( UnitDirection _faceDir )
    {
        base.ResetFaceDir( _faceDir );
        // Facing is sent only by the owner and only under path-sync type 4.
        if ( IsOA && NetworkManager_F.SYNPATHTYPE == SynPointType.Type4 )
            NetworkManager_F.Instance.SynFaceDir( transform.name, _faceDir );
    }

    public override void StartIdle()
    {
        PreEnterIdle();
        ResetDefaultMoveDir();
        animController.CrossFadeToStand();
    }

    public override void IdleProgress()
    {
        //if I am a slave, return immediately
        if ( isONA ) return;

        //started idle will search for a tar firstly, if find, call for fire
        if ( target != null ) {
            StartAttack( target );
        }
    }

    public override void EndIdle()
    { }

    public override void StartMove()
    {
        PreEnterMove();
        SetSpeedRate();
        animController.CrossFadeToRun();

        //start calculate shortest path when entered move mode, it will let animation do not have long time delay
        if ( moveComponent != null )
        {
            moveComponent.StartMove();
        }

        // send all units enter moving state . if this is the first to call "stand",slave will move together and keep a considerable distance
        if ( !isONA )
            GroupManager.Instance.GroupStartMove( this );
    }

    //extra is called in the end of every update. so this diffrent from the same name func in AIUnit
    public override void MoveProgress()
    {
        //if I am a slave, return immediately
        if ( isONA ) return;

        //if meet enemy, stop moving
        if ( target != null ) {
            StartAttack( target );
        }
    }

    public override void EndMove()
    {
        if ( moveComponent != null )
        {
            moveComponent.StopMove();
        }
    }


    public override void StartAttack( BasicUnit _tar )
    {
        PreEnterAttack( _tar );

        ResetDefaultMoveDir();

        animController.ReadyToAttack();

        //send this func to other group member
        if ( !isONA )
            GroupManager.Instance.GroupStartAttack( this );
    }

    public override void AttackProgress()
    {
        base.AttackProgress();
    }

    public override void EndAttack()
    {
        target = null;
    }

    public override void StartDie()
    {
        PreEnterDie();

        if ( moveComponent != null ) {
            moveComponent.ClearPath();
        }

        // Kills by some attackers shatter the unit into fragments and end death at once; other
        // kills wait for the death animation to finish.
        if ( EtceteraValue.powerKiller.Contains( atkRecord.attackerCode ) ) {
            UnitsAudioHelper.PlayClip( unitCode, curPosition, SoundType.expl );
            FragmentManager.instance.BreakFragment( unitCode, curPosition, Quaternion.identity );
            EndDie();
        } else {
            UnitsAudioHelper.PlayClip( unitCode, curPosition, SoundType.die );
            Invoke( "EndDie", animController.DestroyAnim() );
        }
    }

    public override void EndDie()
    {
        PreExitDie();
        animController.CrossFadeToStand();
    }

    public override void PlayModelAnim( bool isPlay )
    {
        animController.SetAutomatically( false );
        if ( isPlay ) {
            animController.CrossFadeToStand();
        } else {
            animController.StopAllAnim();
        }
    }

    #endregion
}
