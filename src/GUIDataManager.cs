/*
 * Lazily created singleton. On first access it loads five JSON resources into lookup tables for
 * the GUI: icon frame numbers for technology types and unit codes, display attribute lists,
 * attack-type labels and hit-range scales. The getters fall back to 0, an empty list, "None" or 1
 * for unknown keys instead of throwing. A malformed resource throws from the constructor, which
 * loads the tables in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIDataManager
{
    private Dictionary<TechnologyType, int> techIconNameDic;
    private Dictionary<string, int> unitIconFrameIndexDic;
    private Dictionary<string, List<string>> unitDisplayAttrDic;
    private Dictionary<string, string> unitDisplayAtkTypeDic;

    /// <summary>
    /// Created at its declaration, unlike the other tables, which their loaders create.
    /// </summary>
    private Dictionary<string, float> guiHitRngScaleDic = new Dictionary<string, float>();   

    private GUIDataManager()
    {
        LoadTechIconData();
        LoadUnitIconData();
        LoadUnitDisplayAttr();
        LoadUnitDisplayAtkType();
        LoadHitRngScale();
    }

    private static GUIDataManager _inst;
    public static GUIDataManager Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new GUIDataManager();
            }
            return _inst;
        }
    }

    private void LoadTechIconData()
    {
        techIconNameDic = new Dictionary<TechnologyType, int>();
        string techXMLStr = Util.GetRecourceText("TechIconData");
        // Values are cast to string, so numbers must be quoted in the JSON. A key that is not a
        // TechnologyType name makes Enum.Parse throw.
        Hashtable techDic = MiniJsonExtensions.hashtableFromJson(techXMLStr);
        foreach (DictionaryEntry entry in techDic)
        {
            string keyStr = (string)entry.Key;
            string techTypeStr = (string)entry.Value;
            TechnologyType techType = (TechnologyType)Enum.Parse(typeof(TechnologyType), keyStr);
            techIconNameDic[techType] = int.Parse(techTypeStr);
        }
    }

    private void LoadUnitIconData()
    {
        unitIconFrameIndexDic = new Dictionary<string, int>();
        string xmlStr = Util.GetRecourceText("UnitIconData");
        Hashtable unitIconDic = MiniJsonExtensions.hashtableFromJson(xmlStr);
        foreach (DictionaryEntry entry in unitIconDic)
        {
            string keyStr = (string)entry.Key;
            string indexStr = (string)entry.Value;
            // Unit icon keys are full unit codes, and a later duplicate overwrites an earlier one.
            unitIconFrameIndexDic[keyStr] = int.Parse(indexStr);
        }
    }

    private void LoadUnitDisplayAttr()
    {
        unitDisplayAttrDic = new Dictionary<string, List<string>>();
        string xmlStr = Util.GetRecourceText("DisplayAttrOnGUI");
        Hashtable unitAttrDic = MiniJsonExtensions.hashtableFromJson(xmlStr);
        
        foreach (DictionaryEntry entry in unitAttrDic)
        {
            string key = (string)entry.Key;
            string attrStr = (string)entry.Value;

            List<string> tempAttrList = new List<string>();
            // A key such as "A,B" with value "HP,ATK" gives A and B the same List instance, so
            // changing a list returned by GetUnitDisplayAttrList changes it for every code in that
            // key.
            string[] attrNameArr = attrStr.Split(',');
            for (int i = 0; i < attrNameArr.Length; i++)
            {
                tempAttrList.Add(attrNameArr[i]);
            }
            string[] unitArr = key.Split(',');
            for (int i = 0; i < unitArr.Length; ++i)
            {
                // A code listed under several keys keeps the list from the last key enumerated.
                unitDisplayAttrDic[unitArr[i]] = tempAttrList;
            }           
        }
    }

    private void LoadUnitDisplayAtkType()
    {
        string xmlStr = Util.GetRecourceText("DisplayAttackType");
        Hashtable attackTypeHash = MiniJsonExtensions.hashtableFromJson(xmlStr);
        unitDisplayAtkTypeDic = new Dictionary<string, string>();
        foreach (DictionaryEntry entry in attackTypeHash)
        {
            string key = (string)entry.Key;
            string atkTypeStr = (string)entry.Value;
            // Keys are comma-separated unit codes that share one attack-type label.
            string[] unitCodeArr = key.Split(',');
            for (int i = 0; i < unitCodeArr.Length; ++i)
            {
                unitDisplayAtkTypeDic[unitCodeArr[i]] = atkTypeStr;
            }
        }
    }

    private void LoadHitRngScale()
    {
        // Clear lets a second call start from an empty table; the constructor is the only caller.
        guiHitRngScaleDic.Clear();
        string xmlStr = Util.GetRecourceText("GUIHitRngScale");
        Hashtable xmlHash = MiniJsonExtensions.hashtableFromJson(xmlStr);
        foreach (DictionaryEntry entry in xmlHash)
        {
            // Convert.ToSingle accepts either a number or a numeric string here, unlike the other
            // loaders, which require strings.
            guiHitRngScaleDic[entry.Key.ToString()] = System.Convert.ToSingle(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    //科技图标序号
    public int GetTechIconFrameIndex(TechnologyType _techType, string _unitCode)
    {
        int techValue = 0;
        techIconNameDic.TryGetValue(_techType, out techValue);
        // Only positive values are shifted, so an unlisted type and a type stored as 1 both return
        // 0.
        if (techValue > 0)
        {
            techValue--; // 在文件里，第一个科技序号是1，以方便UI上根据科技等级进行动态判断
        }
        return techValue;
    }

    public int GetUnitIconFrameIndex(string _unitCode)
    {
       int unitIconIndex = 0;
       unitIconFrameIndexDic.TryGetValue(_unitCode, out unitIconIndex);
       // Same shift as for technologies: a stored 5 returns 4, and a missing code returns 0.
       if (unitIconIndex > 0)
       {
           unitIconIndex--;
       }
       return unitIconIndex;
    }

    public List<string> GetUnitDisplayAttrList(string _unitCode)
    {
        // Looks up by short code, whereas icon indices use the full unit code.
        string shortCode = DataUtil.GetUnitShortCode(_unitCode);
        List<string> displayAttrList = null;
        unitDisplayAttrDic.TryGetValue(shortCode, out displayAttrList);
        // A miss sets the out value to null, so callers get a new empty list rather than null.
        if (displayAttrList == null)
        {
            displayAttrList = new List<string>();
        }

        return displayAttrList;
    }

    public string GetDisplayUnitAttackType(string _unitCode)
    {
        string shortCode = DataUtil.GetUnitShortCode(_unitCode);
        string typeDisplay = "None";
        // A miss sets typeDisplay to null, so it must be reset to "None" here.
        if (!unitDisplayAtkTypeDic.TryGetValue(shortCode, out typeDisplay))
        {
            typeDisplay = "None";
        }
        return typeDisplay;
    }

    public string GetAttrIconName(string _attrName)
    {
        string iconName = "HP";
        // ATKRNG maps to RNG, BLDCST to COST, and both WRN and WTCTIM map to TIME. Unknown names
        // fall back to "HP".
        switch (_attrName)
        {
            case "HP":
                iconName = "HP";
                break;
            case "ATK":
                iconName = "ATK";
                break;
            case "AVD":
                iconName = "AVD";
                break;
            case "CRI":
                iconName = "CRI";
                break;
            case "ARM":
                iconName = "ARM";
                break;
            case "ATKRNG":
                iconName = "RNG";
                break;
            case "WRN":
                iconName = "TIME";
                break;
            case "BLDCST":
                iconName = "COST";
                break;
            case "MDC":
                iconName = "MDC";
                break;
            case "SPD":
                iconName = "SPD";
                break;
            case "WTCTIM":
                iconName = "TIME";
                break;
        }
        return iconName;
    }

    public float GetHitRngScale(string _unitCode)
    {
        float scale = 1f;
        // A miss sets scale to 0, so it must be reset to 1. UnitAttrWrap.GetAttrValue multiplies
        // ATKRNG by this scale.
        if (!guiHitRngScaleDic.TryGetValue(_unitCode, out scale))
        {
            scale = 1f;
        }
        return scale;
    }
}
