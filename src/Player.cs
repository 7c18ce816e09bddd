/*
 * Singleton holding the local player's profile: identity, country, currencies, experience, match
 * statistics and per-unit army data. Numeric stats are stored only in EncodeNumber form and
 * decoded on every read, and several setters broadcast Messenger events so the UI can refresh. A
 * profile arrives as a hashtable through ImportUserInfoFromHashtable, is changed locally by
 * rewards and match results, and is sent back as a partial update through PostPlayerData. Because
 * PostPlayerData reads the already-updated values, rewards and results must be applied before
 * posting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Player : MonoBehaviour {
    public static Player Instance;
    public const string DEFAULT_NAME = "Guest";

    bool isLoadedProfile = false;
    public bool IsLoadedProfile
    {
        get
        {
            return isLoadedProfile;
        }
    }

    private Country _country;
    private string deviceID;
    public string DeviceID
    {
        get
        {
            return deviceID;
        }
    }

    /// <summary>
    /// Keyed by unit code. A missing key reads as capacity -1, which the rest of the class treats
    /// as locked.
    /// </summary>
    Dictionary<string, ArmySaveData> armyData = new Dictionary<string, ArmySaveData>();
    public Dictionary<string, ArmySaveData> ArmyData
    {
        get
        {
            return armyData;
        }
    }
    public Country Country
    {
        get
        {
            return _country;
        }
    }

    /// <summary>
    /// The enum's numeric value as text; for example, a country whose value is 2 gives "2".
    /// </summary>
    public string CountryID
    {
        get { return ((int)_country).ToString(); }
    }

    string _userId;
    string _userAlias;
    int _exp;
    int _level;

    private int _gold;
    private int _silver;

    int rankCredit;

    int totalOnline;
    int winOnline;
    int loseOnline;

    int totalOffline;
    int winOffline;
    int loseOffline;

    int totalGameTimes;

    int killOnline; 
    int killOffline;

    int gamePlayTime;
    public int GamePlayTime
    {
        get
        {
            return gamePlayTime;
        }
    }

    public string UserId
    {
        get
        {
            return _userId;
        }
        set
        {
            _userId = value;
        }
    }
    /// <summary>
    /// Falls back to Guest only when no alias is set at all; an empty string is returned as is.
    /// </summary>
    public string UserAlias
    {
        get
        {
            if (_userAlias == null)
            {
                return DEFAULT_NAME;
            }
            return _userAlias;
        }
        set
        {
            _userAlias = value;
        }
    }

    private bool adShow = true;
    public bool ADShow
    {
        get
        {
            return adShow;
        }
        set
        {
            adShow = value;
        }
    }

    public string playerName
    {
        get
        {
            return UserAlias;
        }
    }

    /// <summary>
    /// Writing the level also pushes the plain value to the level achievement and broadcasts
    /// PlayerRefreshLevel.
    /// </summary>
    public int Level
    {
        get
        {
            return EncodeNumber.decode(_level);
        }
        set
        {
            _level = EncodeNumber.encode(value);
            AchievementMgr.Inst.SetAchievementCount("level", value);
            Messenger.Broadcast("PlayerRefreshLevel");
        }
    }
    /// <summary>
    /// The statistic setters are private and fire no events; the values change only through import
    /// and AddGameFixedData.
    /// </summary>
    public int TotalGameTimes
    {
        get
        {
            return EncodeNumber.decode(totalGameTimes); 
        }
        private set
        {
            totalGameTimes = EncodeNumber.encode(value);
        }
    }
    public int TotalOnline
    {
        get
        {
            return EncodeNumber.decode(totalOnline);
        }
        private set
        {
            totalOnline = EncodeNumber.encode(value);
        }
    }
    public int WinOnline
    {
        get
        {
            return EncodeNumber.decode(winOnline);
        }
        private set
        {
            winOnline = EncodeNumber.encode(value);
        }
    }
    public int LoseOnline
    {
        get
        {
            return EncodeNumber.decode(loseOnline);
        }
        private set
        {
            loseOnline = EncodeNumber.encode(value);
        }
    }
    public int TotalOffline
    {
        get
        {
            return EncodeNumber.decode(totalOffline); 
        }
        private set
        {
            totalOffline = EncodeNumber.encode(value);
        }
    }
    public int WinOffline
    {
        get
        {
            return EncodeNumber.decode(winOffline); 
        }
        private set
        {
            winOffline = EncodeNumber.encode(value);
        }
    }
    public int LoseOffline
    {
        get
        {
            return EncodeNumber.decode(loseOffline);
        }
        private set
        {
            loseOffline = EncodeNumber.encode(value);
        }
    }
    public int KillOnline
    {
        get
        {
            return EncodeNumber.decode(killOnline); 
        }
        private set
        {
            killOnline = EncodeNumber.encode(value);
        }

    }
    public int KillOffline
    {
        get
        {
            return EncodeNumber.decode(killOffline); 
        }
        private set
        {
            killOffline = EncodeNumber.encode(value);
        }
    }
    /// <summary>
    /// Every write re-encodes and broadcasts PlayerRefreshGold, so a += costs a decode, an encode
    /// and one event.
    /// </summary>
    public int Gold
    {
        get
        {
            return EncodeNumber.decode(_gold);
        }
        set
        {
            _gold = EncodeNumber.encode(value);
            Messenger.Broadcast("PlayerRefreshGold");
        }
    }
    public int Silver
    {
        get
        {
            return EncodeNumber.decode(_silver);
        }
        set
        {
            _silver = EncodeNumber.encode(value);
            Messenger.Broadcast("PlayerRefreshSilver");
        }
    }
    /// <summary>
    /// Setting Exp also derives Level through Util.GetPlayerLevel. So every exp change updates the
    /// level achievement and broadcasts PlayerRefreshLevel, even when the level stays the same.
    /// </summary>
    public int Exp
    {
        get
        {
            return EncodeNumber.decode(_exp);
        }
        set
        {
            _exp = EncodeNumber.encode(value);
            Level = Util.GetPlayerLevel(value);
        }
    }
    /// <summary>
    /// No event and no clamp here; AcceptReward is what keeps it from going below zero.
    /// </summary>
    public int RankCredit
    {
        get
        {
            return EncodeNumber.decode(rankCredit);
        }
        set
        {
            rankCredit = EncodeNumber.encode(value);
        }
    }

    public void LogData()
    {
        Debug.Log("UserId: " + UserId + " UserAlias:" + UserAlias + " Level:" + Level + " TotalGameTimes:" + TotalGameTimes
            + " Gold:" + Gold + " Silver:" + Silver + " Exp:" + Exp);
    }

    /// <summary>
    /// Keeps only the first instance. It then reads the saved country and applies it through
    /// SetCountry, so IAP data is reset and UpdatePlayerCountry is broadcast already at startup.
    /// </summary>
    void Awake() 
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        deviceID = SystemInfo.deviceUniqueIdentifier;
        SetCountry(PersistentDataHelper.ReadCountry());        
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Always clears the current army first, so a null string leaves the player with no units and
    /// skips the refresh. Each JSON value is parsed into ArmySaveData. Keys containing F with a
    /// positive capacity are counted for the planes achievement: F1 at capacity 1, F2 at 0 and G1
    /// at 2 give a count of 1.
    /// </summary>
    void ImportArmyData(string jsonArmyData)
    {
        armyData.Clear();
        if (jsonArmyData == null)
        {
            return;
        }
        
        Hashtable armyHashTable = new Hashtable();
        armyHashTable = jsonArmyData.hashtableFromJson();   
          
        if (armyHashTable != null){
			int armyTotalCnt = 0;
	        foreach (DictionaryEntry item in armyHashTable)
	        {
	            ArmySaveData data = new ArmySaveData(item.Value.ToString());
	            armyData.Add(item.Key.ToString(), data);
				if(item.Key.ToString().Contains("F") && data.Capacity > 0){
					armyTotalCnt ++;
				}
	        }
			
			AchievementMgr.Inst.SetAchievementCount("planes", armyTotalCnt);
			
		}
        
        // Runs even when the JSON did not parse, so units required for the current country and
        // level are always restored.
        RefreshUnitsData();        
    }

    /// <summary>
    /// Applies a server profile in a fixed order. Country comes first, then alias, currencies and
    /// exp (which recomputes Level), counters, achievements and army, and finally mission and tech
    /// data. Missing or unparsable numbers become 0, so an incomplete profile resets those stats
    /// rather than keeping the local values.
    /// </summary>
    public void ImportUserInfoFromHashtable(Hashtable dataTable)
    {
        Country country = (Country)ReadHashTable_Int(dataTable, "country");
        SetCountry(country);
        GlobalStateKeeper.Instance.AddOwnedCountry(country);
        string userAlias = ReadHashTable_String(dataTable, "userAlias");
        if (!string.IsNullOrEmpty(userAlias))
        {
            UserAlias = userAlias;
        }
        else
        {
            // The server has no alias, so the local one, if any, is pushed back up.
            PostLocalUserAlias();
        }

        Gold = ReadHashTable_Int(dataTable, "gold");
        Silver = ReadHashTable_Int(dataTable, "silver");
        Exp = ReadHashTable_Int(dataTable, "exp");
        RankCredit = ReadHashTable_Int(dataTable, "rankCredit");
        TotalGameTimes = ReadHashTable_Int(dataTable, "totalTime");
        TotalOnline = ReadHashTable_Int(dataTable, "totalOnline");
        WinOnline = ReadHashTable_Int(dataTable, "winOnline");
        LoseOnline = ReadHashTable_Int(dataTable, "loseOnline");
        TotalOffline = ReadHashTable_Int(dataTable, "totalOffline");
        WinOffline = ReadHashTable_Int(dataTable, "winOffline");
        LoseOffline = ReadHashTable_Int(dataTable, "loseOffline");
        // Written to the field directly because GamePlayTime has no setter.
        gamePlayTime = ReadHashTable_Int(dataTable, "gameTime");
        KillOnline = ReadHashTable_Int(dataTable, "killOnline");
        KillOffline = ReadHashTable_Int(dataTable, "killOffline");
        // Only the value 1 enables ads; a missing key reads as 0 and disables them.
        ADShow = (ReadHashTable_Int(dataTable, "adShow") == 1) ? true : false;
        
        AchievementMgr.Inst.ImportAchievementRec(ReadHashTable_String(dataTable, "achievementRec"));
        // Army import comes after Exp, so RefreshUnitsData unlocks units for the newly derived
        // level.
        ImportArmyData(ReadHashTable_String(dataTable, "armyData"));
       
        // A failure in either import is logged and does not stop the profile from being marked
        // loaded.
        try
        {
            string _missionData = ReadHashTable_String(dataTable, "missionData");
            string _techData = ReadHashTable_String(dataTable, "techData");
            MissionManager.Instance.ImportMissionResultData(_missionData);
            TechnologyManager.Instance.ImportTechSystem(_techData);
        }
        catch
        {
            Debug.LogError("Load missionData or techData Data Error");
        }

        isLoadedProfile = true;
        // Saves the country name under the user id plus the account type, so each account on the
        // device keeps its own entry.
        PersistentDataHelper.SetValueAndSave(GetIDAndPlatform(), Country.ToString());
        
        PrepareBatttleManager.Instance.ReadPROFILESData();
        Messenger.Broadcast("ReimportUserProfile");
    }

    /// <summary>
    /// Sends the alias in the background with no callbacks, and only when a local alias exists.
    /// </summary>
    void PostLocalUserAlias()
    {
        if (_userAlias != null)
        {
            Dictionary<string, string> postPlayerDataDic = new Dictionary<string, string>();
            postPlayerDataDic["userAlias"] = _userAlias;
            PostPlayerData(postPlayerDataDic, null, null, null, true);
        }
    }
    /// <summary>
    /// Returns 0 when the key is absent, null or not an integer; for example, "12a" gives 0.
    /// </summary>
    int ReadHashTable_Int(Hashtable _dataTable, string _key)
    {
        int ret = 0;
        if (_dataTable.ContainsKey(_key) && _dataTable[_key] != null)
        {
            int.TryParse(_dataTable[_key].ToString(), out ret);
        }
        
        return ret;
    }

    /// <summary>
    /// Returns null, not an empty string, when the key is absent or null.
    /// </summary>
    string ReadHashTable_String(Hashtable _dataTable, string _key)
    {
        string ret = null;
        if (_dataTable.ContainsKey(_key) && _dataTable[_key] != null)
        {
            ret = _dataTable[_key].ToString();
        }

        return ret;
    }

    
    /// <summary>
    /// Asks UnlockUnitData for every unit the country and level require, then unlocks those still
    /// at a negative capacity, including units with no entry yet.
    /// </summary>
    void RefreshUnitsData()
    {
        int level = Level;
        List<string> removeList = new List<string>();
        List<string> mustHaveList = UnlockUnitData.Instance.GetTotalUnlockUnits(Country, level);
        
        foreach (string code in mustHaveList)
        {           
            if (GetUnitCapacity(code) < 0)
            {
                removeList.Add(code);
            }            
        }

        foreach (string code in removeList)
        {
            UnlockUnit(code);
        }
    }

    /// <summary>
    /// Rejects any change that would go below zero and leaves the balance untouched. With 100 gold,
    /// AddGold(-150) returns false, while AddGold(-100) leaves 0.
    /// </summary>
    public bool AddGold(int add)
    {
        if (Gold + add < 0)
        {
            return false;
        }
        Gold += add;

        return true;
    }

    public bool AddSilver(int add)
    {
        if (Silver + add < 0)
        {
            return false;
        }
        Silver += add;

        return true;
    }

    /// <summary>
    /// Experience only grows; a negative amount is refused.
    /// </summary>
    public bool AddExp(int add)
    {
        if(add < 0){
            return false;
        }
        Exp += add;

        return true;                               
    }

    /// <summary>
    /// Lifts a locked unit to capacity 0 and leaves unlocked ones as they are. An unknown code gets
    /// a new entry built with ArmySaveData(0, 0).
    /// </summary>
    public void UnlockUnit(string _unitCode)
    {
        if (armyData.ContainsKey(_unitCode))
        {
            ArmySaveData unitData = armyData[_unitCode];
            if (unitData.Capacity < 0)
            {
                unitData.SetCapacity(0);
            }
        }
        else
        {
            ArmySaveData unitData = new ArmySaveData(0, 0);
            armyData[_unitCode] = unitData;
        }
    }


    /// <summary>
    /// Sets capacity to 1 whatever it was before, including locked. An unknown code gets a new
    /// entry built with ArmySaveData(0, 1).
    /// </summary>
    public void ExpandUnit(string _unitCode)
    {
        if (armyData.ContainsKey(_unitCode))
        {
            ArmySaveData unitData = armyData[_unitCode];
            if (unitData.Capacity != 1)
            {                
                unitData.SetCapacity(1);
            }
        }
        else
        {
            ArmySaveData unitData = new ArmySaveData(0, 1);
            armyData[_unitCode] = unitData;         
        }
    }

    /// <summary>
    /// Returns -1 for a null or unknown code, the same value used for locked units.
    /// </summary>
    public int UnitCapacity(string _unitCode)
    {
        if (_unitCode != null && armyData.ContainsKey(_unitCode))
        {
            ArmySaveData unitData = armyData[_unitCode];
            return unitData.Capacity;
        }
        
        return -1;
    }


    /// <summary>
    /// Order matters to listeners. IAP products are reset for the new country before the field
    /// changes; the global state, the UpdatePlayerCountry event and the saved value follow.
    /// </summary>
    public void SetCountry(Country choice)
    {
        IAPProductManager.Inst.ResetProductData(choice);
        _country = choice;                
        GlobalStateKeeper.Instance.SetPlayerCountry(_country);
        Messenger<Country>.Broadcast("UpdatePlayerCountry", choice);
        PersistentDataHelper.WriteCountry(choice);
    }

    public void SetUserAlias(string value)
    {
        UserAlias = value;
        Messenger<string>.Broadcast("UpdatePlayerAlias", UserAlias);
    }

    /// <summary>
    /// Each unit is written through FormatToString, the form ImportArmyData reads back with the
    /// ArmySaveData string constructor.
    /// </summary>
    public string ExportArmyDataToJson()
    {
        Dictionary<string, string> armyPostDic = new Dictionary<string, string>();
        foreach (KeyValuePair<string, ArmySaveData> item in armyData)
        {
            armyPostDic.Add(item.Key, item.Value.FormatToString());
        }

        return armyPostDic.toJson();
    }

    /// <summary>
    /// Extra units overwrite entries with the same code: if the army has F1 and the extras hold a
    /// new F1, the exported F1 is the extra one.
    /// </summary>
    public string ExportArmyDataToJsonMergeExtraUnits(Dictionary<string, ArmySaveData> _extraUnits)
    {
        Dictionary<string, string> armyPostDic = new Dictionary<string, string>();
        foreach (KeyValuePair<string, ArmySaveData> item in armyData)
        {
            armyPostDic.Add(item.Key, item.Value.FormatToString());
        }
        foreach (KeyValuePair<string, ArmySaveData> item in _extraUnits)
        {
            armyPostDic[item.Key] = item.Value.FormatToString();
        }
        
        return armyPostDic.toJson();
    }

    /// <summary>
    /// Concatenates with no separator, so the key is the id followed directly by the stored account
    /// type.
    /// </summary>
    public string GetIDAndPlatform() {
        return UserId + PersistentDataHelper.GetValue("AccountType");
    }

    /// <summary>
    /// Codes containing AC read the experience of AS1, and codes containing GC read GS1, so those
    /// units share one pool. An unknown code, a null code or no Player instance gives 0.
    /// </summary>
    public static int GetUnitsExp(string armyCode)
    {
        if (armyCode == null)
        {
            return 0;
        }

        if (armyCode.Contains("AC"))
        {
            armyCode = "AS1";
        }
        else if (armyCode.Contains("GC"))
        {
            armyCode = "GS1";
        }

        if (Instance != null && Instance.armyData.ContainsKey(armyCode))
        {            
            return Instance.armyData[armyCode].Exp;
        }
        
        return 0;

    }

    public static int GetUnitLevel(string armyCode){       
        
        return DataUtil.GetUnitLevel(armyCode, GetUnitsExp(armyCode));
    }

    /// <summary>
    /// Unknown codes are logged and ignored; no entry is created.
    /// </summary>
    public static void AddUnitsExp(string armyCode, int expAdd)
    {
        if (Instance.armyData.ContainsKey(armyCode))
        {
            Instance.armyData[armyCode].AddExp(expAdd);
        }
        else
        {
            Debug.LogError("Unit not exisit! - " + armyCode);
            return;
        }
    }

    public static int GetUnitCapacity(string armyCode)
    {
        if (Instance != null)
        {
            return Instance.UnitCapacity(armyCode);
        }
        return -1;
    }
        
    /// <summary>
    /// Results other than Win or Lose still count toward totals, kills and play time, but not
    /// toward wins or losses. Only online wins add to the win achievement.
    /// </summary>
    public void AddGameFixedData(FightResult _result, bool ifOnline, int totalFightTime, int killNum)
    {      
        if (_result == FightResult.Win)
        {
            if (ifOnline)
            {
                AchievementMgr.Inst.AddAchievementCount("win", 1);
                WinOnline++;
            }
            else
            {
                WinOffline++;
            }
        }
        else if(_result == FightResult.Lose)
        {
            if (ifOnline)
            {
                LoseOnline++;
            }
            else
            {
                LoseOffline++;
            }
        }

        if (ifOnline)
        {
            KillOnline += killNum;
            TotalOnline++;
        }
        else
        {
            KillOffline += killNum;
            TotalOffline++;
        }
       
        TotalGameTimes++;
        gamePlayTime += totalFightTime;
    }

    /// <summary>
    /// The return values of the Add calls are not checked, so a reward amount one of them refuses
    /// is not applied. Rank credit is clamped instead: 30 plus -50 becomes 0. Unit experience is
    /// applied before unit unlocks.
    /// </summary>
    public void AcceptReward(Reward _reward)
    {        
        AddExp(_reward.expAdd);
        AddSilver(_reward.silverAdd);
        AddGold(_reward.goldAdd);
        
        RankCredit += _reward.pointAdd;
        if (RankCredit < 0)
        {
            RankCredit = 0;
        }
        AchievementMgr.Inst.SetAchievementCount("vsrating", RankCredit);

        foreach (KeyValuePair<string, int> item in _reward.unitExpAdd)
        {
            AddUnitsExp(item.Key, item.Value);
        }

        foreach (string item in _reward.unlockUnits)
        {
            UnlockUnit(item);
        }
               
    }

    /// <summary>
    /// Posts nothing without a reward. Currency, rank and exp are included only when the reward
    /// changed them, while totals, kills, play time, army and achievements are always sent. Values
    /// are read as they stand now, so AcceptReward and AddGameFixedData should already have run.
    /// </summary>
    public void PostPlayerData(FightResult _result, bool _isOnline, Reward _reward)
    {
        if (_reward == null)
        {
            return;
        }

        Dictionary<string, string> wantPostDataDic = new Dictionary<string, string>();
        {
            if (_reward.goldAdd != 0)
            {
                wantPostDataDic.Add("gold", Gold.ToString());
            }

            if (_reward.silverAdd != 0)
            {
                wantPostDataDic.Add("silver", Silver.ToString());
            }

            if (_reward.pointAdd != 0)
            {
                wantPostDataDic.Add("rankCredit", RankCredit.ToString());
            }

            if (_reward.expAdd != 0)
            {
                int playerExp = Exp;
                int maxExp = DataUtil.GetMaxCmdExp();
                if (playerExp > maxExp)
                {
                    maxExp = playerExp;
                }
                wantPostDataDic.Add("exp", playerExp.ToString());
            }

            if (_result == FightResult.Win)
            {
                if (_isOnline)
                {
                    wantPostDataDic.Add("winOnline", WinOnline.ToString());
                }
                else
                {
                    wantPostDataDic.Add("winOffline", WinOffline.ToString());
                }

                // Mission progress is sent on every win, but on a loss only for offline endless
                // missions.
                wantPostDataDic.Add("missionData", MissionManager.Instance.ExportMissionResultData());
            }
            else if (_result == FightResult.Lose)
            {
                if (_isOnline)
                {
                    wantPostDataDic.Add("loseOnline", LoseOnline.ToString());
                }
                else
                {
                    wantPostDataDic.Add("loseOffline", LoseOffline.ToString());
                    

                    if (MissionManager.Instance.CurMissionType == MissionType.Endless)
                    {
                        wantPostDataDic.Add("missionData", MissionManager.Instance.ExportMissionResultData());
                    }

                }

            }

            if (_isOnline)
            {
                wantPostDataDic.Add("totalOnline", TotalOnline.ToString());
                wantPostDataDic.Add("killOnline", KillOnline.ToString());
            }
            else
            {
                wantPostDataDic.Add("totalOffline", TotalOffline.ToString());
                wantPostDataDic.Add("killOffline", KillOffline.ToString());
            }

            wantPostDataDic.Add("totalTime", TotalGameTimes.ToString());
            wantPostDataDic.Add("gameTime", GamePlayTime.ToString());

            wantPostDataDic.Add("armyData", ExportArmyDataToJson());

            wantPostDataDic.Add("achievementRec", AchievementMgr.Inst.ExportAchievementRecDataToJson());
        }


        PostPlayerData(wantPostDataDic, null, null, null);
    }

    /// <summary>
    /// Adds a platform entry to the caller's own dictionary before serializing it under
    /// wantPostData. If reading the platform throws, that step is logged and the rest still posts.
    /// A null dictionary sends an empty field set.
    /// </summary>
    public void PostPlayerData(Dictionary<string, string> wantPostDataDic, 
                               System.Action<object> OnSyncInfoSuccess, 
                               System.Action<object> OnSyncInfoError,
                               System.Action OnSyncInfoTimeout,
                               bool isBackground = false)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();        
        if (wantPostDataDic != null)
        {
            try
            {
                wantPostDataDic["platform"] = GameController.Instance.Config.platform.ToString();
            }
            catch
            {
                Debug.LogError("upload platform Data error");
            }

            fields.Add("wantPostData", wantPostDataDic.toJson());
        }

       
        // Callbacks go straight to the web service. isBackground defaults to false; within this
        // class only PostLocalUserAlias sets it.
        GameController.WWW.SyncData("profile:synPlayerData", fields, OnSyncInfoSuccess, OnSyncInfoError, OnSyncInfoTimeout, isBackground);
    }
}
