/*
 * Base MonoBehaviour for a battlefield unit that stores its stats, combat modifiers, group and
 * leader links, special-state flags and network sync timestamps, and exposes them through
 * properties. Most behaviour methods here are virtual and either empty or return a fixed false, 0,
 * null or true, so behaviour beyond those defaults has to come from an override. The logic that
 * does run here is in a few property setters, CalcSqrtScanRange, the attack-ratio helpers, the
 * in-game level multipliers and Regression, which puts the fields back to their starting values.
 * Awake caches the transform, Start marks the unit started, and Init only raises isInited.
 */
using UnityEngine;

public class BasicUnit : MonoBehaviour, SearchAble
{
    public const float START_MOVE_DELAY = 0.01f;
    
	protected Transform _transform;
	
    /// <summary>
    /// Start sets isStarted and either Init overload sets isInited. isReady has no setter in this
    /// class, and Regression clears all four flags.
    /// </summary>
    protected bool isStarted = false;
    protected bool isInited = false;
    protected bool manualSetted = false;
    protected bool isReady = false;
    
    protected DestroyType destroyType;
    protected string unitCode;
    /// <summary>
    /// Only isA has a public setter; isONA and isOA are read-only here and change in this class
    /// only when Regression clears them.
    /// </summary>
    protected bool isA = false;
    protected bool isONA = false;
    protected bool isOA = false;
    protected ArmyCategory category;

    protected int level = 0;
    protected int inGameLevel = 0;
    protected int inGameHit = 0;
   
    /// <summary>
    /// -1 is both the initial value of health and maxHealth and the value Regression restores.
    /// </summary>
    protected float health = -1;
    protected float maxHealth = -1;
    /// <summary>
    /// speed is the current value and normalSpeed the base. Assigning NormalSpeed copies the base
    /// into speed, and speed has no public setter.
    /// </summary>
    protected float speed = 0;
    protected float normalSpeed = 0;
    protected float fixedArmor = 0;
    protected int criRate = 0;
    protected float avoidRate = 0;
    protected int extraProtect = 0;
    protected BasicAttr basicAttr = null;

    /// <summary>
    /// One attack bonus per ArmyCategory, indexed by the category's integer value, so the three
    /// default slots cover values 0 to 2.
    /// </summary>
    protected int[ ] atkAddRatio = new int[3];
    protected AttackAttr attackAttribute = null;
    protected AttackerInfo2D attackerInfo = null;
    protected float attackInterval = 0;
    protected float fixedAPT = 0;
    protected float fixedAtkRange = 0;
    protected float lastAttackTime = 0;
  
    /// <summary>
    /// Regression replaces this record with a new instance instead of clearing it, so a reference
    /// held elsewhere keeps the old contents.
    /// </summary>
    protected AttackerRecord atkRecord = new AttackerRecord();
    
    protected UnitDirection curMoveDirection = UnitDirection.INIT;
    protected UnitDirection faceDirection = UnitDirection.INIT;
    
    protected bool isRetreating = false;
    protected bool isSelected = false;
    protected bool isShowPath = false;

    protected UnitState curState = UnitState.Idle;
    protected UnitState preState = UnitState.Idle;

    protected int sweepMine = 0;
    protected BasicUnit target = null;
    protected float lastSearchTime = 0;
    protected float lastConfirmTargetTime = 0;

    protected int groupID = -1;
    protected int index = 0;
    protected bool originalLeader = false;
    protected Transform leaderTrans = null;
    protected BasicUnit leaderUnit = null;

    protected HealthBar2D healthBar;
    protected AffectMgr _affectMgr;

    /// <summary>
    /// Nothing in this class reads or changes these fade fields, and Regression leaves them as they
    /// are.
    /// </summary>
    protected float alphaTimer = -1.0f;
    protected float alphaTime = 1.0f;
    protected float destAlpha = 1.0f;
    protected float srcAlpha = 1.0f;

