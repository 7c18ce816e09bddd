/*
 * Runs the robot opponent's AI, using the remote player's level and country. Start adds a wave
 * controller and an action controller, picks one of three robot types at random as the fixed type,
 * and sets up both controllers with it. After that, SwitchMode keeps calling itself on a timer. It
 * swaps both controllers to one of the other two types, then back to the fixed type, and so on.
 * This goes on until the game-end message removes the listener and destroys the wave controller
 * and this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI_Robot : MonoBehaviour {

    private Country aiCountry;
    private int cmdLevel;

    private WaveControl_Robot rwc;
    private ActionControl_Robot rac;

    RobotType fixedRobotType = RobotType.attack;
    RobotType curRobotType = RobotType.normal;
    /// <summary>
    /// Starts with all three types; Start removes the fixed one, so only the alternate types are
    /// left in the list.
    /// </summary>
    List<RobotType> robotTypes = new List<RobotType>();

    void Start()
    {
        Messenger.AddListener("GameEndEvent", OnGameEnd);

        cmdLevel = RemotePlayerManager.Inst.RemotePlayer.Level;
        aiCountry = RemotePlayerManager.Inst.RemotePlayer.Country;
        rwc = gameObject.AddComponent<WaveControl_Robot>();
        rac = gameObject.AddComponent<ActionControl_Robot>();

        robotTypes = new List<RobotType>();
        robotTypes.Add(RobotType.attack);
        robotTypes.Add(RobotType.defense);
        robotTypes.Add(RobotType.normal);

        int index;
        System.DateTime now = System.DateTime.Now;
        // The seed is the current second, 0 to 59, so there are at most 60 different starting
        // picks.
        Random.seed = now.Second;
        index = Random.Range(0, robotTypes.Count);
        curRobotType = fixedRobotType = robotTypes[index];

        rwc.Init(fixedRobotType, cmdLevel,aiCountry);
        rac.Init(fixedRobotType, cmdLevel);

        // 修改使用避免连续用同数量的兵
        robotTypes.RemoveAt(index);

        Invoke("SwitchMode", GetSwitchOtherTime(fixedRobotType));
    }

    void SwitchMode()
    {
        // If the code throws before the delay is set, the next attempt waits 120 seconds;
        // otherwise it uses the delay that was worked out.
        int next = 120;
        try
        {
            // Each call toggles between the two states. From the fixed type it picks a random
            // alternate, and from an alternate it goes back to the fixed type.
            if (curRobotType == fixedRobotType)
            {
                int index = Random.Range(0, robotTypes.Count);
                curRobotType = robotTypes[index];
                next = GetSwitchOtherTime(fixedRobotType); 
            }
            else
            {
                curRobotType = fixedRobotType;
                next = GetSwitchBackTime(fixedRobotType);
            }
            rwc.SwitchRobotMode(curRobotType);
            rac.SwitchMode(curRobotType);
            Invoke("SwitchMode", next);
        }
        catch 
        {
            Debug.LogError("RobotAI => SwitchMode Error Occur !!!");
            Invoke("SwitchMode", next);
        }
    }

    /// <summary>
    /// Every case returns 60, so the time before switching away is 60 seconds for every type.
    /// </summary>
    int GetSwitchOtherTime(RobotType _robotType)
    {
        int ret = 60;
        switch (_robotType)
        {
            default:
                ret = 60;
                break;

            case RobotType.normal:
                ret = 60;
                break;

            case RobotType.defense:
                ret = 60;
                break;

            case RobotType.attack:
                ret = 60;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Every case returns 60, so the time before switching back is also 60 seconds for every type.
    /// </summary>
    int GetSwitchBackTime(RobotType _robotType)
    {
        int ret = 60;
        switch (_robotType)
        {
            default:
                ret = 60;
                break;

            case RobotType.normal:
                ret = 60;
                break;

            case RobotType.defense:
                ret = 60;
                break;

            case RobotType.attack:
                ret = 60;
                break;
        }
        return ret;
    }

    void OnGameEnd()
    {
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);

        Destroy(rwc);
        Destroy(this);
    }

}
