/*
 * Holds one unit's configured technologies keyed by TechnologyType, plus expLevel, the tech level
 * from which IsUseExpCoin reports true. Looking up an absent type logs a warning and returns null,
 * and GetCost passes that null on instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class _UnitTech
{
    public string unitCode;

    private Dictionary<TechnologyType,_Tech> techDic = new Dictionary<TechnologyType, _Tech>();

	/// <summary>
	/// 啥时候开始使用exp coin 升级，从第几级开始使用
	/// </summary>
    public int expLevel = 5;

    public _UnitTech(){}

    public Dictionary<TechnologyType,_Tech> TechDic {
        get{ return techDic; }
    }

    public void AddTech(TechnologyType _techType,_Tech _tech){
        // Adding the same type again replaces the earlier _Tech.
        techDic[_techType] = _tech;
    }

    public _Tech GetTech(TechnologyType _techType){
        _Tech result = null;
        if(!techDic.TryGetValue(_techType,out result)){
            Debug.LogWarning(unitCode+"          "+_techType +"      did not exsit");
        }
        return result;
    }
    public bool IsContains(TechnologyType _techType){
        return techDic.ContainsKey(_techType);
    }
    /// <summary>
    /// Finds the entry at a 1-based position in dictionary enumeration order, so index 1 is the
    /// first pair. An index of 0 or beyond the count returns false, with HP1 and null. The loop
    /// runs to the end even after a match.
    /// </summary>
    public bool GetTech(int _techIndex,out _Tech _tech,out TechnologyType _techType){
        bool result = false;
        int index = 0;
        _tech = null;
        _techType = TechnologyType.HP1;
        foreach(KeyValuePair<TechnologyType, _Tech> kv in techDic){
            index++;
            if(index == _techIndex){
                _tech = kv.Value;
                _techType = kv.Key;
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Is use exp coin.
    /// </summary>
    /// <returns><c>true</c>, if use exp coin, was ised, <c>false</c> otherwise.</returns>
    /// <param name="_techLevel">_tech level.</param>
    public bool IsUseExpCoin(int _techLevel){
        // With expLevel 5, levels 5 and up use exp coins and levels 0 to 4 don't.
        return _techLevel >= this.expLevel;
    }

    public Cost GetCost(TechnologyType _techType,int _techLevel){
        _Tech tech = GetTech(_techType);
        if(tech != null){
            return tech.GetCost(_techLevel);
        }else{
            return null;
        }
    }

   


}