    #region 单位在FogLand内部的行为
    protected bool isInFog = false;

    /// <summary>
    /// Extra attack range per UnitState, indexed by (int)curState in CalcSqrtScanRange. Only
    /// integer values 0 to 3 have an entry; any other state ends up in that method's catch.
    /// </summary>
    static readonly float[ ] STATE_ADD_ATK_RANGE = {2f, 0f, 2f, 0f};

    public int SweepMine
    {
        get
        {
            return sweepMine;
        }
        set
        {
            sweepMine = value;
        }
    }

    /// <summary>
    /// Post-decrement: with sweepMine 2 this returns 2 and leaves 1. At 0 it returns 0 and the
    /// field goes to -1, because nothing stops at zero.
    /// </summary>
    public virtual int TriggerMine()
    {
        return sweepMine--;
    }

    public UnitState CurState
    {
        get
        {
            return curState;
        }
        set
        {
            curState = value;
        }
    }

    public UnitState PreState
    {
        get
        {
            return preState;
        }
        set
        {
            preState = value;
        }
    }

    public bool IsA
    {
        get
        {
            return isA;
        }
        set
        {
            isA = value;
        }
    }

    public bool IsOA
    {
        get
        {
            return isOA;
        }
    }

    public bool IsONA
    {
        get
        {
            return isONA;
        }
    }

    public bool IsReady
    {
        get
        {
            return isReady;
        }
    }

