/*
 * Flies to a target point and reveals an area there. Init stores the point. Start registers the
 * unit, drives an MC_Aircraft toward the point with a 400 arrival distance, and computes
 * watchTime. OnSteeringComplete spawns a pooled PointRevealer that works for watchTime over a 400
 * by 600 size. Regression clears the point and time and deactivates the movement component. Death
 * plays a sound, adds an explosion only when an attacker was recorded, and ends at once.
 */
using UnityEngine;

public class Watcher : GeneralUnit
{
	/// <summary>
	/// Watch time added for each level above 1.
	/// </summary>
	public const int PER_LEV = 1;

    Vector3 targetPoint;

    float watchTime;

    protected MC_Aircraft moveComponent;

    public override void Regression()
    {
        base.Regression();

        targetPoint = Vector3.zero;
        watchTime = 0f;
        if (moveComponent != null) moveComponent.Inactivate();
    }

    public override void Init(string _unitCode, bool _isA, int _level, Vector3 _targetPoint)
    {
        targetPoint = _targetPoint;
        base.Init(_unitCode, _isA, _level);
    }

    /*************************************************************************
      * Some Unity Component Methods
      */

    protected override void Start()
    {
        // Stops the setup from running twice.
        if (isReady) return;

        base.Start();
        if (!isInited)
        {
            enabled = false;
            return;
        }
        enabled = true;

        UnitDirection dir = BattleManager.Inst.GetAssultDirection(isA);
        ResetFaceDir(dir);
        ResetMoveDir(dir);

        UnitManager2D.Instance.RegisterInUnitPool(this);
	
        moveComponent = gameObject.GetComponent<MC_Aircraft>();
        if (moveComponent == null)
        {
            moveComponent = gameObject.AddComponent<MC_Aircraft>();
        }
        moveComponent.StartMove(targetPoint, curMoveDirection, this, 400f);
        UnitManager2D.Instance.DispatchUnitStartedEnd(this);
        CalcWatchTime();

        isReady = true;
    }

	void CalcWatchTime()
	{
		// Example: a base of 10, a tech bonus of 3 and level 4 give 10 + 3 + 3 = 16.
		watchTime = EtceteraValue.watcherTime;
		
		TechRecord _techRecord = TechnologyManager.Instance.GetTechRecord(unitCode);
		// The tech bonus is skipped when the record is missing or empty.
		if(_techRecord!=null && !_techRecord.IsEmpty()){
			watchTime += (float)_techRecord.GetExtraAttr(TechnologyType.WATCHER);
		}
       
		watchTime += (level - 1) * PER_LEV;
	}

    void OnSteeringComplete()
    {
        // Spawned at the unit's current position, not at targetPoint.
        GameObject go = ObjectPoolManager.createPooled(Resources.Load("Prefab/Others/PointRevealer") as GameObject, _transform.position, Quaternion.identity);
        PointRevealer pr = go.GetComponent<PointRevealer>();
        pr.StartWork(watchTime, new Vector2(400f, 600f));
    }

    public override void ResetMoveDir(UnitDirection _moveDir)
    {
        base.ResetMoveDir(_moveDir);

        if (curMoveDirection == _moveDir) return;
        if (_moveDir == UnitDirection.INIT)
        {
            Debug.LogError("Do not set init move direction ! You need not do this any more!");
            return;
        }

        curMoveDirection = _moveDir;
        // The unit counts as retreating whenever its move direction differs from its side's
        // assault direction.
        isRetreating = !(BattleManager.Inst.GetAssultDirection(isA) == curMoveDirection);
    }

    /**********************************************************************************************
     *	State Changes.
     */

    public override void StartDie()
    {
        PreEnterDie();
		UnitsAudioHelper.PlayClip(unitCode, _transform.position, SoundType.expl);
        if (atkRecord.attackerCode != null)
        {
            ExplosionManager.instance.MakeExpEffect(ExplosionType.BZB, _transform.position, _transform.rotation);
        }
        // There is no death animation: EndDie runs straight away.
        EndDie();
    }

    public override void DieProgress() { }

    public override void EndDie()
    {
        PreExitDie();
    }
}
