using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders of the robot opponent, in the mode AI_Robot switches it to (WaveControl_Robot builds the
/// units):
/// attack and normal send every new ground unit to assault the player;
/// defense holds new units on a line HOLD_DISTANCE in front of the robot's base, and on entering
/// defense the units beyond that line are called back to it;
/// on entering attack the units waiting on the line are sent forward.
/// A higher commander level gives its orders sooner.
/// </summary>
public class ActionControl_Robot : MonoBehaviour
{
    private const float HOLD_DISTANCE = 500f;

    private RobotType curMode = RobotType.normal;
    /// <summary>
    /// Seconds between a unit coming out and its order.
    /// </summary>
    private float orderDelay = 1f;

    void Awake()
    {
        UnitManager2D.UnitStartedEndEvent += UnitStartedEnd;
        Messenger.AddListener("GameEndEvent", OnGameEnd);
    }

    void OnDestroy()
    {
        UnitManager2D.UnitStartedEndEvent -= UnitStartedEnd;
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
    }

    /// <summary>
    /// For example, level 1 orders after 1.4 s and level 7 or above after 0.2 s.
    /// </summary>
    public void Init(RobotType _type, int _cmdLevel)
    {
        orderDelay = Mathf.Max(0.2f, 1.6f - 0.2f * _cmdLevel);
        curMode = _type;
    }

    public void SwitchMode(RobotType _type)
    {
        if (curMode == _type)
        {
            return;
        }
        curMode = _type;

        switch (curMode)
        {
            case RobotType.defense:
                CallBackToHoldLine();
                break;
            case RobotType.attack:
                SendAllForward();
                break;
        }
    }

    private void UnitStartedEnd(BasicUnit _unit)
    {
        if (!_unit.IsA && !_unit.ManualSetted && _unit is MovableUnit)
        {
            StartCoroutine(StartMove((MovableUnit)_unit));
        }
    }

    private IEnumerator StartMove(MovableUnit _unit)
    {
        yield return new WaitForSeconds(orderDelay);
        if (_unit == null || _unit.ManualSetted || !IsRealGroupLeader(_unit))
        {
            yield break;
        }

        if (curMode == RobotType.defense)
        {
            MoveToHoldLine(_unit);
        }
        else
        {
            MoveForward(_unit);
        }
    }

    private bool IsRealGroupLeader(BasicUnit _unit)
    {
        return _unit.GroupID < 0 || _unit.Index == 0;
    }

    /// <summary>
    /// -1 when the robot attacks to the left, 1 to the right.
    /// </summary>
    private float AssultSign()
    {
        return BattleManager.Inst.GetAssultDirection(false) == UnitDirection.RIGHT ? 1f : -1f;
    }

    private float GetHoldLineX()
    {
        return BornPointMgr.Instance.GetOriBornPoint(false).position.x + AssultSign() * HOLD_DISTANCE;
    }

    private void MoveForward(MovableUnit _unit)
    {
        int _ignoreCat = ObstacleManager.Instance.GetIgnoreObstacle(_unit.UnitCode);
        List<Vector3> _path = ObstacleManager.Instance.DirectionPath(_unit.transform.position, BattleManager.Inst.GetAssultDirection(false), _ignoreCat);
        GroupManager.Instance.SetPathPoints(_unit, _path.ToArray());
    }

    /// <summary>
    /// The unit keeps its height on the road and goes to the hold line.
    /// </summary>
    private void MoveToHoldLine(MovableUnit _unit)
    {
        Vector3 tarPoint = _unit.transform.position;
        tarPoint.x = GetHoldLineX();
        int _ignoreCat = ObstacleManager.Instance.GetIgnoreObstacle(_unit.UnitCode);
        List<Vector3> _path = ObstacleManager.Instance.FindPath(_unit.transform.position, tarPoint, _ignoreCat);
        GroupManager.Instance.SetPathPoints(_unit, _path.ToArray());
    }

    /// <summary>
    /// Group leaders of the robot's ground units; the list is taken first since orders may change
    /// the pool.
    /// </summary>
    private List<MovableUnit> GetLeaders()
    {
        List<MovableUnit> leaders = new List<MovableUnit>();
        foreach (BasicUnit unit in UnitManager2D.Instance.ObjectPoolB.Values)
        {
            if (unit != null && unit is MovableUnit && IsRealGroupLeader(unit))
            {
                leaders.Add((MovableUnit)unit);
            }
        }
        return leaders;
    }

    private void CallBackToHoldLine()
    {
        float holdX = GetHoldLineX();
        float sign = AssultSign();
        foreach (MovableUnit unit in GetLeaders())
        {
            // Only units past the line, seen from the robot's base, are called back.
            if ((unit.transform.position.x - holdX) * sign > 0)
            {
                MoveToHoldLine(unit);
            }
        }
    }

    private void SendAllForward()
    {
        foreach (MovableUnit unit in GetLeaders())
        {
            MoveForward(unit);
        }
    }

    private void OnGameEnd()
    {
        StopAllCoroutines();
        Destroy(this);
    }
}
