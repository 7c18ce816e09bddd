using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Line on the battlefield that the player's ground units may not pass toward the enemy while it
/// works (endless mode, and the tutorial until the player is told to advance). A unit reaching it
/// loses its path and is held on the line.
/// </summary>
public class AreaLimit : MonoBehaviour
{
    /// <summary>
    /// Shown while the limit works.
    /// </summary>
    public GameObject limitMark;

    private bool isWorking = false;

    void Awake()
    {
        if (limitMark != null)
        {
            limitMark.SetActive(false);
        }
    }

    public void StartWork()
    {
        isWorking = true;
        if (limitMark != null)
        {
            limitMark.SetActive(true);
        }
    }

    public void StopWork()
    {
        isWorking = false;
        if (limitMark != null)
        {
            limitMark.SetActive(false);
        }
    }

    void Update()
    {
        if (!isWorking || !UnitManager2D.Instance)
        {
            return;
        }

        // The player attacks to the right from the left side, to the left from the right side.
        float limitX = transform.position.x;
        bool toRight = BattleManager.Inst.GetAssultDirection(true) == UnitDirection.RIGHT;

        foreach (BasicUnit unit in UnitManager2D.Instance.ObjectPoolA.Values)
        {
            if (unit == null || !(unit is MovableUnit) || unit.Category == ArmyCategory.AIRFORCE)
            {
                continue;
            }

            Vector3 pos = unit.transform.position;
            bool isOver = toRight ? pos.x > limitX : pos.x < limitX;
            if (isOver)
            {
                MovableUnit mUnit = unit as MovableUnit;
                GroupManager.Instance.ClearPath(mUnit);
                pos.x = limitX;
                unit.transform.position = pos;
            }
        }
    }
}
