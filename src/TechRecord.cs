/*
 * Stores one unit's technology levels as a map from TechnologyType to level. It converts that map
 * to and from a compact string of int-type:level pairs joined by '~'. Level lookups treat a
 * missing dictionary or key as level 0, and SetTechLevel and Upgrade create the dictionary on
 * first write. Maximum levels and per-level values come from TechnologyManager.Instance's
 * _UnitTech for unitCode.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechRecord {

    public string unitCode;// who upgraded
    private Dictionary<TechnologyType,int> techDic;

    public TechRecord(string _unitCode,Dictionary<TechnologyType,int> _techDic) {
        unitCode = _unitCode;
        techDic = _techDic;
    }

    public TechRecord(string unitCode) {
		this.unitCode = unitCode;
	}

    /// <summary>
    /// Example: type 2 at level 3 and type 5 at level 1 give "2:3~5:1", in dictionary enumeration
    /// order. The separator is added only between pairs, and a null or empty map gives an empty
    /// string.
    /// </summary>
    public string ToFormatString() {
        string result = string.Empty;
        if(techDic != null){
        foreach (KeyValuePair<TechnologyType, int> item in techDic) {
            if(result == string.Empty){
                result = result + (int)(item.Key)+":"+item.Value;
            }else{
                result = result + "~"+(int)(item.Key)+":"+item.Value;
            }
        }
        }
        return result;
    }

	public bool IsEmpty() {
        if( techDic == null || techDic.Count == 0)
        {
            return true;
        }

        return false;
	}
    
    public int GetTechLevel(TechnologyType _techType) {
		int result = 0;
        if( techDic != null){
            // TryGetValue leaves result at 0 when the type is absent.
            techDic.TryGetValue(_techType,out result);
        }

		return result;
	}

    /// <summary>
    /// Is all Technology full Level
    /// </summary>
    /// <returns><c>true</c>, if technology full level was ised, <c>false</c> otherwise.</returns>
    public bool IsAllTechFullLevel() {
        // Every configured tech of the unit must equal its _maxLevel. A type missing from the
        // record counts as level 0, an unknown unit gives false, and a unit with no configured
        // techs gives true.
        bool isFullLevel = true;
        
        _UnitTech unitTech = TechnologyManager.Instance.GetUnitTech( unitCode );
        if(unitTech != null){
            
            foreach (KeyValuePair<TechnologyType, _Tech> kv  in unitTech.TechDic) {
                int curTechLevel = GetTechLevel( kv.Key );
                if(curTechLevel != kv.Value._maxLevel){
                    isFullLevel = false;
                    break;
                }
            }
        }else{
            isFullLevel = false;
        }
        return isFullLevel;
    }

    public int GetExtraAttr(TechnologyType _techType) {
		int result = 0;

		// The extra attribute is linear: level 3 with _value 5 gives 15. Level 0, an unknown unit
		// or an unconfigured tech gives 0.
		int techLevel = GetTechLevel(_techType);
		if (techLevel != 0) {
            _UnitTech unitTech = TechnologyManager.Instance.GetUnitTech( this.unitCode);
            if(unitTech != null){
                _Tech tech = unitTech.GetTech(_techType);
                if(tech != null){
                   result = techLevel *tech._value;
                }
            }
		}

		return result;
	}

    public void SetTechLevel(TechnologyType _techType,int _techLevel) {
        if(techDic == null){
            techDic = new Dictionary<TechnologyType, int>();
        }

        techDic[_techType] = _techLevel;
	}

    /// <summary>
    /// upgrade the specified tech .
    /// </summary>
    /// <param name="_techType">_tech type.</param>
	public void Upgrade(TechnologyType _techType) {
        if(techDic == null){
            techDic = new Dictionary<TechnologyType, int>();
        }

        int curLevel = 0;
        // An existing level rises by one; a type not yet in the record starts at 1 and a warning
        // is logged.
        if(techDic.TryGetValue(_techType,out curLevel)){
            techDic[_techType] = curLevel+1;
        }else{
            techDic[_techType] = 1;
            Debug.LogWarning(unitCode+"       "+_techType +" is not exsit");
        }
	}

    public override string ToString() {
        if(techDic != null){
            return unitCode+ "    =>     "+ techDic.ToString();
        }else{
            return unitCode+ "    =>    Empty ";
        }
	}

    public static string FormatToString(TechRecord _record) {
        return _record.ToFormatString();
	}

    public static TechRecord FormatFromString(string _unitCode, string _techString) {

         Dictionary<TechnologyType,int> newRecordDic = new Dictionary<TechnologyType, int>();
            
        // Reverses ToFormatString: "2:3~5:1" gives type 2 at level 3 and type 5 at level 1. Pieces
        // without exactly one ':' are skipped, so an empty string yields an empty record.
        // int.Parse throws on non-numeric parts, and a repeated type keeps its last level.
        string[] recordArr = _techString.Split( new char[]{'~'});
        for(int i = 0;i < recordArr.Length;i++){
            string[] typeRecord = recordArr[i].Split(new char[]{':'});
            if (typeRecord.Length == 2) {
                int typeIndex = int.Parse( typeRecord[0]);
                int techLevel = int.Parse( typeRecord[1]);

                TechnologyType techType = (TechnologyType)typeIndex;
                newRecordDic[techType] =  techLevel;
            }
        }

        TechRecord result = new TechRecord(_unitCode,newRecordDic);
        return result;
    }
}
