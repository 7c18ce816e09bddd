/*
 * Decides whether a subtask's archived value meets its configured target, with the comparison
 * chosen by subtask type.
 */
using UnityEngine;

[System.Serializable]
public class MissionSubtask
{
    public SubtaskType subtaskType;
    public int _value;

    public int _cmdExp;
    public int _silver;

    /// <summary>
    /// 判断任务是否完成
    /// </summary>
    public static bool IsSubtaskSatisfied(SubtaskType _subtaskType, int _configValue, int _archValue)
    {
        bool isFinished = false;
        switch (_subtaskType)
        {
            // Wins and kills must strictly exceed the target: with KillNumber at 10, a value of 10
            // fails and 11 passes.
            case SubtaskType.WinMission:
                if (_archValue > _configValue)
                {
                    isFinished = true;
                }
                break;
            case SubtaskType.KillNumber:
                if (_archValue > _configValue)
                {
                    isFinished = true;
                }
                break;
            // Time, losses and resources must stay strictly below the target.
            case SubtaskType.TimeLimit:
                if (_archValue < _configValue)
                {
                    isFinished = true;
                }
                break;
            case SubtaskType.LostNumber:
                if (_archValue < _configValue)
                {
                    isFinished = true;
                }
                break;
            case SubtaskType.ResourceLimit:
                if (_archValue < _configValue)
                {
                    isFinished = true;
                }
                break;
            // Waves only need to reach the target, so 5 against 5 passes. Types not listed return
            // false.
            case SubtaskType.AchieveWave:
                if (_archValue >= _configValue)
                {
                    isFinished = true;
                }
                break;
        }

        return isFinished;
    }
}
