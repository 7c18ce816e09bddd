/*
 * Keeps a single lazily created manager that loads per-country mission subtask definitions from
 * XML resources, tracks which mission is selected, and holds a progress record per mission id. The
 * constructor loads subtask data and the stored selection; records arrive later through
 * ImportMissionResultData or DefaultInit and leave through ExportMissionResultData as JSON. After
 * a fight, CalcMissionResult routes to a win or loss path that compares fight totals against the
 * mission's subtasks, fills the result lists that callers read, and updates best values, state,
 * win count and challenge level. Star totals are then derived from records and subtask data and
 * pushed to achievements.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

/// <summary>
/// Manage the mission gameplay
/// </summary>
public class MissionManager
{
    /// <summary>
    /// Upper bound for a challenge mission's level: GetLimitTime and GetLimitResource clamp to
    /// 0..5, and a challenge win stops raising the level once it reaches this value.
    /// </summary>
    public const int MAX_MISSION_LEVEL = 5;
    //constant mission ids
    public const string NONE_MISSION = "";
    /// <summary>
    /// Fallback selection when no mission id is stored, or when the selected mission is not
    /// selectable after an import; DefaultInit also opens this id.
    /// </summary>
    public const string FIRST_MISSION = "1";

    /// <summary>
    /// The mode ids below are matched exactly by GetMissionType and MissionMappingLevel, but by
    /// substring in IsNormalMission, so a level-suffixed id such as "tLimit_2" is still excluded
    /// from stars.
    /// </summary>
    public const string TUTORIAL = "tutorial";
    public const string ENDLESS = "endless";

    /// <summary>
    /// Challenge subtask data is stored under this base id plus a level suffix, built by
    /// GetExtraMissionID, for example "rLimit_3".
    /// </summary>
    public const string RESOURCE_LIMIT = "rLimit";
    public const string TIME_LIMIT = "tLimit";

    public const string ONLINE = "online";

    //hold records for all missions in memory
    private Dictionary<string, MissionRecord> missionRecord;

    //hold missions addtional data. mission addtional data consists of subtask
    private Dictionary<string, MissionAdditionData> missionAdditionData_USA;

    /// <summary>
    /// The two country dictionaries start with the same objects from the shared file; each
    /// country's special file then replaces entries with matching ids for that country only.
    /// GetMissionAdditionDataDic picks between them.
    /// </summary>
    private Dictionary<string, MissionAdditionData> missionAdditionData_DE;

    /// <summary>
    /// Per-subtask outcome of the last fight for the local player, rebuilt by CalcMissionResult.
    /// </summary>
    private List<MissionEndSubResult> curResultList;

    /// <summary>
    /// Opponent's satisfied subtasks, filled only when an online fight is lost or interrupted.
    /// </summary>
    private List<MissionEndSubResult> curOppositeResultList;

    //the selected mission id
    private string curMission;

    /// <summary>
    /// Previous selection, restored by BackToLastMission.
    /// </summary>
    private string lastMission;

    /// <summary>
    /// Set only when a challenge win raises the level; reset by ClearSubmissionResult.
    /// </summary>
    private bool isMissionLevelUp;

    //mission type
    private MissionType curMissionType;

    /// <summary>
    /// Ids flagged through AddTimeLockedMission; duplicates are not added, and the list is not part
    /// of the exported record data.
    /// </summary>
    private List<string> timeLockedMission = new List<string>();

    //current mission id
    public string CurMission
    {
        get { return curMission; }
    }

    //current mission type
    public MissionType CurMissionType
    {
        get { return curMissionType; }
    }

	public Dictionary<string, MissionRecord> MissionRecordDic
	{
		get { return missionRecord; }
	}

    public bool IsMissionLevelUp
    {
        get { return isMissionLevelUp; }
    }

    private static MissionManager _inst;

    /// <summary>
    /// The first access runs the private constructor, so it reads the XML resources and the stored
    /// selection at that moment.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (_inst != null)
            {
                return _inst;
            }

            _inst = new MissionManager();

            return _inst;
        }
    }

    /// <summary>
    /// The collections must exist before loading, because LoadMissionAdditionData fills them. The
    /// record dictionary stays empty until ImportMissionResultData or DefaultInit runs.
    /// </summary>
    private MissionManager()
    {
        missionRecord = new Dictionary<string, MissionRecord>();
        missionAdditionData_USA = new Dictionary<string, MissionAdditionData>();
        missionAdditionData_DE = new Dictionary<string, MissionAdditionData>();
        curResultList = new List<MissionEndSubResult>();
        curOppositeResultList = new List<MissionEndSubResult>();

        //mission addtional data is the subtask of mission
        LoadMissionAdditionData();

        //read persistent data
        ReadRecordMission();
    }

    public void Awake() 
    {
 
    }

    public List<MissionEndSubResult> CurResultList
    {
        get { return curResultList; }
        set { curResultList = value; }
    }

    public List<MissionEndSubResult> CurOppositeResultList
    {
        get { return curOppositeResultList; }
    }

    /// <summary>
    /// read current mission id
    /// </summary>
    private void ReadRecordMission()
    {
        // A null or empty stored value falls back to FIRST_MISSION inside SetCurMission.
        string missionID = PersistentDataHelper.GetValue("SelectedMission");
        SetCurMission(missionID);
    }

    /// <summary>
    /// Updates the selection in memory only and does not write it to persistent data. On the first
    /// call curMission is still null, so lastMission takes the new id too, and BackToLastMission
    /// then keeps the same mission. Example: current "3", new "tLimit" gives last "3", current
    /// "tLimit", type TimeLimit.
    /// </summary>
    private void SetCurMission(string _curMission)
    {
        if (string.IsNullOrEmpty(_curMission))
        {
            _curMission = FIRST_MISSION;
        }

        if (curMission == null)
        {
            lastMission = _curMission;
        }
        else
        {
            lastMission = curMission;
        }

        curMission = _curMission;
        curMissionType = GetMissionType(curMission);
    }

    /// <summary>
    /// Because SetCurMission stores the mission being left as lastMission, two calls in a row
    /// switch back and forth between the two ids.
    /// </summary>
    public void BackToLastMission()
    {
        SetCurMission(lastMission);
    }

    public void ClearSelectedMissionRecord()
    {
        PersistentDataHelper.Remove("SelectedMission");
    }

    /// <summary>
    /// load mission subtask data
    /// </summary>
    private void LoadMissionAdditionData()
    {
        // The order matters: the shared file fills both countries first, and the special files are
        // parsed afterwards so their entries overwrite shared entries with the same mission id.
        missionAdditionData_USA.Clear();
        missionAdditionData_DE.Clear();

        string content = Util.GetRecourceText("MissionAdditionData");
        ParseMissionAdditionData(content, missionAdditionData_USA, missionAdditionData_DE);

        string content2 = Util.GetRecourceText("MissionAdditionData_Special_USA");
        ParseMissionAdditionData(content2, missionAdditionData_USA);

        content2 = Util.GetRecourceText("MissionAdditionData_Special_DE");
        ParseMissionAdditionData(content2, missionAdditionData_DE);
    }

    /// <summary>
    /// Expects a root element whose child nodes are missions carrying a missionID attribute, and
    /// whose grandchildren are subtasks carrying type, value, cmdExp and silver attributes. A
    /// missing attribute throws a NullReferenceException and a non-integer value makes int.Parse
    /// throw. A later mission with an id already present replaces the earlier one.
    /// </summary>
    private void ParseMissionAdditionData(string _textContent, 
        Dictionary<string,MissionAdditionData> _dic1 = null, Dictionary<string, MissionAdditionData> _dic2 = null, Dictionary<string, MissionAdditionData> _dic3 = null) 
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(_textContent);

        // The document's first child is used as the root, so the text has to start with the root
        // element. Every child node under it, comments included, is read as a mission.
        XmlNode rootNode = xmlDocument.ChildNodes[0];

        foreach (XmlNode node in rootNode.ChildNodes)
        {
            MissionAdditionData missionData = new MissionAdditionData();
            missionData.id = node.Attributes["missionID"].Value;
            // The array is sized to the child count, and the loop fills each index in XML order;
            // later code treats index 0 as the limit value for challenge levels.
            missionData.missionSubtask = new MissionSubtask[node.ChildNodes.Count];
            
            if (node.ChildNodes != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    XmlNode subTaskNode = node.ChildNodes[i];
                    MissionSubtask missionSubtask = new MissionSubtask();
                    // An unrecognised type string leaves subtaskType at the enum's default value,
                    // but the numeric attributes are still parsed.
                    switch (subTaskNode.Attributes["type"].Value)
                    {
                        case "WinMission":
                            missionSubtask.subtaskType = SubtaskType.WinMission;
                            break;
                        case "TimeLimit":
                            missionSubtask.subtaskType = SubtaskType.TimeLimit;
                            break;
                        case "LostNumber":
                            missionSubtask.subtaskType = SubtaskType.LostNumber;
                            break;
                        case "KillNumber":
                            missionSubtask.subtaskType = SubtaskType.KillNumber;
                            break;
                        case "ReourceLimit":
                            missionSubtask.subtaskType = SubtaskType.ResourceLimit;
                            break;
                        case "AchieveWave":
                            missionSubtask.subtaskType = SubtaskType.AchieveWave;
                            break;
                        default:
                            break;
                    }

                    missionSubtask._value =int.Parse(subTaskNode.Attributes["value"].Value);
                    missionSubtask._cmdExp = int.Parse(subTaskNode.Attributes["cmdExp"].Value);
                    missionSubtask._silver = int.Parse(subTaskNode.Attributes["silver"].Value);

                    missionData.missionSubtask[i] = missionSubtask;
                }
            }

            // The same MissionAdditionData object goes into every dictionary passed, so shared
            // entries are one object for both countries.
            if (_dic1 != null) 
            {
                _dic1[missionData.id] = missionData;
            }

            if (_dic2 != null) 
            {
                _dic2[missionData.id] = missionData;
            }

            if (_dic3 != null) 
            {
                _dic3[missionData.id] = missionData;
            }
        }
    }

    /// <summary>
    /// Fetch mission subtask data by mission id
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public MissionAdditionData GetMissionAdditionData(string _id)
    {
        // Returns null and logs an error when the id has no entry for the player's country.
        Dictionary<string, MissionAdditionData> missionAdditionData = GetMissionAdditionDataDic();

        MissionAdditionData missionData = null;
        if (!missionAdditionData.TryGetValue(_id, out missionData))
        {
            Debug.LogError("Please config MissionAdditionData " + _id);
        }

        return missionData;
    }

    /// <summary>
    /// The three challenge base ids are accepted without a lookup because their data exists only
    /// under level-suffixed ids. Any other id, including tutorial and online, must have an entry in
    /// the current country's dictionary.
    /// </summary>
    public bool IsValidMissionID(string _missionID) 
    {
        if (_missionID == MissionManager.ENDLESS || _missionID == MissionManager.TIME_LIMIT || _missionID == MissionManager.RESOURCE_LIMIT)
        {
            return true;
        }

        Dictionary<string, MissionAdditionData> missionAdditionData = GetMissionAdditionDataDic();

        return missionAdditionData.ContainsKey(_missionID);
    }

    /// <summary>
    /// A country other than USA or DE logs an error and falls back to the USA data.
    /// </summary>
    private Dictionary<string, MissionAdditionData> GetMissionAdditionDataDic() 
    {
        Dictionary<string, MissionAdditionData> missionAdditionData = null;
        Country country = GlobalStateKeeper.Instance.PlayerCountry;
        switch (country)
        {
            case Country.USA:
                missionAdditionData = missionAdditionData_USA;
                break;
            case Country.DE:
                missionAdditionData = missionAdditionData_DE;
                break;
            default:
                Debug.LogError(country + "      did not config MissionAdditionData");
                missionAdditionData = missionAdditionData_USA;
                break;
        }

        return missionAdditionData;
    }

    /// <summary>
    /// all mission share the gameplay "Mission" level
    /// this function is to seperate the different gameplay by mission id
    /// map the normal mission to "Mission" level 
    /// map each challenging mission to different level
    /// </summary>
    /// <param name="_missionID"></param>
    /// <returns></returns>
    public static string MissionMappingLevel(string _missionID)
    {
        // Ids that are not one of the special modes pass through unchanged, so normal mission "7"
        // maps to level "7", and ENDLESS maps to itself.
        string missionLevel = _missionID;

        switch (_missionID)
        {
            case MissionManager.ENDLESS:
                missionLevel = MissionManager.ENDLESS;
                break;
            case MissionManager.RESOURCE_LIMIT:
                missionLevel = "resouceLimit";
                break;
            case MissionManager.TIME_LIMIT:
                missionLevel = "timeLimit";
                break;
            case MissionManager.TUTORIAL:
                missionLevel = "Tutorial";
                break;
            case MissionManager.ONLINE:
                missionLevel = "NetLevel01";
                break;
            default:
                missionLevel = _missionID;
                break;
        }

        return missionLevel;
    }

    /// <summary>
    /// mission id to mission type
    /// only used for the three special mission
    /// </summary>
    /// <param name="_missionID"></param>
    /// <returns></returns>
    public static MissionType GetMissionType(string _missionID)
    {
        // The match is exact, so a level-suffixed id such as "tLimit_2" and any numbered mission
        // both come back as Normal.
        MissionType missionType = MissionType.Normal;

        switch (_missionID)
        {
            case MissionManager.ENDLESS:
                missionType = MissionType.Endless;
                break;
            case MissionManager.RESOURCE_LIMIT:
                missionType = MissionType.ResourceLimit;
                break;
            case MissionManager.TIME_LIMIT:
                missionType = MissionType.TimeLimit;
                break;
            case MissionManager.TUTORIAL:
                missionType = MissionType.Tutorial;
                break;
            case MissionManager.ONLINE:
                missionType = MissionType.Online;
                break;
            default:
                missionType = MissionType.Normal;
                break;
        }

        return missionType;
    }

    /// <summary>
    /// each level of TimeLimit Challenge will be limited with different time
    /// </summary>
    /// <param name="_missionLevel"></param>
    /// <returns></returns>
    public static int GetLimitTime(int _missionLevel)
    {
        // Example: level 7 is clamped to 5, giving id "tLimit_5", and the limit is that entry's
        // first subtask value. Level 0 stays 0 and looks up "tLimit_0".
        if (_missionLevel < 0) _missionLevel = 0;

        if (_missionLevel > MAX_MISSION_LEVEL) _missionLevel = MAX_MISSION_LEVEL;

        string missionID = GetExtraMissionID(MissionManager.TIME_LIMIT, _missionLevel);

        MissionAdditionData missionData = MissionManager.Instance.GetMissionAdditionData(missionID);

        return missionData.missionSubtask[0]._value;
    }

    /// <summary>
    /// each level of ResourceLimit will be limited with different resources
    /// </summary>
    /// <param name="_missionLevel"></param>
    /// <returns></returns>
    public static int GetLimitResource(int _missionLevel)
    {
        // Same clamping and lookup as GetLimitTime, using the resource challenge id, for example
        // level 2 gives "rLimit_2".
        if (_missionLevel < 0) _missionLevel = 0;

        if (_missionLevel > MAX_MISSION_LEVEL) _missionLevel = MAX_MISSION_LEVEL;

        string missionID = GetExtraMissionID(MissionManager.RESOURCE_LIMIT, _missionLevel);

        MissionAdditionData missionData = MissionManager.Instance.GetMissionAdditionData(missionID);

        return missionData.missionSubtask[0]._value;
    }

    public static string GetExtraMissionID(string _missionID, int _missionLevel)
    {
        // Example: ("tLimit", 3) gives "tLimit_3".
        return _missionID + "_" + _missionLevel;
    }

    /// <summary>
    /// import the player's mission record data from json
    /// </summary>
    /// <param name="_data"></param>
    public void ImportMissionResultData(string _data)
    {
        // Records are discarded before parsing, so the import replaces all progress. A null or
        // empty table falls back to DefaultInit; top-level entries whose value is not a nested
        // table are skipped.
        missionRecord.Clear();

        Hashtable missionResultData = MiniJsonExtensions.hashtableFromJson(_data);

        if (missionResultData == null || missionResultData.Count == 0)
        {
            DefaultInit();
        }
        else
        {
            foreach (DictionaryEntry entry in missionResultData)
            {
                if (entry.Value is Hashtable)
                {
                    string missionID = entry.Key.ToString();
                    MissionRecord record = new MissionRecord(missionID, entry.Value as Hashtable);
                    missionRecord[missionID] = record;
                }
            }
        }

        // Listeners are told after the records are rebuilt, before the selection check below.
        Messenger.Broadcast("UpdateMissionRecordData");

        // The check goes through GetMissionRecord, so it inserts an empty record for the current
        // mission if it had none.
        if (!IsMissionOpenOrComplated(curMission)) 
        {
            SetCurMission(FIRST_MISSION);
        }
    }

    /// <summary>
    /// Export mission record data
    /// </summary>
    /// <returns></returns>
    public string ExportMissionResultData() 
    {
        // Exports every record in memory, including empty ones inserted by lookups through
        // GetMissionRecord.
        Hashtable hashTable = new Hashtable();
        foreach (MissionRecord record in missionRecord.Values)
        {
            hashTable.Add(record.GetMissionID(), record.ToHashTable());
        }

        return MiniJsonExtensions.toJson(hashTable);
    }

    /// <summary>
    /// Default value of each mission
    /// </summary>
    public void DefaultInit() 
    {
        // Leaves only mission "1", marked Open; every other id gets a fresh record on first
        // lookup.
        missionRecord.Clear();

        MissionRecord missionRecord1 = new MissionRecord(FIRST_MISSION);
        missionRecord1.SetMissionState(MissionStateType.Open);

        missionRecord[missionRecord1.GetMissionID()] = missionRecord1;
    }

    /// <summary>
    /// Never returns null: a missing id gets a new record that is inserted, so plain reads grow the
    /// dictionary and the new record is exported later.
    /// </summary>
    public MissionRecord GetMissionRecord(string _id)
    {
        MissionRecord record = null;
       
        if (!missionRecord.TryGetValue(_id, out record)) 
        {
            record = new MissionRecord(_id);

            missionRecord[record.GetMissionID()] = record;
        }

        return record;
    }

    /// <summary>
    /// to check if mission can be selected
    /// </summary>
    /// <param name="_missionID"></param>
    /// <returns></returns>
    public bool IsMissionOpenOrComplated(string _missionID) 
    {
        // Any state other than Close counts as selectable. A closed mission counts only when a
        // relation exists for the player's country and every listed pre-mission is Completed; an
        // empty pre-mission list therefore passes, and no relation fails. The record's stored
        // state is not changed, and each pre-mission lookup may insert a record.
        bool missionOpen = false;

        MissionRecord record = GetMissionRecord(_missionID);

        if (record.GetMissionState() == MissionStateType.Close)
        {
            //search relation info
            MissionRelation relation = MissionRelation.GetMissionRelation(GlobalStateKeeper.Instance.PlayerCountry,_missionID);

            bool allPreMissionsCompleted = true;
            if (relation != null) 
            {
                //check pre missions state
                foreach (string preMissionID in relation.PreMissions)
                {
                    MissionRecord preRecord = GetMissionRecord(preMissionID);

                    if (preRecord.GetMissionState() != MissionStateType.Completed)
                    {
                        allPreMissionsCompleted = false;
                        break;
                    }
                }
            }
            else 
            {
                //EndlessMission and tutorial have no relation
                allPreMissionsCompleted = false;
            }

            if (allPreMissionsCompleted)
            {
                missionOpen = true;
            }

            return missionOpen;
        }

        missionOpen = true;

        return missionOpen;
    }

    /// <summary>
    /// Picks the highest numeric id among records that are not Close and whose type is Normal. Ids
    /// that do not parse as integers, such as "rLimit_2", are skipped. Example: "1" Completed, "4"
    /// Open, "tLimit" Open gives "4"; with no match the result stays "1".
    /// </summary>
    public string FindLastOpenNormalMission()
    {
        string lastOpenMissionID = FIRST_MISSION;
        int lastOpenTableIndex = 1;

        foreach (MissionRecord record in missionRecord.Values)
        {
            if (record.GetMissionState() != MissionStateType.Close)
            {
                string missionID = record.GetMissionID();
                if (GetMissionType(missionID) == MissionType.Normal)
                {
                    int missionIDIndex = 0;
                    if (int.TryParse(missionID, out missionIDIndex))
                    {
                        if (missionIDIndex > lastOpenTableIndex)
                        {
                            lastOpenTableIndex = missionIDIndex;
                            lastOpenMissionID = missionID;
                        }
                    }
                }
            }
        }

        return lastOpenMissionID;
    }

    /// <summary>
    /// Stars are the number of the mission's subtasks whose recorded best value meets the limit;
    /// with no subtask data the result is 0 after the lookup logs an error.
    /// </summary>
    private int GetRecordStar(MissionRecord _record)
    {
        int _star = 0;

        MissionAdditionData missionData = GetMissionAdditionData(_record.GetMissionID());

        if (missionData != null && missionData.missionSubtask != null)
        {
            _star = _record.GetComplatedSubtaskNum(missionData);
        }

        return _star;
    }

    /// <summary>
    /// Counts normal missions that have exactly three stars.
    /// </summary>
    private int Get3StarMissionNum() 
    {
        int num = 0;
        foreach (MissionRecord record in missionRecord.Values)
        {
            if (!IsNormalMission(record.GetMissionID()))
            {
                continue;
            }

            if (GetRecordStar(record) == 3)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Calculate the number of obtained stars
    /// </summary>
    /// <returns></returns>
    public int GetTotalStarOfAllMission()
    {
        // Records inserted only by lookups have no values, so they add 0 stars.
        int totalStar = 0;

        foreach (MissionRecord record in missionRecord.Values)
        {
            if (!IsNormalMission(record.GetMissionID()))
            {
                continue;
            }

            totalStar += GetRecordStar(record);
        }

        return totalStar;
    }

    /// <summary>
    /// only normal mission has stars
    /// </summary>
    /// <param name="_missionID"></param>
    /// <returns></returns>
    private bool IsNormalMission(string _missionID) 
    {
        // The match is by substring, so any id containing a mode id, such as "rLimit_4", is
        // excluded; null or empty is also excluded.
        if (string.IsNullOrEmpty(_missionID)) 
        {
            return false;
        }

        if (_missionID.Contains(ONLINE) || _missionID.Contains(TIME_LIMIT) || _missionID.Contains(RESOURCE_LIMIT) ||
            _missionID.Contains(ENDLESS) || _missionID.Contains(TUTORIAL)) 
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// choose the mission you want to play
    /// </summary>
    /// <param name="_missionID"></param>
    public void SelectedMission(string _missionID)
    {
        // The broadcast follows the update, so listeners already see the new CurMission and
        // CurMissionType.
        SetCurMission(_missionID);
        Messenger<string>.Broadcast("MissionSelected", _missionID);
    }

    public void TestSelectMission(string _missionID)
    {
        // Assigns directly, so an empty id is kept as it is, with no fallback to FIRST_MISSION,
        // and lastMission is left unchanged.
        curMission = _missionID;
        curMissionType = GetMissionType(_missionID);
    }

    public void AddTimeLockedMission(string _missionID) 
    {
        if (!timeLockedMission.Contains(_missionID))
        {
            timeLockedMission.Add(_missionID);
        }
    }

    public void RemoveTimeLockedMission(string _missionID) 
    {
        timeLockedMission.Remove(_missionID);
    }

    public bool IsTimeLocked(string _missionID) 
    {
        return timeLockedMission.Contains(_missionID);
    }

    /// <summary>
    /// Must run before a new result calculation because several result builders append to these
    /// lists without clearing them.
    /// </summary>
    public void ClearSubmissionResult() 
    {
        curResultList.Clear();
        curOppositeResultList.Clear();
        isMissionLevelUp = false;
    }

    /// <summary>
    /// calculte the reward according to mission subtask
    /// </summary>
    /// <param name="_result"></param>
    public void CalcMissionResult(FightResult _result)
    {
        // Online: Win goes to the local win path, and both Lose and Interrupt go to the online
        // loss path; any other result leaves the lists empty. Offline: every result other than Win
        // goes to the loss path.
        ClearSubmissionResult();

        bool isOnline = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);

        if (isOnline) 
        {
            if (_result == FightResult.Win)
            {
                WinMissionOnline();
            }
            else if (_result == FightResult.Lose)
            {
                LostMissionOnline();
            }
            else if (_result == FightResult.Interrupt)
            {
                LostMissionOnline();
            }
        }
        else
        {
            if (_result == FightResult.Win)
            {
                WinMissionOffline();
            }
            else
            {
                LostMissionOffline();
            }
        }
    }

    /// <summary>
    /// Scores an offline win according to the current mission's type. Tutorial, Online and any
    /// other type fall through to default, leaving the result list empty and records unchanged.
    /// </summary>
    private void WinMissionOffline()
    { 
        //current mission record
        MissionRecord record = GetMissionRecord(CurMission);

        //current mission subtask data
        MissionAdditionData missionData = GetMissionAdditionData(CurMission);

        switch (CurMissionType)
        { 
            case MissionType.Normal:
                // The analytics event is sent only on the first completion of a normal mission,
                // because the check runs before LocalWinSutask marks it Completed.
                if (record.GetMissionState() != MissionStateType.Completed)
                {
                    Analytics._inst.SendEvent_LastCompleteMission(CurMission);
                }
                LocalWinSutask(record, missionData);
                break;
            case MissionType.ResourceLimit:
            case MissionType.TimeLimit:
                // For challenges the base record holds the level, while the results and best
                // values go to the level-specific record and data, for example "tLimit_2".
                int missionLevel = record.GetMissionLevel();

                string missionid = GetExtraMissionID(CurMission, missionLevel);

                MissionRecord newRecord = GetMissionRecord(missionid);

                MissionAdditionData newMissionData = GetMissionAdditionData(missionid);



                LocalWinSutask(newRecord, newMissionData);

                // Example: at level 2 with all three subtasks of "tLimit_2" completed, the level
                // becomes 3 and the flag is set. At level 5 the level stays 5, the flag stays
                // false, and SetMissionLevel still runs.
                if (newRecord.GetComplatedSubtaskNum(newMissionData) >= 3)
                {
                    if (missionLevel < MissionManager.MAX_MISSION_LEVEL)
                    {
                        missionLevel += 1;
                        isMissionLevelUp = true;
                    }

                    //update mission level
                    record.SetMissionLevel(missionLevel);
                }
                // The base record counts challenge wins; the level record already got its own win
                // from LocalWinSutask.
                record.IncreaseWinTimes();
                break;
            case MissionType.Endless:
                LocalWinSutask(record, missionData);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A loss never changes mission state or win count. Challenge types switch to the
    /// level-specific record and data first; endless still scores the waves reached, and every
    /// other type lists all subtasks as not completed.
    /// </summary>
    private void LostMissionOffline()
    {
        MissionRecord record = GetMissionRecord(CurMission);

        MissionAdditionData missionData = GetMissionAdditionData(CurMission);

        switch (CurMissionType)
        {
            case MissionType.ResourceLimit:
            case MissionType.TimeLimit:
                int missionLevel = record.GetMissionLevel();

                string missionid = GetExtraMissionID(CurMission, missionLevel);

                record = GetMissionRecord(missionid);
                missionData = GetMissionAdditionData(missionid);
                break;
        }

        if (CurMissionType == MissionType.Endless)
        {
            AnalyzeEndlessSubtask(record, missionData);
        }
        else
        {
            NoneComplatedSubTask(missionData);
        }
    }

    /// <summary>
    /// Online wins are scored against the shared "online" record and data.
    /// </summary>
    private void WinMissionOnline()
    {
        MissionRecord record = GetMissionRecord(ONLINE);

        //2P online model, since 1P play against 2P, the subtask are all perspective of 1P
        MissionAdditionData missionData = GetMissionAdditionData(ONLINE);

        LocalWinSutask(record, missionData);
    }

    /// <summary>
    /// The opponent's satisfied subtasks come from the swapped counts, and the local list shows
    /// every subtask as not completed.
    /// </summary>
    private void LostMissionOnline()
    {
        MissionRecord record = GetMissionRecord(ONLINE);

        MissionAdditionData missionData = GetMissionAdditionData(ONLINE);

        RemoteWinSutask(record, missionData);

        NoneComplatedSubTask(missionData);
    }

    /// <summary>
    /// Appends one entry per subtask without clearing, relying on ClearSubmissionResult having
    /// emptied the list first.
    /// </summary>
    private void NoneComplatedSubTask(MissionAdditionData _additionData) 
    {
        foreach (MissionSubtask task in _additionData.missionSubtask)
        {
            MissionEndSubResult subResult = new MissionEndSubResult();
            subResult.subtask = task;
            subResult.isCompleted = false;
            subResult.isNew = false;
            curResultList.Add(subResult);
        }
    }

    /// <summary>
    /// A subtask counts when the wave reached is at least its value. Example: wave 12 against
    /// values 5, 10 and 15 completes the first two. isNew is worked out before the record update at
    /// the end, so it is true only if the old best did not already meet the value.
    /// </summary>
    private void AnalyzeEndlessSubtask(MissionRecord _missionRecord, MissionAdditionData _additionData) 
    {
        curResultList.Clear();
        int finalWaveIndex = AI_Endless.WAVEINDEX;
        foreach (MissionSubtask task in _additionData.missionSubtask)
        {
            MissionEndSubResult subResult = new MissionEndSubResult();
            subResult.subtask = task;
            subResult.isCompleted = false;
            subResult.isNew = false;

            if (finalWaveIndex >= task._value)
            {
                subResult.isCompleted = true;
                subResult.isNew = !_missionRecord.IsComplatedSubtask(task);
            }

            curResultList.Add(subResult);
        }

        _missionRecord.RecordValueIfSurpass(SubtaskType.AchieveWave, finalWaveIndex);
    }

    /// <summary>
    /// Reads the fight totals from PlayerCommander2D. Online, each satisfied subtask counts on its
    /// own. Offline, a satisfied subtask counts only if the subtask just before it in XML order was
    /// also satisfied. Example with Win, Kill ≥ 50, Time ≤ 120 and a fight of 40 kills in 100: Win
    /// counts, Kill fails, and Time fails because Kill was not satisfied. The check looks only at
    /// the previous subtask's satisfaction, not at whether it counted.
    /// </summary>
    private void LocalWinSutask(MissionRecord _missionRecord, MissionAdditionData _additionData) 
    {
        curResultList.Clear();

        int totalKillNum = PlayerCommander2D.Instance.TotalKillNum;
        int totalLostNum = PlayerCommander2D.Instance.TotalLostNum;
        int totalFightTime = PlayerCommander2D.Instance.TotalFightTime;
        int totalRecourceCost = PlayerCommander2D.Instance.TotalRecourceCost;
        bool isOnline = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);

        List<MissionSubtask> satisfiedSubtasks = CalcSatisfiedSubtask(_additionData,
                                                    totalKillNum, totalLostNum, totalFightTime, totalRecourceCost);

        //tutorial mission has no subtask
        if (_additionData.missionSubtask.Length > 0) 
        {
            MissionSubtask preSubtask = null;
            foreach (MissionSubtask task in _additionData.missionSubtask)
            {
                MissionEndSubResult subResult = new MissionEndSubResult();
                subResult.subtask = task;
                subResult.isCompleted = false;
                subResult.isNew = false;

                bool isWin = false;

                if (satisfiedSubtasks.Contains(task))
                {
                    if (isOnline)
                    {
                        isWin = true;
                    }
                    else 
                    {
                        //if current subtask is satisfied, the pre subtask must be satisfied too
                        if (preSubtask == null || satisfiedSubtasks.Contains(preSubtask)) 
                        {
                            isWin = true;
                        }
                    }
                }

                subResult.isCompleted = isWin;

                if (isWin)
                {
                    // isNew is computed before the best values are recorded below, so it compares
                    // against the old record.
                    subResult.isNew = !_missionRecord.IsComplatedSubtask(task);
                }

                curResultList.Add(subResult);
                preSubtask = task;
            }

            //Record
            foreach (MissionEndSubResult subResult in curResultList)
            {
                if (subResult.isCompleted)
                {
                    if (subResult.subtask != null)
                    {
                        SubtaskType type = subResult.subtask.subtaskType;
                        switch (subResult.subtask.subtaskType)
                        {
                            case SubtaskType.KillNumber:
                                _missionRecord.RecordValueIfSurpass(type, totalKillNum);
                                break;
                            case SubtaskType.LostNumber:
                                _missionRecord.RecordValueIfSurpass(type, totalLostNum);
                                break;
                            case SubtaskType.TimeLimit:
                                _missionRecord.RecordValueIfSurpass(type, totalFightTime);
                                break;
                            case SubtaskType.ResourceLimit:
                                _missionRecord.RecordValueIfSurpass(type, totalRecourceCost);
                                break;
                            case SubtaskType.AchieveWave:
                                _missionRecord.RecordValueIfSurpass(type, AI_Endless.WAVEINDEX);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        // Runs even when the mission has no subtasks, so a tutorial-like entry still becomes
        // Completed and gains a win.
        _missionRecord.SetMissionState(MissionStateType.Completed);
        _missionRecord.IncreaseWinTimes();

        //recalculate the achievements progress
        this.ReCalculateAchievement();
    }

    /// <summary>
    /// Builds the opponent's view of the same fight. One side's kills are the other side's losses,
    /// so those two totals are swapped, while time and resource cost are reused unchanged. Only
    /// satisfied subtasks are listed, each marked completed, and no record is changed.
    /// </summary>
    private void RemoteWinSutask(MissionRecord _missionRecord, MissionAdditionData _additionData) 
    {
        curOppositeResultList.Clear();
        int totalKillNum = PlayerCommander2D.Instance.TotalKillNum;
        int totalLostNum = PlayerCommander2D.Instance.TotalLostNum;
        int totalFightTime = PlayerCommander2D.Instance.TotalFightTime;
        int totalRecourceCost = PlayerCommander2D.Instance.TotalRecourceCost;
          
        //remote is the opposite player
        totalKillNum = PlayerCommander2D.Instance.TotalLostNum;
        totalLostNum = PlayerCommander2D.Instance.TotalKillNum;

        List<MissionSubtask> satisfiedSubtasks = CalcSatisfiedSubtask(_additionData,
                                                    totalKillNum, totalLostNum, totalFightTime, totalRecourceCost);

        foreach (MissionSubtask task in satisfiedSubtasks)
        {
            MissionEndSubResult subResult = new MissionEndSubResult();
            subResult.subtask = task;
            subResult.isCompleted = false;
            subResult.isNew = false;
            
            bool isWin = false;
            isWin = true;

            subResult.isCompleted = isWin;

            curOppositeResultList.Add(subResult);
        }
    }

    /// <summary>
    /// Returns the subtasks of the mission whose limit is met, in XML order, as the same objects
    /// held in the mission data. The comparison for each type is left to
    /// MissionSubtask.IsSubtaskSatisfied. WinMission is tested with a measured value of 1, and
    /// AchieveWave uses the static wave index from AI_Endless.
    /// </summary>
    private List<MissionSubtask> CalcSatisfiedSubtask(MissionAdditionData _additionData,int totalKillNum, int totalLostNum, 
                                                        int totalFightTime,int totalResouceCost) 
    {
        List<MissionSubtask> satisfiedSubtasks = new List<MissionSubtask>();

        //tutorial mission has no subtask
        if (_additionData.missionSubtask.Length > 0) 
        {
            foreach (MissionSubtask task in _additionData.missionSubtask)
            {
                switch (task.subtaskType)
                {
                    case SubtaskType.WinMission:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, 1))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    case SubtaskType.KillNumber:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, totalKillNum))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    case SubtaskType.TimeLimit:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, totalFightTime))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    case SubtaskType.LostNumber:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, totalLostNum))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    case SubtaskType.ResourceLimit:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, totalResouceCost))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    case SubtaskType.AchieveWave:
                        if (MissionSubtask.IsSubtaskSatisfied(task.subtaskType, task._value, AI_Endless.WAVEINDEX))
                        {
                            satisfiedSubtasks.Add(task);
                        }
                        break;
                    default:

                        break;
                }
            }
        }

        return satisfiedSubtasks;
    }

    /// <summary>
    /// Achievements are not updated for the Online type. Otherwise the star total and the
    /// three-star count are recomputed over all records and pushed in full each time.
    /// </summary>
    private void ReCalculateAchievement() 
    {
        //no achievement in Online mode
        if (this.CurMissionType != MissionType.Online)
        {
            //recalculate the achievements progress
            AchievementMgr.Inst.SetAchievementCount("stars", this.GetTotalStarOfAllMission());
            AchievementMgr.Inst.SetAchievementCount("mission", this.Get3StarMissionNum());
        }
    }
}

/// <summary>
/// Stores progress for one mission id: state, challenge level, and best value per subtask type.
/// ToHashTable writes it with short keys, and the table constructor reads it back.
/// </summary>
public class MissionRecord 
{
    /// <summary>
    /// The table constructor matches these same key literals, so a key changed here must also be
    /// changed there.
    /// </summary>
    private static string STATE = "STA";

    private static string KILL = "KIL";

    private static string LOST = "LOS";

    private static string TIME = "TIM";

    private static string WIN = "WIN";

    private static string RESOURCE = "RES";

    private static string WAVE = "WAV";

    private static string LEVEL = "LEV";

    //mission id 
    private string missionID;

    //mission state(locked,open,completed)
    private MissionStateType missionState;

    //mission level for the challenge mission
    private int missionLevel = 1;

    //best recorded value of each subtask type
    private Dictionary<SubtaskType, int> recordDic = new Dictionary<SubtaskType, int>();

    /// <summary>
    /// constructor used for create new empty record
    /// </summary>
    /// <param name="_missionID"></param>
    public MissionRecord(string _missionID)
    {
        missionID = _missionID;
    }

    /// <summary>
    /// contructor used for create new record when read persistent data
    /// </summary>
    /// <param name="_missionID"></param>
    /// <param name="_table"></param>
    public MissionRecord(string _missionID, Hashtable _table)
    {
        // Each value is parsed from its string form; values that are not integers are skipped, as
        // are unknown keys. STA is cast to the state enum, and a missing LEV leaves the level at
        // 1.
        missionID = _missionID;

        if (_table == null)
        {
            return;
        }

        foreach (DictionaryEntry entry in _table)
        {
            string key = entry.Key.ToString();
            int val = 0;
            if (!int.TryParse(entry.Value.ToString(), out val))
            {
                continue;
            }

            switch (key)
            {
                case "KIL":
                    recordDic[SubtaskType.KillNumber] = val;
                    break;
                case "LOS":
                    recordDic[SubtaskType.LostNumber] = val;
                    break;
                case "TIM":
                    recordDic[SubtaskType.TimeLimit] = val;
                    break;
                case "WIN":
                    recordDic[SubtaskType.WinMission] = val;
                    break;
                case "WAV":
                    recordDic[SubtaskType.AchieveWave] = val;
                    break;
                case "RES":
                    recordDic[SubtaskType.ResourceLimit] = val;
                    break;
                case "STA":
                    missionState = (MissionStateType)val;
                    break;
                case "LEV":
                    missionLevel = val;
                    break;
            }
        }
    }

    public string GetMissionID()
    {
        return missionID;
    }

    public MissionStateType GetMissionState()
    {
        return missionState;
    }

    public int GetMissionLevel() 
    {
        return missionLevel;
    }

    /// <summary>
    /// A type with no record reads as 0.
    /// </summary>
    public int GetSubmissionRecordValue(SubtaskType _subtaskType)
    {
        int value = 0;
        recordDic.TryGetValue(_subtaskType, out value);

        return value;
    }

    public bool IsComplatedSubtask(MissionSubtask _subtask) 
    {
        return IsComplatedSubtask(_subtask.subtaskType, _subtask._value);
    }

    public int GetComplatedSubtaskNum(MissionAdditionData _missionAdditionData) 
    {
        int num = 0;

        foreach (MissionSubtask _subtask in _missionAdditionData.missionSubtask)
        {
            if (IsComplatedSubtask(_subtask.subtaskType, _subtask._value)) 
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// A type with no record never counts as completed, so the 0 from GetSubmissionRecordValue is
    /// not compared against a limit.
    /// </summary>
    private bool IsComplatedSubtask(SubtaskType _type, int _subtaskLimitValue) 
    {
        if (!IsHasSubtaskRecord(_type))
        {
            return false;
        }

        int val = GetSubmissionRecordValue(_type);
        return MissionSubtask.IsSubtaskSatisfied(_type, _subtaskLimitValue, val);
    }

    public bool IsHasSubtaskRecord(SubtaskType _type)
    {
        return recordDic.ContainsKey(_type);
    }

    public void SetSubmissionValue(SubtaskType _type, int _value)
    {
        recordDic[_type] = _value;
    }

    public void SetMissionState(MissionStateType _state)
    {
        missionState = _state;
    }

    public void SetMissionLevel(int _value) 
    {
        missionLevel = _value;
    }

    /// <summary>
    /// Between the history record and current calculated value
    /// record the better one if surpass
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_value"></param>
    /// <returns></returns>
    public bool RecordValueIfSurpass(SubtaskType _type, int _value)
    {
        // The first value for a type is always stored. After that, kills, waves and wins keep the
        // higher value, while losses, time and resource cost keep the lower. Equal values are not
        // stored. Example: time best 90, new 85 is stored and returns true; new 95 returns false.
        bool result = false;

        if (!recordDic.ContainsKey(_type))
        {
            result = true;
        }
        else
        {
            int curRecord = recordDic[_type];
        
            switch (_type)
            { 
                case SubtaskType.KillNumber:
                    result = _value > curRecord;
                    break;
                case SubtaskType.LostNumber:
                    result = _value < curRecord;
                    break;
                case SubtaskType.TimeLimit:
                    result = _value < curRecord;
                    break;
                case SubtaskType.ResourceLimit:
                    result = _value < curRecord;
                    break;
                case SubtaskType.AchieveWave:
                    result = _value > curRecord;
                    break;
                case SubtaskType.WinMission:
                    result = _value > curRecord;
                    break;
                default:
                    break;
            }
        }

        if (result)
        {
            recordDic[_type] = _value;
        }

        return result;
    }

    public void IncreaseWinTimes()
    {
        // Starts at 1 when the mission has no win entry yet.
        int winCount = 0;
        if (recordDic.TryGetValue(SubtaskType.WinMission, out winCount))
        {
            recordDic[SubtaskType.WinMission] = winCount + 1;
        }
        else 
        {
            recordDic[SubtaskType.WinMission] = 1;
        }
    }

    public Hashtable ToHashTable() 
    {
        Hashtable recordHash = new Hashtable();

        recordHash.Add(STATE, (int)missionState);

        // A level of 1 is left out because the table constructor already defaults to 1 when LEV is
        // absent.
        if (missionLevel > 1)
        {
            recordHash.Add(LEVEL, missionLevel);
        }

        foreach (KeyValuePair<SubtaskType, int> kv in recordDic) 
        {
            recordHash.Add(SubtaskTypeToShortName(kv.Key), kv.Value);
        }

        return recordHash;
    }

    public string Format2String()
    {
        Hashtable record = ToHashTable();
        return record.ToString();
    }

    private string SubtaskTypeToShortName(SubtaskType _subtaskType) 
    {
        string shortName = string.Empty;
        switch (_subtaskType)
        {
            case SubtaskType.LostNumber:
                shortName = LOST;
                break;
            case SubtaskType.TimeLimit:
                shortName = TIME;
                break;
            case SubtaskType.WinMission:
                shortName = WIN;
                break;
            case SubtaskType.KillNumber:
                shortName = KILL;
                break;
            case SubtaskType.AchieveWave:
                shortName = WAVE;
                break;
            case SubtaskType.ResourceLimit:
                shortName = RESOURCE;
                break;
            default:
                break;
        }

        return shortName;
    }
}
