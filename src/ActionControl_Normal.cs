using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders of the mission AI: every enemy ground unit that has finished coming out is sent to
/// assault the player, the way PlayerCommander2D starts the player's own units. Groups are ordered
/// through their leader. WaveControl_Normal or WaveControl_Endless builds the units.
/// </summary>
public class ActionControl_Normal : MonoBehaviour
{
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

    private void UnitStartedEnd(BasicUnit _unit)
    {
        if (!_unit.IsA && !_unit.ManualSetted && _unit is MovableUnit)
        {
            StartCoroutine(StartMove((MovableUnit)_unit));
        }
    }

    /// <summary>
    /// Waits a moment, as PlayerCommander2D does, so the whole group has come out before its
    /// leader is ordered.
    /// </summary>
    private IEnumerator StartMove(MovableUnit _unit)
    {
        yield return new WaitForSeconds(0.01f);
        if (_unit == null || _unit.ManualSetted)
        {
            yield break;
        }

        bool isRealGroupLeader = _unit.GroupID < 0 || _unit.Index == 0;
        if (isRealGroupLeader)
        {
            int _ignoreCat = ObstacleManager.Instance.GetIgnoreObstacle(_unit.UnitCode);
            List<Vector3> _path = ObstacleManager.Instance.DirectionPath(_unit.transform.position, BattleManager.Inst.GetAssultDirection(false), _ignoreCat);
            GroupManager.Instance.SetPathPoints(_unit, _path.ToArray());
        }
    }

    private void OnGameEnd()
    {
        Destroy(this);
    }
}
