/*
 * Base for aircraft units. Init stores the target point. Start runs once per readiness: it faces
 * the assault direction, registers the unit, and hands movement to an MC_Aircraft component that
 * flies toward that point. OnArrivedTarPoint opens fire by starting _Fire, which subclasses
 * override. Dying plays a sound, adds an explosion only when an attacker is recorded, and finishes
 * at once.
 */
using UnityEngine;
using System.Collections;

public class GeneralAircraft : GeneralUnit
{
    /// <summary>
    /// Arrival distance passed to MC_Aircraft.
    /// </summary>
    const int ARRIVE_DIS = 1000;
    protected int fireCoroutineID;
    protected Vector3 targetPoint;

    protected bool isFireOpen;

    protected MC_Aircraft moveComponent;

    public override void Regression()
    {
        base.Regression();
        fireCoroutineID = 0;
        targetPoint = Vector3.zero;
        isFireOpen = false;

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
        // isReady stops a second Start from registering the unit again.
        if (isReady) return;

        base.Start();
        if (!isInited)
        {
            // Without Init the component disables itself, so Unity stops calling its Update.
            enabled = false;
            return;
        }
        enabled = true;

        UnitDirection dir = BattleManager.Inst.GetAssultDirection(isA);
        ResetFaceDir(dir);
        ResetMoveDir(dir);

        UnitManager2D.Instance.RegisterInUnitPool(this);
        EquipMoveComponent();
        UnitManager2D.Instance.DispatchUnitStartedEnd(this);
        isReady = true;
    }

    protected virtual void EquipMoveComponent()
    {
        moveComponent = gameObject.GetComponent<MC_Aircraft>();
        if (moveComponent == null)
        {
            moveComponent = gameObject.AddComponent<MC_Aircraft>();
        }
        moveComponent.StartMove(targetPoint, curMoveDirection, this, ARRIVE_DIS);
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

    protected void OnArrivedTarPoint()
    {
        isFireOpen = true;

        // Incrementing the id lets a _Fire that checks it see that it has been replaced.
        fireCoroutineID++;
        StartCoroutine(_Fire(fireCoroutineID));
    }

    protected virtual IEnumerator _Fire(int _fireCoroutineID)
    {
        yield return null;
    }

    public override void StartDie()
    {
        PreEnterDie();
		UnitsAudioHelper.PlayClip(unitCode, _transform.position, SoundType.expl);
        if (atkRecord.attackerCode != null)
        {
            ExplosionManager.instance.MakeExpEffect(ExplosionType.BZB, _transform.position, _transform.rotation);
        }

        // There is no death animation: EndDie runs at once and DieProgress does nothing.
        EndDie();
    }

    public override void DieProgress()
    {
    }

    public override void EndDie()
    {
        PreExitDie();
    }
}
