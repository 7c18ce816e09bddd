/*
 * Holds mission relations loaded from the "MissionRelationData" resource: each mission's country,
 * city, area and prerequisite missions. It also keeps per-country lookups from city ID to mission
 * ID and a city-name table from the "CityName" resource. All lookups are static; the static
 * constructor creates the dictionaries and loads both resources once, and the Reload methods
 * rebuild them in place. GetMissionRelation searches the list by country and ID, while
 * GetMissionIDInCity and GetCityName index the dictionaries directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MissionRelation
{
    #region Members
    private string id;
    private Country country;
    private string area;
    private string cityID;
    private List<string> preMissions = new List<string>();
    /// <summary>
    /// Shared by all lookups and refilled in place by ReloadConfigData.
    /// </summary>
    private static List<MissionRelation> mrList;
    /// <summary>
    /// Maps city ID to mission ID for one country; a later mission in the same city overwrites an
    /// earlier one.
    /// </summary>
    private static Dictionary<string, string> cityToMissionDicUSA;
    private static Dictionary<string, string> cityToMissionDicDE;
    private static Dictionary<string, string> cityName;
    #endregion

    /// <summary>
    /// Keeps the passed list itself, so later changes to that list show through PreMissions.
    /// </summary>
    public MissionRelation(string _id, string _cityID, Country _country, string _area, List<string> _preMissions)
    {
        this.id = _id;
        this.cityID = _cityID;
        this.country = _country;
        this.area = _area;
        this.preMissions = _preMissions;
    }

    /// <summary>
    /// Copies the array into a new list, so the caller's array is not shared.
    /// </summary>
    public MissionRelation(string _id, string _cityID, Country _country, string _area, string[] _preMissions)
    {
        List<string> _list = new List<string>();
        for (int i = 0; i < _preMissions.Length; i++)
        {
            _list.Add(_preMissions[i]);
        }

        id = _id;
        country = _country;
        area = _area;
        preMissions = _list;
        this.cityID = _cityID;
    }

    #region Properties
    public string ID
    {
        get { return id; }
    }

    public Country Country
    {
        get { return country; }
    }

    public string Area
    {
        get { return area; }
    }

    public List<string> PreMissions
    {
        get { return preMissions; }
    }

    public string CityID
    {
        get { return cityID; }
    }
    #endregion

    public override string ToString()
    {
        string str = string.Empty;
        foreach (var perMission in preMissions)
        {
            // Joins prerequisites with '&', then drops the trailing one: 5 and 7 give "5&7", and
            // no prerequisites give an empty string.
            str += perMission + "&";
        }
        if (!string.IsNullOrEmpty(str))
            str = str.Remove(str.Length - 1);
        return ("id:" + id + " Country:" + country + " area:" + area + " PreMissions :" + str);
    }

    static MissionRelation()
    {
        // The dictionaries must exist before the reloads run, because both reloads start by
        // clearing them.
        cityToMissionDicUSA = new Dictionary<string, string>();
        cityToMissionDicDE = new Dictionary<string, string>();
        cityName = new Dictionary<string, string>();
        ReloadConfigData();
        ReloadCityName();
    }

    /// <summary>
    /// 根据国家和关联ID获取对应的任务关联
    /// </summary>
    public static MissionRelation GetMissionRelation(Country _country, string _id)
    {
        MissionRelation _missionRelation = null;
        // Linear search that returns the first match on both ID and country, or null when none
        // matches.
        for (int i = 0; i < mrList.Count; i++)
        {
            if (mrList[i].ID == _id && mrList[i].Country == _country)
            {
                _missionRelation = mrList[i];
                break;
            }
        }
        return _missionRelation;
    }

    /// <summary>
    /// 重新加载配置信息
    /// </summary>
    public static void ReloadConfigData()
    {
        cityToMissionDicDE.Clear();
        cityToMissionDicUSA.Clear();

        // Keys are "<country code>_<mission ID>" and values are "<city
        // ID>,<area>[,<pre>&<pre>...]". Example: key "A_12" with value "c3,north,5&7" yields
        // mission 12 in USA, city c3, area north, with prerequisites 5 and 7, and maps c3 to 12 in
        // the USA table.
        string _missionRelationData = Util.GetRecourceText("MissionRelationData");
        if (mrList != null)
        {
            mrList.Clear();
        }
        else
        {
            mrList = new List<MissionRelation>();
        }

        Hashtable _missionData = MiniJsonExtensions.hashtableFromJson(_missionRelationData);

        foreach (DictionaryEntry _entry in _missionData)
        {
            string _missionKey = _entry.Key.ToString();
            // Only the first two underscore parts are used; a key without an underscore makes the
            // index below throw.
            string[] _keys = _missionKey.Split('_');
            string _countryCode = _keys[0];
            string _missionID = _keys[1];
            string _cityID = string.Empty;

            Country _country = Country.NONE;
            Dictionary<string, string> _cityIdToMissionIDDic = null;
            switch (_countryCode)
            {
                case "A":
                    _country = Country.USA;
                    _cityIdToMissionIDDic = cityToMissionDicUSA;
                    break;
                case "G":
                    _country = Country.DE;
                    _cityIdToMissionIDDic = cityToMissionDicDE;
                    break;
                // Unknown country codes are logged and the entry is skipped.
                default:
                    _country = Country.NONE;
                    Debug.LogError("Country code :" + _countryCode + "  is invalid!");
                    break;
            }

            if (_country == Country.NONE)
                continue;

            string[] _missionValues = _entry.Value.ToString().Split(',');
            _cityID = _missionValues[0];
            // A value with fewer than two comma parts makes this index throw.
            string _area = _missionValues[1];
            var _temp = new List<string>();
            if (_missionValues.Length > 2)
            {
                string[] _premissions = _missionValues[2].Split('&');
                for (int j = 0; j < _premissions.Length; j++)
                {
                    // Empty segments are dropped, so "5&&7" still gives 5 and 7.
                    if (!string.IsNullOrEmpty(_premissions[j]))
                        _temp.Add(_premissions[j]);
                }
            }

            MissionRelation _mr = new MissionRelation(_missionID, _cityID, _country, _area, _temp);
            mrList.Add(_mr);

            if (_cityIdToMissionIDDic != null)
            {
                _cityIdToMissionIDDic[_cityID] = _missionID;
            }
        }
    }

    public static void ReloadCityName()
    {
        LoadDataToDic("CityName", cityName);
    }

    private static void LoadDataToDic(string _filePath, Dictionary<string, string> _dic)
    {
        _dic.Clear();
        string _commonData = Util.GetRecourceText(_filePath);
        Hashtable _table = MiniJsonExtensions.hashtableFromJson(_commonData);
        foreach (DictionaryEntry _entry in _table)
        {
            // Values are stored as text; a repeated key keeps the last value.
            _dic[_entry.Key.ToString()] = _entry.Value.ToString();
        }
    }

    /// <summary>
    /// 根据城市ID和国家获取对应的任务ID
    /// </summary>
    public static string GetMissionIDInCity(string _cityID, Country _country)
    {
        Dictionary<string, string> _dic = null;
        // Any country other than DE falls back to the USA table, including NONE.
        if (_country == Country.DE)
        {
            _dic = cityToMissionDicDE;
        }
        else
        {
            _dic = cityToMissionDicUSA;
        }
        // Throws KeyNotFoundException for a city not in the table.
        return _dic[_cityID];
    }

    public static string GetCityName(string _cityID)
    {
        return cityName[_cityID];
    }

    public static string GetSpecialMissionName(MissionType _type)
    {
        string str = string.Empty;
        switch (_type)
        {
            case MissionType.Endless:
                str = "Endless Challenge";
                break;
            case MissionType.ResourceLimit:
                str = "Last Man Standing";
                break;
            case MissionType.TimeLimit:
                str = "Storm Strike";
                break;
            // Types other than the three special ones return their enum name and log an error.
            default:
                str = _type.ToString();
                Debug.LogError("_type not special");
                break;
        }
        return str;
    }
}