    public DestroyType DestroyType
    {
        get
        {
            return destroyType;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }

    public float Health
    {
        get
        {
            return health;
        }
        set
        {
            // Every assignment, including one that keeps the same value, stamps lastHpChangeTime
            // with Time.time, which LastHpChangeTime exposes.
            lastHpChangeTime = Time.time;

            health = value;
        }
    }

    public float NormalSpeed
    {
        get
        {
            return normalSpeed;
        }
        set
        {
            normalSpeed = value;
            // Setting the base speed also overwrites the current speed, so a current speed that
            // differed from the base is lost.
            speed = normalSpeed;
        }
    }

    public float Speed
    {
        get
        {
            return speed;
        }
    }

    public float FixedArmor
    {
        get
        {
            return fixedArmor;
        }
        set
        {
            fixedArmor = value;
        }
    }

    public int CriRate
    {
        get
        {
            return criRate;
        }
        set
        {
            criRate = value;
        }
    }

    public float AvoidRate
    {
        get
        {
            return avoidRate;
        }
        set
        {
            avoidRate = value;
        }
    }

    public int ExtraProtect
    {
        get
        {
            return extraProtect;
        }
        set
        {
            extraProtect = value;
        }
    }
    
	public int[ ] AtkAddRatio
    {
        get
        {
            return atkAddRatio;
        }
        set
        {
            // The setter stores the caller's array reference, and both AddAtkRatio overloads then
            // write into that same array.
            atkAddRatio = value;
        }
    }

    public AttackAttr AttackAttribute
    {
        get
        {
            return attackAttribute;
        }
        set
        {
            attackAttribute = value;
        }
    }

    public AttackerInfo2D AttackerInfo
    {
        get
        {
            return attackerInfo;
        }
    }

    public BasicAttr BasicAttribute
    {
        get
        {
            return basicAttr;
        }
        set
        {
            basicAttr = value;
        }
    }

    public UnitDirection CurMoveDirection
    {
        get
        {
            return curMoveDirection;
        }
        set
        {
            curMoveDirection = value;
        }
    }
	public UnitDirection FaceDirection
	{
		get
		{
			return faceDirection;
		}
	}
	
	
    public ArmyCategory Category
    {
        get
        {
            return category;
        }
        set
        {
            category = value;
        }
    }

    public float MaxHealth
    {
        get
        {
            return maxHealth;
        }
        set
        {
            maxHealth = value;
        }
    }

    public float AttackInterval
    {
        get
        {
            return attackInterval;
        }
        set
        {
            attackInterval = value;
        }
    }

    public float FixedAPT
    {
        get
        {
            return fixedAPT;
        }
        set
        {
            fixedAPT = value;
        }
    }

    public float FixedAtkRange
    {
        get
        {
            return fixedAtkRange;
        }
        set
        {
            fixedAtkRange = value;
        }
    }

    public HealthBar2D HealthBar
    {
        get
        {
            return healthBar;
        }
        set
        {
            healthBar = value;
        }
    }

    public AffectMgr affectMgr
    {
        get
        {
            return _affectMgr;
        }
        set
        {
            _affectMgr = value;
        }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }

    public bool IsShowPath
    {
        get
        {
            return isShowPath;
        }
    }

    public string UnitCode
    {
        get
        {
            return unitCode;
        }
        set
        {
            unitCode = value;
        }
    }

    public bool ManualSetted
    {
        get
        {
            return manualSetted;
        }
        set
        {
            manualSetted = value;
        }
    }

    public int GroupID
    {
        get
        {
            return groupID;
        }
        set
        {
            groupID = value;
        }
    }

    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
        }
    }

    public bool OriginalLeader
    {
        get
        {
            return originalLeader;
        }
        set
        {
            originalLeader = value;
        }
    }

    public Transform LeaderTrans
    {
        get
        {
            return leaderTrans;
        }
        set
        {
            leaderTrans = value;
            // Caches the leader's BasicUnit next to its transform so leaderUnit follows
            // leaderTrans. GetComponent gives null when the leader has no BasicUnit, and a null
            // transform clears both fields.
            if (leaderTrans != null)
            {
                leaderUnit = leaderTrans.GetComponent<BasicUnit>();
            }
            else
            {
                leaderUnit = null;
            }
        }
    }

    public AttackerRecord AtkRecord
    {
        get
        {
            return atkRecord;
        }
    }

    public bool IsInFog
    {
        get
        {
            return isInFog;
        }
    }
    #endregion

    /// <summary>
    /// 单位的速度光圈
    /// </summary>
    public virtual void SetSpeedRate()
    {
    }
    
	protected bool isOccupying;
    public bool IsOccupying
    {
        get
        {
            return isOccupying;
        }
        set
        {
            isOccupying = value;
        }
    }

    public bool IsRetreating
    {
        get
        {
            return isRetreating;
        }
    }

    protected virtual void Awake()
    {
        // Caches transform once for use through _transform. An override of Awake has to call
        // base.Awake to keep this cache.
        _transform = transform;
    }

    protected virtual void Start()
    {
        isStarted = true;
    }

    protected virtual void Update()
    {
    }

    public virtual void SpeedUp(float _rate)
    {
    }

    public virtual void SpeedDown(float _rate)
    {
    }

    public virtual void TurnNormalSpeed()
    {
    }

    protected virtual void GetRenderers()
    {
    }

    public virtual void SetAlpha(float alpha)
    {
    }

    public virtual void AlphaTo(float _destAlpha, float time)
    {
    }

    public virtual void AlphaFromTo(float _srcAlpha, float _destAlpha, float time)
    {
    }

    public virtual void ResetFaceDir(UnitDirection _faceDir)
    {
    }

    public virtual void ResetMoveDir(UnitDirection _moveDir)
    {
    }

    protected virtual void ResetDefaultMoveDir()
    {
    }

    protected virtual bool IsFacedPoint(Vector3 _point)
    {
        return true;
    }

    public void SetUnitCode(string _unitCode)
    {
        unitCode = _unitCode;
    }

    public virtual void Init(string _unitCode, bool _isA, int _level)
    {
        // Both Init overloads ignore their arguments here and only set isInited.
        isInited = true;
    }

    public virtual void Init(string _unitCode, bool _isA, int _level, Vector3 _targetPoint)
    {
        isInited = true;
    }

    protected virtual void InitCompleted()
    {
    }

    public virtual void BindHealthBar(HealthBar2D _healthBar)
    {
    }

    public virtual void BeAttack(float _attack, string _attackerCode)
    {
    }

    public virtual void BeAttack(AttackerInfo2D _attacker, float _mul)
    {
    }

    public virtual void BeAttack(AttackerInfo2D _attacker)
    {
    }
    
    public virtual void CastSkill(string name)
    {
    }
    
    #region 单位销毁相关操作

    protected virtual void InternalDestroy()
    {
    }

    public virtual void ForceDestroy(string killerCode)
    {
    }

    public virtual void Retired()
    {
    }

    public virtual bool IsTargetInAttackRange(BasicUnit _targetUnit)
    {
        return false;
    }

    public virtual void UpdateTarget(BasicUnit _targetUnit)
    {
    }

    public virtual int NearEnemyCnt()
    {
        return 0;
    }

    public virtual void SetSelected(bool _isSelected)
    {
        // Has the same effect as the IsSelected setter, but is virtual, so an override can run
        // more code when selection changes.
        isSelected = _isSelected;
    }

    /// <summary>
    /// Returns the square of the scan range, which is fixedAtkRange plus the bonus for the current
    /// state. Example: fixedAtkRange 5 in a state whose integer value is 0 gives 5 + 2 = 7, so 49
    /// is returned. A state past the end of the table throws IndexOutOfRangeException. The catch
    /// logs it and the range is squared without a bonus, so 5 gives 25.
    /// </summary>
    protected float CalcSqrtScanRange()
    {
        float range = fixedAtkRange;
        try
        {
            range += STATE_ADD_ATK_RANGE[(int)curState];
        }
        catch
        {
            Debug.LogError(curState+"   not config add atttack range!");
        }
        return range * range;
    }

    public virtual void RemoteLevel(int level)
    {
    }

    public virtual void AddInGameHit(float hit)
    {
    }

    public float GetInGameLevelMul()
    {
        // With inGameLevel 0 (the Regression default) this is exactly 1.0. Each in-game level adds
        // one more IGLevUpATKRate.
        return 1.0f + EtceteraValue.IGLevUpATKRate * inGameLevel;
    }

    public float GetInGameBeAttackMul()
    {
        // The level coefficient is 0.0, so this returns 1.0 for any inGameLevel.
        return 1.0f - 0.0f * inGameLevel;
    }

    public virtual bool IsNeedSearch()
    {
        return false;
    }

    public virtual BasicUnit SearchTarget()
    {
        return null;
    }
    #endregion

    #region 单位特殊状态操作
    protected bool isHide = false;

    public bool IsHide
    {
        get
        {
            return isHide;
        }
    }

    public virtual void Hide(bool _isHide)
    {
    }

    public void AddAtkRatio(int addValue)
    {
        // Adds the same amount to every category slot. A negative addValue lowers them all, and
        // nothing clamps the result.
        for(int i = 0; i < atkAddRatio .Length; ++i)
        {
            atkAddRatio[i] += addValue;
        }
    }

    public void AddAtkRatio(int addValue, ArmyCategory _category)
    {
        // Adds only to the slot for _category. With the default three-slot array, a category value
        // outside 0 to 2 throws IndexOutOfRangeException.
        atkAddRatio[(int)_category] += addValue;
    }

    protected bool isInDefence = false;

    public bool IsInDefence
    {
        get
        {
            return isInDefence;
        }
    }

    /// <summary>
    /// EnterDefence and ExitDefence only toggle isInDefence here; IsInDefence is the only way to
    /// read it.
    /// </summary>
    public virtual void EnterDefence()
    {
        isInDefence = true;
    }

    public virtual void ExitDefence()
    {
        isInDefence = false;
    }

    protected bool isHealing = false;
    protected int medicValue = 0;

    public bool IsHealing
    {
        get
        {
            return isHealing;
        }
    }

    public virtual void InHeal(int _medicValue)
    {
    }

    public virtual void OutHeal()
    {
    }

    protected bool isPowerUp = false;
    public bool IsPowerUp
    {
        get
        {
            return isPowerUp;
        }
    }

    public virtual void InPowerUp(float _powerUpValue)
    {
    }

    public virtual void OutPowerUp()
    {
    }

    protected float onFireTime = 0;
    protected float fireValue = 0.0f;
	
    public virtual void OnFire(float _fireValue)
    {
    }

    public virtual void OutFire()
    {
    }

    public virtual void ResetSize(Vector3 _size)
    {
    }

    public virtual void PlayModelAnim(bool isPlay)
    {
    }

    public virtual void FogRendererUpdate(bool isVisible)
    {
    }
    
    #endregion
    
    #region 网络同步相关
    protected float lastReceivedSynStateTimestamp;
    //最后一次血量改变的时间
	protected float lastHpChangeTime;
    /// <summary>
    /// The state timestamp has a public setter, while the position timestamp changes only through
    /// SetLastReceivedSynPosTimestamp. Both are floats, although RemoteSynHealth receives a double.
    /// </summary>
    protected float lastReceivedSynPosTimestamp;
    
    public float LastReceivedSynStateTimestamp
    {
        get{ return lastReceivedSynStateTimestamp; }
        set{ lastReceivedSynStateTimestamp = value; }
    }
    
    public float LastHpChangeTime
    {
        get{ return lastHpChangeTime; }
    }

    public virtual void RemoteSynHealth(float _healthValue, double _timestamp)
    {
    }
    
    public float LastReceivedSynPosTimestamp
    {
        get{ return lastReceivedSynPosTimestamp; }
    }
    
    public void SetLastReceivedSynPosTimestamp(float _timestamp)
    {
        lastReceivedSynPosTimestamp = _timestamp;
    }
    
    public virtual void CalibratePosition(Vector3 _position)
    {
    }
    #endregion

    /// <summary>
    /// Puts the unit's fields back to their starting values. atkAddRatio and atkRecord get new
    /// instances, so references held elsewhere are not cleared. curState, preState, unitCode,
    /// destroyType, category, _affectMgr, _transform, isPowerUp and the alpha fields keep their
    /// current values.
    /// </summary>
    public virtual void Regression()
    {
        isStarted = false;
        isInited = false;
        isReady = false;
        manualSetted = false;
        isA = false;
        isONA = false;
        isOA = false;
        level = 0;
        inGameLevel = 0;
        inGameHit = 0;
        // Goes through the Health setter, which stamps lastHpChangeTime with Time.time. The later
        // lastHpChangeTime = 0 overwrites that stamp, so it must stay after this line.
        Health = -1;
        maxHealth = -1;
        speed = 0;
        normalSpeed = 0;
        fixedArmor = 0;
        criRate = 0;
        avoidRate = 0;
        extraProtect = 0;
        basicAttr = null;
        atkAddRatio = new int[3];
        attackAttribute = null;
        attackerInfo = null;
        attackInterval = 0;
        fixedAPT = 0;
        fixedAtkRange = 0;
        lastAttackTime = 0;
        atkRecord = new AttackerRecord();
        curMoveDirection = UnitDirection.INIT;
        faceDirection = UnitDirection.INIT;
        isRetreating = false;
        isOccupying = false;
        isSelected = false;
        isShowPath = false;
        sweepMine = 0;
        target = null;
        lastSearchTime = 0;
        lastConfirmTargetTime = 0;
        groupID = -1;
        index = 0;
        originalLeader = false;
        leaderTrans = null;
        leaderUnit = null;
        healthBar = null;
        isInFog = false;
        isHide = false;
        isInDefence = false;
        isHealing = false;
        medicValue = 0;
        onFireTime = 0;
        fireValue = 0;
        lastReceivedSynStateTimestamp = 0;
        lastHpChangeTime = 0;
        lastReceivedSynPosTimestamp = 0;
    }
}
