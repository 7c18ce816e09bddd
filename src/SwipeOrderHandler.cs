/*
 * Turns two-finger swipe messages into move or stop orders for visible ground units in the unit
 * pool. A singleton, found or created on first access, subscribes to "TwoFingerSwipe" in Active
 * and unsubscribes in Disactive; SelectManager calls both. A left or right swipe gives each
 * ungrouped unit, and one member per group, a direction path from ObstacleManager. A down swipe
 * clears paths. A list of recent orders stops the same direction from being reissued to the same
 * unit within two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeOrderHandler : MonoBehaviour
{
    /// <summary>
    /// Recent orders, each holding its unit, time and direction. AllMove reads the list,
    /// RefreshMoveCmdRecord prunes it and AllStop empties it.
    /// </summary>
    private List<MoveCmdRecord> lastMoveCmdRecord;
    private static SwipeOrderHandler _inst;

    public static SwipeOrderHandler Inst
    {
        get
        {
            // Unity's bool check treats a destroyed instance as missing. The getter then searches
            // the scene, and if nothing is found it creates a new GameObject.
            if (!_inst)
            {
                _inst = FindObjectOfType(typeof(SwipeOrderHandler)) as SwipeOrderHandler;
                if (!_inst)
                {
                    GameObject go = new GameObject("SwipeOrderHandler");
                    _inst = go.AddComponent<SwipeOrderHandler>();
                }
            }
            return _inst;
        }
    }

    private ScreenInformation battlefieldScreen;
    private int freeze;
    private bool isActive;

    void Awake()
    {
        freeze = 0;
        isActive = false;
        lastMoveCmdRecord = new List<MoveCmdRecord>();
    }

    void OnDestroy()
    {
        lastMoveCmdRecord.Clear();
        lastMoveCmdRecord = null;
        // Clearing the static lets the next Inst access find or create another instance.
        _inst = null;
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    public void Active()
    {
        // The screen is captured on every Active call; AllMove and AllStop use it for visibility
        // tests.
        battlefieldScreen = ScreenInformation.BattlefieldScreen;

        // The guard stops repeated Active calls from adding the listener twice.
        if (!isActive)
        {
            Messenger<BattlefieldSwipeRecognizer.SwipeDirection>.AddListener("TwoFingerSwipe", OnTwoFingerSwipeEvt);
        }

        // Active also discards any outstanding Freeze calls.
        freeze = 0;
        isActive = true;
    }

    public void Disactive()
    {
        if (isActive)
        {
            Messenger<BattlefieldSwipeRecognizer.SwipeDirection>.RemoveListener("TwoFingerSwipe", OnTwoFingerSwipeEvt);
            isActive = false;
        }
    }


    public void Freeze()
    {
        freeze++;
    }

    public void UnFreeze()
    {
        if (freeze > 0)
        {
            freeze--;
        }
    }

    void OnTwoFingerSwipeEvt(BattlefieldSwipeRecognizer.SwipeDirection _direction)
    {
        // The swipe is ignored while frozen or when no in-game camera control exists.
        if (freeze > 0 || !InGameCameraControl.IsExsit)
            return;
        UnitDirection dir = UnitDirection.LEFT;

        switch (_direction)
        {
            case BattlefieldSwipeRecognizer.SwipeDirection.Left:
                // The swipe is mapped through the local side. On the left side a left swipe means
                // LEFT; on the right side it becomes RIGHT.
                dir = (BattleManager.Inst.LocalBattleSite == BattleSite.Left) ? UnitDirection.LEFT : UnitDirection.RIGHT;
                AllMove(dir);
                break;
            case BattlefieldSwipeRecognizer.SwipeDirection.Right:
                dir = (BattleManager.Inst.LocalBattleSite == BattleSite.Left) ? UnitDirection.RIGHT : UnitDirection.LEFT;
                AllMove(dir);               
                break;
            case BattlefieldSwipeRecognizer.SwipeDirection.Down:
                AllStop();
                break;
        }


    }

    void AllMove(UnitDirection _dir)
    {
        List<GroundMovableUnit> unitList = new List<GroundMovableUnit>();
        Dictionary<string, BasicUnit> _dict = UnitManager2D.Instance.ObjectPoolA;

        foreach (BasicUnit unit in _dict.Values)
        {
            if (unit == null)
                continue;

            // 屏幕外移动不起作用
            if (!battlefieldScreen.IsPointVisable(unit.transform.position))
            {
                continue;
            }

            if (unit is GroundMovableUnit)
            {
                GroundMovableUnit mUnit = unit as GroundMovableUnit;

                // A negative GroupID means the unit is ungrouped and is ordered on its own. Any
                // other ID keeps one entry per group, replaced by the Index 0 member when that
                // member is found, so only one member per group receives SetPathPoints.
                if (mUnit.GroupID < 0)
                {
                    unitList.Add(mUnit);
                }
                else
                {
                    bool IsContain = false;
                    for (int i = 0; i < unitList.Count; i++)
                    {
                        if (unitList[i].GroupID == mUnit.GroupID)
                        {
                            IsContain = true;
                            if (mUnit.Index == 0)
                            {
                                unitList[i] = mUnit;
                                break;
                            }
                        }
                    }

                    if (!IsContain)
                    {
                        unitList.Add(mUnit);
                    }
                }
            }
        }

        // Records with another direction, or older than 2 seconds, are dropped first, and units
        // that still have a record are skipped. For example, a left swipe at 10 s followed by
        // another at 11 s ignores the second one. A left swipe at 12.5 s, or a right swipe at 11
        // s, is reissued.
        RefreshMoveCmdRecord(_dir);
        foreach (var unit in unitList)
        {
            bool IsContain = false;

            for (int i = 0; i < lastMoveCmdRecord.Count; i++)
            {
                var record = lastMoveCmdRecord[i];
                if (record.Unit == unit)
                {
                    IsContain = true;
                    break;
                }
            }

            if (IsContain)
            {
                continue;
            }

            int ignoreObstacle = ObstacleManager.Instance.GetIgnoreObstacle(unit.UnitCode);
            // The path runs from the unit's position in the swipe direction and respects the
            // unit's obstacle mask.
            List<Vector3> paths = ObstacleManager.Instance.DirectionPath(unit.transform.position, _dir, ignoreObstacle);
            GroupManager.Instance.SetPathPoints(unit, paths.ToArray());
            MoveCmdRecord record1 = new MoveCmdRecord(unit, Time.time, _dir);
            lastMoveCmdRecord.Add(record1);
        }
    }


    void AllStop()
    {
        Dictionary<string, BasicUnit> _dict = UnitManager2D.Instance.ObjectPoolA;

        foreach (BasicUnit unit in _dict.Values)
        {
            if (unit == null)
                continue;

            // 屏幕外移动不起作用
            if (!battlefieldScreen.IsPointVisable(unit.transform.position))
            {
                continue;
            }

            if (unit is GroundMovableUnit)
            {
                GroundMovableUnit mUnit = unit as GroundMovableUnit;
                GroupManager.Instance.ClearPath(mUnit);
            }
        }

        // Emptying the records lets the next swipe order the same units again at once.
        ClearAllMoveCmdRecord();

    }

    void ClearAllMoveCmdRecord()
    {
        lastMoveCmdRecord.Clear();
    }

    void RefreshMoveCmdRecord(UnitDirection _dir)
    {
        int i = 0;
        // The index advances only when nothing is removed, so a removal doesn't skip the following
        // entry.
        while(i < lastMoveCmdRecord.Count)
        {
            MoveCmdRecord record = lastMoveCmdRecord[i];
            if (record.LastMoveDir != _dir || Time.time - record.LastMoveTime > 2f)
            {
                lastMoveCmdRecord.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

}

/// <summary>
/// One ordered unit, with the Time.time of its order and its direction. The 2-second window in
/// RefreshMoveCmdRecord has the same value as MIN_INTERVAL.
/// </summary>
public class MoveCmdRecord
{
    public const float MIN_INTERVAL = 2f;

    private GroundMovableUnit unit;
    private float lastMoveTime;
    private UnitDirection lastMoveDir;
    
    public MoveCmdRecord(GroundMovableUnit unit, float lastMoveTime, UnitDirection lastMoveDir)
    {
        this.unit = unit;
        this.lastMoveTime = lastMoveTime;
        this.lastMoveDir = lastMoveDir;
    }

    public GroundMovableUnit Unit
    {
        get
        {
            return unit;
        }
        set
        {
            unit = value;
        }
    }
    public float LastMoveTime
    {
        get
        {
            return lastMoveTime;
        }
        set
        {
            lastMoveTime = value;
        }
    }
    public UnitDirection LastMoveDir
    {
        get
        {
            return lastMoveDir;
        }
        set
        {
            lastMoveDir = value;
        }
    }
}
