/*
 * Holds the gains of one reward: experience, gold, silver and points, a result type, unit
 * experience keyed by name, and unlocked unit names.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reward {
    public int expAdd, goldAdd, silverAdd, pointAdd;

    public GameResultType resultType;
    public Dictionary<string, int> unitExpAdd;
    public List<string> unlockUnits;


    /// <summary>
    /// Parameters come in the order gold, silver, point, exp, which differs from the field
    /// declaration order.
    /// </summary>
    public Reward(int _goldAdd, int _silverAdd, int _pointAdd,int _expAdd, GameResultType _resultType ,Dictionary<string,int> _unitExpAdd, List<string> _unlockUnits) 
    {
        goldAdd = _goldAdd;
        silverAdd = _silverAdd;
        pointAdd = _pointAdd;
        expAdd = _expAdd;
        resultType = _resultType;
        unitExpAdd = _unitExpAdd;
        unlockUnits = _unlockUnits;
    }

    public static void LogReward(Reward _reward) 
    {

    }
}
