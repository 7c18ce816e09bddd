/*
 * Implements the shared runtime behaviour of a battle unit on top of StateableUnit. Init
 * configures attributes and network role flags, and Start attaches the level badge sprite and
 * resets it. Update drives the fade-in, healing, burning and regeneration each frame. Damage
 * arrives through the BeAttack overloads, which scale it, subtract it from Health, credit the
 * attacker's in-game hits and start dying once Health falls below float.Epsilon. Damage, burning
 * and healing only change Health when IsONA is false.
 */
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class GeneralUnit : StateableUnit
{
    /// <summary>
    /// Highest in-game level: SetInGameLevel clamps to it, so a requested level of 3 is stored as
    /// 1.
    /// </summary>
    private const int MAX_INGAME_LEVEL = 1;
    /// <summary>
    /// Transforms whose z is respaced by ResetLayerOrder when facing changes; when null, no
    /// reordering happens.
    /// </summary>
    public Transform[] layerOrder;
    protected List<PackedSprite> sprs = new List<PackedSprite>();
    protected List<string> bones = new List<string>();
    /// <summary>
    /// Set by MovableUnit.LateUpdate during battle and used as the play position of unit sounds.
    /// </summary>
    protected Vector3 curPosition; //just for sound
    public Vector3 CurPosition { get { return curPosition; } }
    /// <summary>
    /// Level badge; created by SprMgr in Start when not assigned, then parented to this unit.
    /// </summary>
    public PackedSprite levelSpr;
    /// <summary>
    /// Fetched lazily on the first ShowInGameLevel call; until then FogRendererUpdate cannot
    /// forward fog state.
    /// </summary>
    LevelSprControl levelSprControl;
    /// <summary>
    /// Searched by name in Update during battle, again on every frame while no child matches.
    /// </summary>
    private Transform shadow;

    /// <summary>
    /// Returns at once when isReady is set, so repeated calls (including the one from Init) do not
    /// redo setup. Otherwise puts the badge at the unit's origin, resets it to level 0 and hides it
    /// outside IN_BATTLE.
    /// </summary>
    protected override void Start()
    {
        if (isReady) return;

        base.Start();
        if ( levelSpr == null ) {
            levelSpr = SprMgr.instance.MakeLevelSpr( transform.position );
        }
        levelSpr.transform.parent = transform;
        levelSpr.transform.localPosition = Vector3.zero;
        levelSpr.transform.localRotation = Quaternion.identity;
        SetInGameLevel( 0 );
        if ( !GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) ) {
            levelSpr.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Resets the unit for reuse and also runs on destroy. levelUpNeedHit becomes float.MaxValue,
    /// so AddInGameHit cannot level up until Init loads a real threshold.
    /// </summary>
    public override void Regression()
    {
        base.Regression();
        curState = UnitState.Idle;
        preState = UnitState.Idle;
        curPosition = Vector3.zero;
        onFireTime = 0;
        if ( null != firePar )
        {
            firePar.Stop();
            firePar.Clear();
        }
        levelUpNeedHit = float.MaxValue;
    }

    //车辆\士兵级别与召唤物是同一维度下的
    float levelUpNeedHit;
    /// <summary>
    /// Called on the attacker from a victim's BeAttack. Example: with a threshold of 100, hits of
    /// 60 then 50 total 110, so the level becomes 1, the counter resets to 0 and the level is sent
    /// over the network.
    /// </summary>
    public override void AddInGameHit(float hit)
    {
        // The cast truncates, so a hit of 0.9 adds nothing and 12.7 adds 12.
        inGameHit += (int)hit;
        // The comparison is strict, so exactly reaching the threshold is not enough; at
        // MAX_INGAME_LEVEL hits keep accumulating without effect.
        if ( inGameHit > levelUpNeedHit && inGameLevel < MAX_INGAME_LEVEL ) {
            inGameHit = 0;
            SetInGameLevel( inGameLevel + 1 );
            SyncLevel();
        }
    }

    private void SyncLevel()
    {
        NetworkManager_F.Instance.SendLevel( isA, transform.name, inGameLevel );
    }

    /// <summary>
    /// Applies a level received from elsewhere; unlike AddInGameHit it does not call SyncLevel.
    /// </summary>
    public override void RemoteLevel( int level )
    {
        SetInGameLevel( level );
    }

    /// <summary>
    /// Single entry point for level changes: clamps to MAX_INGAME_LEVEL and refreshes the badge.
    /// </summary>
    private void SetInGameLevel( int _level )
    {
        inGameLevel = _level > MAX_INGAME_LEVEL ? MAX_INGAME_LEVEL : _level;
        ShowInGameLevel( inGameLevel );
    }

    /// <summary>
    /// Air units never show the badge; its visibility follows isInFog.
    /// </summary>
    private void ShowInGameLevel( int _tempLevel )
    {
        if ( Category == ArmyCategory.AIRFORCE ) return;
        if ( levelSpr != null ) {
            levelSpr.Hide( isInFog );
            if ( levelSprControl == null )
            {
                levelSprControl = levelSpr.transform.GetComponent<LevelSprControl>();
            }
            levelSprControl.SetLevel( _tempLevel );
        }
    }

    /// <summary>
    /// Fills identity fields, attributes and attacker info, loads the level-up threshold, derives
    /// role flags from the global state, completes startup and begins a 0.5 s fade-in.
    /// </summary>
    public override void Init( string _unitCode, bool _isA, int _level )
    {
        base.Init( _unitCode, _isA, _level );
        unitCode = _unitCode;
        isA = _isA;
        level = _level;

        ArmyAttributeConfigurator2D.ConfigAttribute( this );
        attackerInfo = new AttackerInfo2D( this );
        levelUpNeedHit = BasicAttrManager.instance.GetInGameLevelUpData( unitCode );

        bool isInSingle = GlobalStateKeeper.Instance.IsInState( GameState.SINGLE_PLAYER );
        bool isInBackGround = GlobalStateKeeper.Instance.IsInState( GameState.BACKGROUND );
        bool isInMassive = GlobalStateKeeper.Instance.IsInState( GameState.MASSIVE );
        isShowPath = isA && !isInSingle;
        // Single player or background clears both flags. In MASSIVE, isOA marks side A and isONA
        // marks the other side. In any other state both stay false.
        if ( isInSingle || isInBackGround )
        {
            isONA = isOA = false;
        }
        else
        {
            isONA = !_isA && isInMassive;
            isOA = isA && isInMassive;
        }

        // Outside single player the unit is reparented under its side's collective object.
        if ( !isInSingle )
            transform.parent = UnitManager2D.Instance.GetCollective( _isA );


        // If Start already ran, it is called again; it still returns at once when isReady is set.
        if ( isStarted ) {
            Start();
        }
        InitCompleted();

        GetRenderers();
        // While alphaTimer is above 0 both BeAttack overloads ignore damage, so a freshly
        // initialised unit cannot be hit for 0.5 s.
        AlphaFromTo( 0, 1, 0.5f );
    }

    void OnDestroy()
    {
        Regression();
    }

    protected override void GetRenderers()
    { }

    /// <summary>
    /// Empty here, like GetRenderers, so the fade changes no renderer unless a subclass overrides
    /// SetAlpha.
    /// </summary>
    public override void SetAlpha( float alpha )
    { }

    /// <summary>
    /// A time of 0 applies srcAlpha immediately, and Update never moves it to destAlpha.
    /// </summary>
    public override void AlphaFromTo( float _srcAlpha, float _destAlpha, float time )
    {
        srcAlpha = _srcAlpha;
        destAlpha = _destAlpha;
        SetAlpha( srcAlpha );
        alphaTimer = alphaTime = time;
    }

    protected override void Update()
    {
        base.Update();

        // The fade fraction is 1 - alphaTimer/alphaTime: with a 0.5 s fade and 0.3 s left it is
        // 0.4. Once the timer passes zero, the exact final alpha is set.
        if (alphaTimer > 0) {
            alphaTimer -= Time.deltaTime;
            if (alphaTimer < 0) {
                SetAlpha( destAlpha );
                alphaTimer = 0;
            } else {
                SetAlpha( Mathf.Lerp( srcAlpha, destAlpha, 1 - alphaTimer/alphaTime ) );
            }
        }

        // Units with isONA set get no healing, burn damage or regeneration here; they only count
        // the burn timer down and stop the effect.
        if ( !isONA ) {
            if ( isHealing ) {
                MedicRecoverHealth();
            }
            if ( onFireTime > 0 ) {
                OnFireCutHealth();
            }
            if ( category != ArmyCategory.AIRFORCE ) {
                AutoRecoverHealth();
            }
        } else {
            if ( onFireTime > 0 ) {
                onFireTime -= Time.deltaTime;
                if ( onFireTime < 0 ) {
                    OutFire();
                }
            }
        }

        UpdateAffectMgr();

        // Only in battle and once unitCode is set; the matching child gets a ShadowControl if it
        // lacks one.
        if ( GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) )
        {
            if ( unitCode != null && shadow == null ) {
                shadow = transform.FindChild( "shadow" );
                if ( shadow == null ) {
                    shadow = transform.FindChild( "Sprs/shadow" ); //old code
                }
                if ( shadow && shadow.GetComponent<ShadowControl>() == null ) {
                    shadow.gameObject.AddComponent<ShadowControl>();
                }
            }
        }
    }

    /// <summary>
    /// Each isHide flag should be the inverse of its state, so equal values mean the icon is out of
    /// step. Example: isHealing true and isHideHeal true call HideHeal(false).
    /// </summary>
    void UpdateAffectMgr()
    {
        // healthBar affect manage
        if ( affectMgr )
        {
            if ( isHealing == affectMgr.isHideHeal ) {
                affectMgr.HideHeal( !isHealing );   // if flag true, hide UI
            }

            if ( isPowerUp == affectMgr.isHideAtk ) {
                affectMgr.HideAtk( !isPowerUp );
            }

            if ( isInDefence == affectMgr.isHideDef ) {
                affectMgr.HideDef( !isInDefence );
            }
        }
    }

    #region AbilityManagement

    /// <summary>
    /// AvoidRate as it was when EnterDefence last ran; ExitDefence restores it.
    /// </summary>
    float OriAvoidRate = 0;

    /// <summary>
    /// Heal rate in health per second, applied by MedicRecoverHealth from Update until OutHeal.
    /// </summary>
    public override void InHeal( int _medicValue )
    {
        isHealing = true;
        medicValue = _medicValue;
    }
    public override void OutHeal()
    {
        isHealing = false;
    }

    /// <summary>
    /// The bonus is stored on attackerInfo, the object this unit passes to victims' BeAttack.
    /// </summary>
    public override void InPowerUp( float _powerUpValue )
    {
        isPowerUp = true;
        attackerInfo.powerUpValue = _powerUpValue;
    }
    public override void OutPowerUp()
    {
        isPowerUp = false;
        if ( attackerInfo != null )
            attackerInfo.powerUpValue = 0;
    }

    protected ParticleSystem firePar;
    /// <summary>
    /// Ignored while already burning: a new flame neither extends the timer nor changes fireValue.
    /// The particles are created once, 10 units above the unit, and reused afterwards.
    /// </summary>
    public override void OnFire( float _fireValue )
    {
        if ( onFireTime > 0 )
            return;

        // fireValue is damage per second, consumed by OnFireCutHealth until the timer runs out.
        onFireTime = EtceteraValue.flameSustainTime;
        fireValue = _fireValue;
        if ( firePar == null ) {
            firePar = BulletMgr2D.instance.MakeOnFire( DataUtil.GetVisableZ(
                 transform.position + new Vector3( 0, 10f, 0 ) ), 0 ); //默认战车燃烧火焰高为10FIX
            firePar.transform.parent = transform;
        }
        firePar.Play();
    }
    /// <summary>
    /// Stops only the particles; both callers invoke it once onFireTime has dropped below zero.
    /// </summary>
    public override void OutFire()
    {
        firePar.Stop();
    }

    #endregion

    #region MovableUnit base functions

    public override void UpdateTarget( BasicUnit _targetUnit )
    {
        target = _targetUnit;
    }

    /// <summary>
    /// A unit still at INIT gets its layers ordered first, and INIT itself is rejected. The
    /// direction is always stored, but rotation and reordering happen only when the transform faces
    /// the other way.
    /// </summary>
    public override void ResetFaceDir( UnitDirection _faceDir )
    {
        if ( faceDirection == UnitDirection.INIT )  //just for init layerOrder
            ResetLayerOrder();

        if ( _faceDir == UnitDirection.INIT ) {
            Debug.LogError( "Do not set init move direction ! You need not do this any more!" );
            return;
        }

        faceDirection = _faceDir;
        if ( _faceDir == GetFaceDirection() ) return;
        RotateToDirection( faceDirection );
        ResetLayerOrder(); //change layerOrder, avoid person deep < rotat deep
    }

    /// <summary>
    /// RIGHT is a 180 degree turn about y; LEFT and any other value give the identity rotation.
    /// </summary>
    private void RotateToDirection(UnitDirection _direction)
    {
        Vector3 euler = Vector3.zero;
        if ( _direction == UnitDirection.RIGHT ) {
            euler.y = 180f;
        } else if ( _direction == UnitDirection.LEFT ) {
            euler.y = 0f;
        }
        _transform.rotation = Quaternion.Euler( euler );
    }

    /// <summary>
    /// After the RIGHT rotation transform.right points along -x, so the dot product is -1 and RIGHT
    /// is returned.
    /// </summary>
    protected virtual UnitDirection GetFaceDirection()
    {
        //计算右向量和向右向量来判断是朝左还是朝右
        if ( Vector3.Dot( _transform.right, Vector3.right ) < 0 ) {
            return UnitDirection.RIGHT;
        } else {
            return UnitDirection.LEFT;
        }
    }

    /// <summary>
    /// Each layer is placed at the unit's z plus 0.00001 times its index, so entry 2 sits at z +
    /// 0.00002; x and y are kept.
    /// </summary>
    void ResetLayerOrder()
    {
        if ( layerOrder != null ) {
            Vector3 tempPos;
            float aveSpace = 0.00001f;
            float originalZ = _transform.position.z;
            for ( int i = 0; i < layerOrder.Length; i++ ) {
                tempPos = layerOrder[i].position;
                tempPos.z = originalZ + aveSpace * i;
                layerOrder[i].position = tempPos;
            }
        }
    }

    /// <summary>
    /// A LEFT-facing unit at x = 100 faces a point at x = 80; a point with equal x is never faced.
    /// </summary>
    protected override bool IsFacedPoint( Vector3 _point )
    {
        var faced = GetFaceDirection();
        return faced == UnitDirection.LEFT && _point.x < transform.position.x ||
            faced == UnitDirection.RIGHT && _point.x > transform.position.x;
    }

    #endregion

    #region GeneralUnit base functions

    /// <summary>
    /// Passing null unbinds both the bar and the affect manager. The bar offset is 110 for S, 170
    /// for M and 200 otherwise, with the badge 25 higher, e.g. 195 for M.
    /// </summary>
    public override void BindHealthBar( HealthBar2D _healthBar )
    {
        if ( _healthBar == null ) {
            healthBar = null;
            affectMgr = null;
            return;
        }

        healthBar = _healthBar;
        affectMgr = healthBar.affectMgr;
        float height = 0f;

        if (healthBar.Size == HealbarSize.S) {
            height = 110f;
        } else if (healthBar.Size == HealbarSize.M) {
            height = 170f;
        } else {
            height = 200f;
        }

        _healthBar.BindOwner( this, Vector3.up * height );
        if ( levelSpr != null ) {
            levelSpr.transform.localPosition = new Vector3( 0, height + 25f, 0 );
        }
    }

    /// <summary>
    /// A medicValue of 20 at a 0.05 s frame adds 1 health; there is no effect on dead or full
    /// units.
    /// </summary>
    public void MedicRecoverHealth()
    {
        if ( Health >= maxHealth || curState == UnitState.Die )
            return;

        if ( !IsONA ) {  //treat my army
            float deltaHealth = medicValue * Time.deltaTime;
            Health = Mathf.Min( Health + deltaHealth, maxHealth );
            if ( healthBar != null )
                healthBar.RefreshValue();
        }
    }

    /// <summary>
    /// Regenerates a fraction of maxHealth per second: maxHealth 1000 at rate 0.01 adds 10 per
    /// second, capped at maxHealth.
    /// </summary>
    public void AutoRecoverHealth()
    {
        if ( Health >= maxHealth || curState == UnitState.Die )
            return;

        if ( !IsONA ) {
            Health = Mathf.Min( Health + maxHealth * EtceteraValue.healthRecoverRate * Time.deltaTime, maxHealth );
            if ( healthBar != null )
                healthBar.RefreshValue();
        }
    }

    #region Death Process

    /// <summary>
    /// Be attacked and cut blood, blood below 0 then call destroy
    /// </summary>
    /// <param name="_attacker"></param>
    public override void BeAttack( AttackerInfo2D _attacker )
    {
        BeAttack( _attacker, 1f );
    }
    /// <summary>
    /// Damage from a raw value: there is no burning, no level multipliers, no hit credit and no
    /// network dispatch. Returns during a fade or when Health is already near zero.
    /// </summary>
    public override void BeAttack( float _attack, string _attackerCode )
    {
        // if in die or die_anim don't do that
        if ( alphaTimer > 0 ) return;
        if ( Health < float.Epsilon )
            return;

        // Recorded even when IsONA skips the damage; General_Soldier_2D.StartDie reads this code
        // to pick its death effect.
        atkRecord.Record( _attackerCode );

        if ( !IsONA ) {
            // Armor scaling comes first, then the defence reduction and defenceATKRate, then
            // negatives are clamped to 0 so a hit never heals.
            _attack *= fixedArmor;
            if ( isInDefence ) {
                _attack -= _attack * extraProtect * START_MOVE_DELAY;
                _attack *= EtceteraValue.defenceATKRate;
            }

            if ( _attack < 0 )
                _attack = 0;

            Health -= _attack;

            if ( healthBar != null )
                healthBar.RefreshValue();

            // Only the first lethal hit starts dying, and dying drops the level to 0.
            if ( Health < float.Epsilon ) {
                if ( curState == UnitState.Die ) {
                    return;
                }
                destroyType = DestroyType.Killed;
                StartDie();
                SetInGameLevel( 0 ); //die drop to lowest level
            }
        }
    }

    public override void BeAttack( AttackerInfo2D _attacker, float _mul )
    {
        if ( alphaTimer > 0 ) return;
        if ( Health < float.Epsilon ) {
            return;
        }

        // Power is computed against this unit's category.
        float attackValue = _attacker.GetRealPower( category );
        if ( _attacker.IsFlamer ) {
            // Burn damage per second is the hurt rate times the hit power times the shots per
            // interval, taken before armor.
            OnFire( EtceteraValue.flameSustainHurtRate * attackValue * _attacker.GetAtkCountPerInterval() );
        }

        atkRecord.Record( _attacker.AttackerCode );

        if ( !IsONA ) {
            attackValue *= fixedArmor;
            if ( isInDefence ) {
                attackValue -= attackValue * extraProtect * START_MOVE_DELAY;
                attackValue *= EtceteraValue.defenceATKRate;
            }
            // Example with armor 0.8, a multiplier of 1, an attacker level multiplier of 1.5 and
            // an own multiplier of 1: a power of 100 becomes 120.
            attackValue *= _mul;

            //level up by beat others
            attackValue *= _attacker.attacker.GetInGameLevelMul();
            attackValue *= GetInGameBeAttackMul();

            if ( attackValue < 0 ) attackValue = 0;

            Health -= attackValue;

            // The attacker is credited with the clamped damage before the death check, which can
            // level it up.
            _attacker.attacker.AddInGameHit( attackValue );

            if ( healthBar != null )
                healthBar.RefreshValue();

            //in network state and I am not a sender
            if ( !GlobalStateKeeper.Instance.IsInState( GameState.MASSIVE )
                || GlobalStateKeeper.Instance.IsInState( GameState.BACKGROUND ) ) {
                // Skipped only in MASSIVE without BACKGROUND.
                UnitManager2D.Instance.DispatchUnitBeAttack( _attacker, this );
            }

            //if this hit cause die, send die
            if ( Health < float.Epsilon ) {
                if ( curState == UnitState.Die )
                    return;

                destroyType = DestroyType.Killed;
                StartDie();
                SetInGameLevel( 0 ); //die drop to lowest level
            }
        }
    }

    /// <summary>
    /// The timer is counted down before the dead check, so the particles still stop on a dead unit.
    /// The per-second damage and death then follow the same rules as BeAttack.
    /// </summary>
    private void OnFireCutHealth()
    {
        onFireTime -= Time.deltaTime;
        if ( onFireTime < 0 ) {
            OutFire();
        }

        if ( ( Health < float.Epsilon ) || curState == UnitState.Die ) {
            return;
        }

        if ( !IsONA ) {
            Health -= fireValue * Time.deltaTime;
            if ( healthBar != null )
                healthBar.RefreshValue();

            if ( Health < float.Epsilon ) {
                if ( curState == UnitState.Die ) {
                    return;
                }
                destroyType = DestroyType.Killed;
                StartDie();
                SetInGameLevel( 0 ); //die drop to lowest level
            }
        }
    }

    protected override void InternalDestroy()
    {
        // -1 makes every Health < float.Epsilon check treat the unit as dead.
        Health = -1;
        UnitManager2D.Instance.InternalDestroy( this );
    }

    // Kill the unit and play death cartoon .unit will destroy itself after cartoon play completed
    public override void ForceDestroy( string killerCode )
    {
        // Kills regardless of health, only once, and records the killer for StartDie.
        if ( curState == UnitState.Die ) return;

        destroyType = DestroyType.Killed;
        atkRecord.Record( killerCode );

        Health = -1;
        if ( healthBar != null ) healthBar.RefreshValue();
        StartDie();

        SetInGameLevel( 0 );
    }

    // Retire unit and erase instantly. don't play death animation
    public override void Retired()
    {
        // Removes the unit as Retired with no attacker, bypassing StartDie and its death effects.
        if ( curState == UnitState.Die ) return;

        destroyType = DestroyType.Retired;
        atkRecord.Record( null );

        if ( healthBar != null ) healthBar.RefreshValue();
        PreEnterDie();
        InternalDestroy();
    }

    #endregion

    #region Prop

    /// <summary>
    /// Additive fractions of normalSpeed: with normalSpeed 4, SpeedUp(0.5) adds 2 and
    /// SpeedDown(0.25) subtracts 1. TurnNormalSpeed resets both.
    /// </summary>
    public override void SpeedUp(float _rate)
    {
        base.SpeedUp( _rate );
        speed += normalSpeed * _rate;
        SetSpeedRate();
    }

    public override void SpeedDown(float _rate)
    {
        base.SpeedDown( _rate );
        speed -= normalSpeed * _rate;
        SetSpeedRate();
    }

    // normalized speed to original speed
    public override void TurnNormalSpeed()
    {
        base.TurnNormalSpeed();
        speed = normalSpeed;
        SetSpeedRate();
    }

    #endregion

    #region Enter / Exit Defence

    public override void EnterDefence() {

        isInDefence = true;

        OriAvoidRate = AvoidRate;
        // Combines the chances as independent rolls: 0.2 and 0.5 give 1 - 0.8 x 0.5 = 0.6.
        AvoidRate = 1 - ( 1 - AvoidRate ) * ( 1 - EtceteraValue.defenceAvoidRate );
    }

    public override void ExitDefence()
    {
        isInDefence = false;

        AvoidRate = OriAvoidRate;
    }

    public bool IsCRI()
    {
        // A uniform roll in [1, 100]: criRate 25 succeeds about 24 times in 99, and a criRate of 1
        // or less never does.
        return UnityEngine.Random.Range( 1f, 100f ) < criRate;
    }

    #endregion

    public override void FogRendererUpdate( bool isVisible )
    {
        // Runs only when isInFog disagrees with !isVisible; it flips the flag and forwards it if
        // the control is cached.
        if ( isInFog == isVisible ) {
            isInFog = !isVisible;
            if ( levelSprControl != null )
            {
                levelSprControl.SetIsInFog( isInFog );
            }
        }
    }

    public override void RemoteSynHealth( float _healthValue, double _timestamp )
    {
        // The timestamp is ignored and no death check runs here.
        Health = _healthValue;

        if ( healthBar != null )
            healthBar.RefreshValue();
    }

    public override void CalibratePosition( Vector3 _position )
    {
        // A y of 500 gives a z of 0.0005, so units lower on screen get a smaller z before
        // GetSuitablePos adjusts the point.
        _position.z = _position.y * 1e-06f;
        _transform.position = DataUtil.GetSuitablePos( _position );
    }
    #endregion
}
