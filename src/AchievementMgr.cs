/*
 * Loads achievement definitions from the AchievementData XML resource into a lazily created
 * singleton and keeps a progress record for each ID. Progress comes in through AddAchievementCount
 * or SetAchievementCount. Each compares the star tier (-1 to 2) before and after the change. When
 * the tier rises, it broadcasts RefreshAchieveNum, queues the ID in latestAchievements and reports
 * the tier through GPGSController. Records are saved and restored through
 * ExportAchievementRecDataToJson and ImportAchievementRec, and Reset clears them while keeping the
 * loaded definitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class AchievementMgr {

    private static AchievementMgr _inst = null;

    //<读取配置所需数据>
    Dictionary<string, Achievement> achConfigDataDic = new Dictionary<string, Achievement>();// key: achID
    //</读取配置所需数据>

    //<记录所需数据>
    Dictionary<string, AchievementRec> achRecordDic = new Dictionary<string, AchievementRec>();// key: achID
    /// <summary>
    /// IDs whose star tier rose since the last ClearLatestAchievements. An ID appears here at most
    /// once, so further tier gains for it do not call UnlockAchievement again until the list is
    /// cleared.
    /// </summary>
    List<string> latestAchievements = new List<string>();
    //</记录所需数据>

    //<用于gpgs解锁成就的数据>
    Dictionary<string, List<string>> idToIdUSA = new Dictionary<string, List<string>>() {
       { "stars",   new List<string>{ "<GPGS_USA_STARS_1>", "<GPGS_USA_STARS_2>", "<GPGS_USA_STARS_3>"} },
       { "level",   new List<string>{ "<GPGS_USA_LEVEL_1>", "<GPGS_USA_LEVEL_2>", "<GPGS_USA_LEVEL_3>"} },
       { "mission",   new List<string>{ "<GPGS_USA_MISSION_1>", "<GPGS_USA_MISSION_2>", "<GPGS_USA_MISSION_3>"} },
       { "win",   new List<string>{ "<GPGS_USA_WIN_1>", "<GPGS_USA_WIN_2>", "<GPGS_USA_WIN_3>"} },
       { "planes",   new List<string>{ "<GPGS_USA_PLANES_1>", "<GPGS_USA_PLANES_2>", "<GPGS_USA_PLANES_3>"} },
       { "tank",   new List<string>{ "<GPGS_USA_TANK_1>", "<GPGS_USA_TANK_2>", "<GPGS_USA_TANK_3>"} },
       { "tech",   new List<string>{ "<GPGS_USA_TECH_1>", "<GPGS_USA_TECH_2>", "<GPGS_USA_TECH_3>"} },
       { "amine",   new List<string>{ "<GPGS_USA_AMINE_1>", "<GPGS_USA_AMINE_2>", "<GPGS_USA_AMINE_3>"} },
       { "killer",   new List<string>{ "<GPGS_USA_KILLER_1>", "<GPGS_USA_KILLER_2>", "<GPGS_USA_KILLER_3>"} },
       { "atower",   new List<string>{ "<GPGS_USA_ATOWER_1>", "<GPGS_USA_ATOWER_2>", "<GPGS_USA_ATOWER_3>"} },
       { "atank",   new List<string>{ "<GPGS_USA_ATANK_1>", "<GPGS_USA_ATANK_2>", "<GPGS_USA_ATANK_3>"} },
       { "vsrating",   new List<string>{ "<GPGS_USA_VSRATING_1>", "<GPGS_USA_VSRATING_2>", "<GPGS_USA_VSRATING_3>"} },
    };

    /// <summary>
    /// Same layout as idToIdUSA, used for players whose country is DE.
    /// </summary>
    Dictionary<string, List<string>> idToIdDE = new Dictionary<string, List<string>>() {
       { "stars",   new List<string>{ "<GPGS_DE_STARS_1>", "<GPGS_DE_STARS_2>", "<GPGS_DE_STARS_3>"} },
       { "level",   new List<string>{ "<GPGS_DE_LEVEL_1>", "<GPGS_DE_LEVEL_2>", "<GPGS_DE_LEVEL_3>"} },
       { "mission",   new List<string>{ "<GPGS_DE_MISSION_1>", "<GPGS_DE_MISSION_2>", "<GPGS_DE_MISSION_3>"} },
       { "win",   new List<string>{ "<GPGS_DE_WIN_1>", "<GPGS_DE_WIN_2>", "<GPGS_DE_WIN_3>"} },
       { "planes",   new List<string>{ "<GPGS_DE_PLANES_1>", "<GPGS_DE_PLANES_2>", "<GPGS_DE_PLANES_3>"} },
       { "tank",   new List<string>{ "<GPGS_DE_TANK_1>", "<GPGS_DE_TANK_2>", "<GPGS_DE_TANK_3>"} },
       { "tech",   new List<string>{ "<GPGS_DE_TECH_1>", "<GPGS_DE_TECH_2>", "<GPGS_DE_TECH_3>"} },
       { "amine",   new List<string>{ "<GPGS_DE_AMINE_1>", "<GPGS_DE_AMINE_2>", "<GPGS_DE_AMINE_3>"} },
       { "killer",   new List<string>{ "<GPGS_DE_KILLER_1>", "<GPGS_DE_KILLER_2>", "<GPGS_DE_KILLER_3>"} },
       { "atower",   new List<string>{ "<GPGS_DE_ATOWER_1>", "<GPGS_DE_ATOWER_2>", "<GPGS_DE_ATOWER_3>"} },
       { "atank",   new List<string>{ "<GPGS_DE_ATANK_1>", "<GPGS_DE_ATANK_2>", "<GPGS_DE_ATANK_3>"} },
       { "vsrating",   new List<string>{ "<GPGS_DE_VSRATING_1>", "<GPGS_DE_VSRATING_2>", "<GPGS_DE_VSRATING_3>"} },
    };
    //</用于gpgs解锁成就的数据>

    //<成就可读属性>
    public List<string> LatestAchievements { get{ return latestAchievements; }}
    /// <summary>
    /// Exposes the live dictionary. Callers iterate it in its enumeration order, and
    /// AchievementSliderArea pairs its items with entries by that order.
    /// </summary>
    public Dictionary<string, Achievement> AchConfigDataDic { get { return achConfigDataDic; } }
    //</成就可读属性>

    private AchievementMgr() {
        LoadAchievementData();
    }

    public static AchievementMgr Inst {
        get {
            if(_inst == null) {
                _inst = new AchievementMgr();
            }
            return _inst;
        }
    }

    /// <summary>
    /// 读取成就表
    /// </summary>
    private void LoadAchievementData() {
        achConfigDataDic.Clear();
        achRecordDic.Clear();

        XmlDocument xmlDoc = new XmlDocument();

        string strXMLText = Util.GetRecourceText("AchievementData");
        xmlDoc.LoadXml(strXMLText);

        // The document's first child is taken as the root, and each of its children defines one
        // achievement.
        XmlNode root = xmlDoc.ChildNodes[0];
        foreach(XmlNode achNode in root.ChildNodes) {
            Achievement ach = new Achievement();

            string tempID = achNode.Attributes["id"].Value;
            // capacitys and rewards are comma lists, and only their first three values are read.
            // Fewer than three entries throws IndexOutOfRangeException, and a non-integer value
            // throws FormatException.
            string[] tempcapacitys = achNode.Attributes["capacitys"].Value.Split(',');
            string[] temprewards = achNode.Attributes["rewards"].Value.Split(',');
            for(int cii = 0; cii < 3; cii++) {
                ach.starCapacitys[cii] = int.Parse(tempcapacitys[cii]);
                ach.rewards[cii] = int.Parse(temprewards[cii]);
            }
            ach.name = achNode.Attributes["name"].Value;
            // descs is split the same way, and GainAchievementPanel indexes it by star tier.
            ach.descriptions = achNode.Attributes["descs"].Value.Split(',');

            // Add throws ArgumentException on a duplicate id, which stops the rest of the load.
            achConfigDataDic.Add(tempID, ach);
        }
    }

    //从c表获取成就
    public Achievement GetAchivementConfigData(string _achID) {
        Achievement _ach = null;
        // An unknown ID is logged and returns null.
        if(!achConfigDataDic.TryGetValue(_achID, out _ach)) {
            Debug.LogError(_achID + "  did not config !");
        }
        return _ach;
    }

    /// <summary>
    /// 获取Achievement记录（已获得多少，已领奖励多少）数据
    /// </summary>
    public AchievementRec GetAchievementRecord(string _achID) {
        AchievementRec _achRec = null;
        if (!achRecordDic.TryGetValue(_achID, out _achRec)) {
            // This default record is not stored, so changing it has no lasting effect. Only
            // AddAchievementCount, SetAchievementCount and ImportAchievementRec create stored
            // records.
            _achRec = new AchievementRec(0, 0);
        }
        return _achRec;
    }

    //根据当前达成次数，对应列表中获得的星星个数
    public int GetStarById(string _id) {
        Achievement ach = GetAchivementConfigData(_id);
        // An unconfigured ID returns 0, the same value as the first tier, not -1.
        if (ach == null) {
            return 0;
        }
        AchievementRec record = GetAchievementRecord(_id);
        int star = -1;
        // Each pass tests the next threshold and advances only if it is met, and a failed test
        // repeats the same way. Example: thresholds 10,50,100 with a count of 60 go from -1 to 0,
        // then to 1, then stay at 1 because 60 < 100.
        for (int i = 0; i < 3; i++) {
            if (record.currentNum >= ach.starCapacitys[star + 1]) {
                star++;
            }
        }
        return star;
    }

    //获取可领奖杯数
    public int GetUnRecievedAchievementNum() {
        int num = 0;
        foreach (KeyValuePair<string, Achievement> achConfigData in AchConfigDataDic) {
            Achievement ach = GetAchivementConfigData(achConfigData.Key);
            AchievementRec record = GetAchievementRecord(achConfigData.Key);
            // curReward counts the tiers already claimed, so it selects the next unclaimed tier's
            // threshold; the cap at 2 keeps the index in range. Example: curReward 1, thresholds
            // 10,50,100 and a count of 60 is counted because 60 >= 50. At curReward 3 the second
            // condition excludes the achievement.
            int number = record.curReward;
            number = number > 2 ? 2 : number;
            if (record.currentNum >= ach.starCapacitys[number] && record.curReward <= 2) {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// 当成就发生进步时，加达成次数
    /// </summary>
    public void AddAchievementCount(string id, int num) {
        // Unconfigured IDs are ignored. The tier is read before and after the change, so only a
        // tier rise broadcasts and unlocks.
        if (achConfigDataDic.ContainsKey(id)) {
            int star1 = GetStarById(id);
            AchievementRec myRec = null;
            if (achRecordDic.TryGetValue(id, out myRec)) {
                myRec.currentNum += num;
            }
            else {
                achRecordDic[id] = new AchievementRec(0, num);
            }
            int star2 = GetStarById(id);
            if (star2 > star1) {
                Messenger.Broadcast("RefreshAchieveNum");
                if (!latestAchievements.Contains(id)) {
                    latestAchievements.Add(id);
                    UnlockAchievement(id);
                }
            }
        }
    }

    /// <summary>
    /// Works like AddAchievementCount but overwrites the count. Lowering the count never
    /// broadcasts.
    /// </summary>
    public void SetAchievementCount(string id, int num) {
        if (achConfigDataDic.ContainsKey(id)) {
            int star1 = GetStarById(id);
            AchievementRec myRec = null;
            if (achRecordDic.TryGetValue(id, out myRec)) {
                myRec.currentNum = num;
            }
            else {
                achRecordDic[id] = new AchievementRec(0, num);
            }
            int star2 = GetStarById(id);
            if (star2 > star1) {
                Messenger.Broadcast("RefreshAchieveNum");
                if (!latestAchievements.Contains(id)) {
                    latestAchievements.Add(id);
                    UnlockAchievement(id);
                }
            }
        }
    }

    //获取达成情况
    public int GetAchievementCount(string _id) {
        // Returns 0 both for unconfigured IDs and for configured ones with no record.
        int _ret = 0;
        if (achConfigDataDic.ContainsKey(_id)) {
            AchievementRec record = null;
            if (achRecordDic.TryGetValue(_id, out record)) {
                _ret = record.currentNum;
            }
            else {
                _ret = 0;
            }
        }
        return _ret;
    }

    /// <summary>
    /// Stores n as the absolute claimed value, not as an increment. Does nothing while the ID has
    /// no stored record.
    /// </summary>
    public void OnGetReward(string id, int n) {
        if (achConfigDataDic.ContainsKey(id)) {
            AchievementRec myRec = null;
            if (achRecordDic.TryGetValue(id, out myRec)) {
                myRec.curReward = n;
            }
        }
    }

    //清空临时成就数据
    public void ClearLatestAchievements() {
        latestAchievements.Clear();
    }

    //导入存档（获取成就记录）
    public void ImportAchievementRec(string jsonRec) {
        if (jsonRec == null) {
            return;
        }
        Hashtable tables = new Hashtable();
        // A null result leaves the current records as they are.
        tables = MiniJsonExtensions.hashtableFromJson(jsonRec);

        if (tables == null) {//新账号
            return;
        }

        // Records are replaced as a whole. Each value is the string MyToString produced during
        // export, and the AchievementRec string constructor parses it back.
        achRecordDic.Clear();
        foreach (DictionaryEntry table in tables) {
            AchievementRec tempRec = new AchievementRec(table.Value.ToString());
            achRecordDic[table.Key.ToString()] = tempRec;
        }
    }

    //清空成就记录
    public void Reset() {
        // Only progress is cleared; definitions and latestAchievements stay.
        achRecordDic.Clear();
    }

    //导出存档（序列化）
    public string ExportAchievementRecDataToJson() {
        Dictionary<string, string> dicForJson = new Dictionary<string, string>();
        foreach (KeyValuePair<string, AchievementRec> rec in achRecordDic) {
            dicForJson.Add(rec.Key, rec.Value.MyToString());
        }
        return MiniJsonExtensions.toJson(dicForJson);
    }

    public void UnlockAchievement(string id) {
        string _type = PersistentDataHelper.GetValue("AccountType");
        // Anonymous accounts never report to the platform.
        if (_type == "Anonymous")
            return;
        // Only the current tier's ID is reported, so a count that jumps several tiers reports just
        // the highest one.
        int star = GetStarById(id);
        try {
            if (star != -1) {
                // Only USA and DE players on Android report. An ID missing from the table throws,
                // and the catch turns that into a logged error.
                if (Player.Instance.Country == Country.USA) {
                    if (Application.platform == RuntimePlatform.Android) {
                        GPGSController.inst.UnlockAchievement(idToIdUSA[id][star]);
                    }
                }
                else if (Player.Instance.Country == Country.DE) {
                    if (Application.platform == RuntimePlatform.Android) {
                        GPGSController.inst.UnlockAchievement(idToIdDE[id][star]);
                    }
                }
            }
        }
        catch {
            Debug.LogError("UnlockAchievement ERROR!!");
        }
       
    }
}
