/*
 * Holds the game's data classes: the end-of-battle reward calculation, lazily created singletons
 * that parse text resources (XML or JSON read through Util.GetRecourceText) into lookup tables,
 * and a PlayerPrefs wrapper for per-account flags and saved values.
 * GameResultCalculator.CalcuResult reads battle state from several singletons and builds a Reward.
 * It also uses UnlockUnitData to find the units unlocked by command levels. UnitWeightData turns a
 * unit's configured weight and level into kill rewards and upgrade-experience thresholds. Each
 * singleton parses its resource once, in its private constructor, the first time its instance
 * property is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

/// <summary>
/// 结算时的计算
/// </summary>
public class GameResultCalculator{
	/// <summary>
	/// Result of CompareLevel: local level compared with the remote player's level, where a gap
	/// under 4 counts as equal.
	/// </summary>
	private enum LevelDiff {
		equal,
		higher,
		lower
	};
	/// <summary>
	/// Used only on the online path: Full by default, Half when the fight ended before
	/// QUICK_FIGHT_TIME.
	/// </summary>
	private enum RewardType {
		None,
		Half,
		Full
	};
	/// <summary>
	/// Offline, a subtask completed again pays this share of its silver and no command experience;
	/// a 100-silver subtask repeated gives 25.
	/// </summary>
	private const float REPEAT_MONEY_RATIO = 0.25f;
	/// <summary>
	/// Compared with PlayerCommander2D.TotalFightTime; an online fight shorter than this is paid at
	/// the Half rate.
	/// </summary>
	private const int QUICK_FIGHT_TIME = 60;
	/// <summary>
	/// Gold added for each command level gained in this battle.
	/// </summary>
	private const int GOLD_PER_LEV = 2;
	/// <summary>
	/// Fixed online payouts for a loss or a draw, added on top of any per-subtask amounts.
	/// </summary>
	private const int onlineLoseSilver = 100;
	private const int onlinePlanishSilver = 200;
	private const int onlineLoseExp = 50;
	private const int onlinePlanishExp = 100;
	
	public GameResultCalculator(){
		
	}
	
	/// <summary>
	/// Totals command experience, silver, trophies and gold, then spreads the commanders' unit
	/// experience over created unit types. Offline pay comes from the mission's subtask results and
	/// the endless-wave award. Online pay depends on the result, the level gap to the remote player
	/// and the fight length. Gold and unlocks then follow from the level reached with the new
	/// experience. Trophies change only on the online path.
	/// </summary>
	public static Reward CalcuResult(FightResult _result, bool _isOnline, Country _playerCountry, string missionID, Dictionary<string, int> localCreatedData){
		int totalExpGain = 0;
		int totalCmdExpGain = 0;
		int totalSliver = 0;
		int totalGold = 0;
		int totalTrophyGain = 0;
		GameResultType resultType = GameResultType.Planish;
		
		// Any result other than Lose, Planish or Win is treated as a loss.
		switch(_result){
			case FightResult.Lose:
				resultType = GameResultType.Lose;
				break;
			case FightResult.Planish:
				resultType = GameResultType.Planish;
				break;
			case FightResult.Win:
				resultType = GameResultType.NormalWin;
				break;
			default:
				resultType = GameResultType.Lose;
				break;
		}
		
		// Unit experience is not added to command experience; it is divided over CreatedData
		// further down.
		totalExpGain = PlayerCommander2D.Instance.TotalUnitExpGain;
		
		Dictionary<string, int> createdData = new Dictionary<string, int> ();
		List<string> unlockAddList = new List<string> ();
		
		if(!_isOnline){
			//offline moneygain
			//是否胜利或是无尽模式
			if(MissionManager.Instance.CurMissionType == MissionType.Endless || _result == FightResult.Win){
				foreach(MissionEndSubResult result in MissionManager.Instance.CurResultList){
					if(result.isCompleted && result.subtask != null){
						// A newly completed subtask pays full command experience and silver; an
						// already known one pays only the reduced silver.
						if(result.isNew){
							totalCmdExpGain += result.subtask._cmdExp;
							totalSliver += result.subtask._silver;
						}else{
							totalSliver += (int)(result.subtask._silver * REPEAT_MONEY_RATIO);
						}
					}
				}
			}
			
			if(MissionManager.Instance.CurMissionType == MissionType.Endless){
				// The endless award is chosen by the wave index reached and is added on top of the
				// subtask rewards.
				EndlessAward award = EndlessAwardData.instance.GetEndlessAward(AI_Endless.WAVEINDEX);
				totalSliver += award.silver;
				totalCmdExpGain += award.cmdExp;
			}
		}else{
			bool isReconnecFight = false;
			RewardType rewardType = RewardType.Full;
			// The quick-fight flag is only recorded here; each result branch below turns it into
			// the Half reward type.
			if(PlayerCommander2D.Instance.TotalFightTime < QUICK_FIGHT_TIME){
				isReconnecFight = true;
			}
			
			// Without a local Player the level is taken as 0, so the level bonuses below add
			// nothing.
			int localLevel = Player.Instance != null ? Player.Instance.Level : 0;
			int remoteLevel = RemotePlayerManager.Inst.Level;
			LevelDiff levelDiff = CompareLevel(localLevel, remoteLevel);
			
			
			//胜负
			if(_result == FightResult.Win){
				// Example at equal levels with local level 8: a completed subtask with cmdExp 20
				// and silver 30 adds 20+80=100 experience, 30+80=110 silver and 2 trophies.
				// Beating a higher-level opponent (LevelDiff.lower) pays the most per level.
				foreach(MissionEndSubResult result in MissionManager.Instance.CurResultList){
					MissionSubtask subMission = result.subtask;
					if(result.isCompleted && subMission != null && result.isCompleted){
						switch(levelDiff){
						case LevelDiff.higher:
							totalCmdExpGain += subMission._cmdExp + localLevel * 5;
							totalSliver += subMission._silver + localLevel * 5;
							totalTrophyGain += 1;
							break;
						case LevelDiff.equal:
							totalCmdExpGain += subMission._cmdExp + localLevel * 10;
							totalSliver += subMission._silver + localLevel * 10;
							totalTrophyGain += 2;
							break;
						case LevelDiff.lower:
							totalCmdExpGain += subMission._cmdExp + localLevel * 15;
							totalSliver += subMission._silver + localLevel * 15;
							totalTrophyGain += 3;
							break;
						}
					}
				}
				
				int localRating = Player.Instance != null ? Player.Instance.RankCredit : 0;
				VSRating rating = VSRatingData.GetVSRating(localRating);
				// The rating bonus is added before the halving below, so a quick win also halves
				// the bonus.
				totalSliver += rating.bonus;
				if(isReconnecFight){
					rewardType = RewardType.Half;
				}
				
				if(rewardType == RewardType.Half){
					// Example: 210 experience and 150 silver become 105 and 75; the casts truncate
					// odd totals.
					totalCmdExpGain = (int)(totalCmdExpGain * 0.5f);
					totalSliver = (int)(totalSliver * 0.5f);
				}
			}
			else if(_result == FightResult.Lose){
				// Trophies lost depend on the subtasks the opponent completed: 3 each when the
				// local player was the higher level, 2 at equal level, 1 when lower.
				foreach(MissionEndSubResult result in MissionManager.Instance.CurOppositeResultList){
					if(result.isCompleted){
						switch(levelDiff){
						case LevelDiff.higher:
							totalTrophyGain -= 3;
							break;
						case LevelDiff.equal:
							totalTrophyGain -= 2;
							break;
						case LevelDiff.lower:
							totalTrophyGain -= 1;
							break;
						}
					}
				}
				
				if(isReconnecFight){
					rewardType = RewardType.Half;
				}
				
				// A full loss adds 100 silver and 50 experience.
				if(rewardType == RewardType.Full){
					totalSliver += onlineLoseSilver;
					totalCmdExpGain += onlineLoseExp;
				}
				else if(rewardType == RewardType.Half){
					// A quick loss adds 50 silver and 25 experience.
					totalSliver += onlineLoseExp;
					totalCmdExpGain += 25;
				}
				
			}
			else{
				if(isReconnecFight){
					rewardType = RewardType.Half;
				}
				
				// A full draw adds 200 silver and 100 experience; a quick draw adds 100 and 50.
				if(rewardType == RewardType.Full){
					totalSliver += onlinePlanishSilver;
					totalCmdExpGain += onlinePlanishExp;
				}
				else if(rewardType == RewardType.Half){
					totalSliver += onlineLoseSilver;
					totalCmdExpGain += onlineLoseExp;
				}
			}
		}
		
		//calculate level up
		int existExp = 0;
		if(Player.Instance != null){
			existExp = Player.Instance.Exp;
		}
		// Levels are derived from total experience both before and after this battle's command
		// experience is added.
		int originalLevel = Util.GetPlayerLevel(existExp);
		int afterLevelUp = existExp + totalCmdExpGain;
		int after = Util.GetPlayerLevel(afterLevelUp);
		// Every level from 1 up to the new level is scanned, so earlier-level units are listed
		// again whenever GetUnitCapacity is still negative for them. Gold counts only levels above
		// the old one; going from level 3 to 5 adds 2+2=4 gold.
		for(int i=1;i<=after;++i){
			List<string> extraUnlockUnits = UnlockUnitData.Instance.GetUnlockUnits(_playerCountry, i);
			foreach(string unitCode in extraUnlockUnits){
				if(Player.GetUnitCapacity(unitCode) < 0){
					unlockAddList.Add(unitCode);
				}
			}
			
			if(i > originalLevel){
				totalGold += GOLD_PER_LEV;
			}
		}
		
		//calculate created unit offline
		int createdUnitExtra = 0;
		// Each created unit type counts as 2 shares when its value is positive and as 1 share
		// otherwise.
		foreach(KeyValuePair<string, int> pair in PlayerCommander2D.Instance.CreatedData){
			if(pair.Value > 0){
				createdUnitExtra += 2;
			}else{
				createdUnitExtra ++;
			}
		}
		
		float multiExp = 0.0f;
		if(createdUnitExtra != 0){
			// Both operands are int, so the quotient is truncated before it becomes a float.
			// Example: 50 experience with {A:3, B:0} gives 3 shares and 50/3=16, so A gets 32 and
			// B gets 16. With no entries the result stays 0 and nothing is divided.
			multiExp = totalExpGain / createdUnitExtra;
		}
		
		foreach(KeyValuePair<string, int> pair in PlayerCommander2D.Instance.CreatedData){
			if(pair.Value > 0){
				createdData[pair.Key] = (int)multiExp * 2;
			}else{
				createdData[pair.Key] = (int)multiExp;
			}
		}
		
		// The returned Reward is logged before it is handed back.
		Reward reward = new Reward(totalGold, totalSliver, totalTrophyGain, totalCmdExpGain, resultType, createdData, unlockAddList);
		Reward.LogReward(reward);
		return reward;
	}
	
	/// <summary>
	/// Example: 10 against 7 differs by 3, so the result is equal; 10 against 5 differs by 5, so
	/// the result is higher.
	/// </summary>
	private static LevelDiff CompareLevel(int _localLevel, int _remoteLevel){
		LevelDiff returnDiff = LevelDiff.equal;
		if(Mathf.Abs(_localLevel - _remoteLevel) < 4){
			returnDiff = LevelDiff.equal;
		}
		else if(_localLevel > _remoteLevel){
			returnDiff = LevelDiff.higher;
		}
		else{
			returnDiff = LevelDiff.lower;
		}
		return returnDiff;
	}
}
//GroupData ---万不得已不要new 或是GroupData.Intance != null
public class GroupDataInfo{
	public string groupLeader;
	public List<string> members;
	public int number;
	/// <summary>
	/// The default value is replaced by the value parsed from the data file.
	/// </summary>
	public int separateDis = 10;//群组overlap时的临时.
	/// <summary>
	/// The first code in the array becomes the leader and number is the array length; the array
	/// must hold at least one element.
	/// </summary>
	public GroupDataInfo(string[] allMembers){
		groupLeader = allMembers[0];
		number = allMembers.Length;
		members = new List<string> ();
		for(int i=0; i<number; ++i){
			members.Add(allMembers[i]);
		}
	}
}
/// <summary>
/// Groups are read once from the GroupData XML resource and are keyed by leader unit code.
/// </summary>
public class GroupData{
	private static GroupData inst = null;
	private Dictionary<string, GroupDataInfo> groupInfoDic;
	
	public Dictionary<string, GroupDataInfo> GroupInfoDic{
		get{
			return groupInfoDic;
		}
	}
	
	/// <summary>
	/// Creates the instance on first read; the constructor parses the resource straight away.
	/// </summary>
	public static GroupData Intance{
		get{
			if(inst == null){
				inst = new GroupData ();
			}
			return inst;
		}
	}
	
	private GroupData(){
		LoadData ();
	}
	//warning 相同key!!!!!!!!!
	private void LoadData(){
		// The dictionary is reused and cleared if it already exists, so a reload replaces the
		// earlier groups.
		if(groupInfoDic == null){
			groupInfoDic = new Dictionary<string, GroupDataInfo>();
		}
		else{
			groupInfoDic.Clear();
		}
		
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		string textAsset = Util.GetRecourceText("GroupData");
		doc.LoadXml(textAsset);
		// Only the first child of the document is read; each of its children must carry both the
		// units and separateDis attributes, or parsing throws.
		System.Xml.XmlNode node = doc.ChildNodes[0];//group_tab
		foreach(System.Xml.XmlNode nd in node.ChildNodes){
			string units = nd.Attributes["units"].Value;
			int separateDis = int.Parse (nd.Attributes ["separateDis"].Value);
			string[] mems = units.Split(new char[]{','});
			GroupDataInfo value = new GroupDataInfo(mems);
			value.separateDis = separateDis;
			// Indexer assignment means a later group with the same leader replaces the earlier
			// one.
			groupInfoDic[mems[0]] = value;
		}
	}
	
	/// <summary>
	/// Only leader codes are keys, so looking up a non-leader member returns null.
	/// </summary>
	public GroupDataInfo GetGroupDataInfo(string _unitCode){
		GroupDataInfo returnVal = null;
		groupInfoDic.TryGetValue(_unitCode, out returnVal);
		return returnVal;
	}
	
	/// <summary>
	/// _isA selects the local player's tech record and country; otherwise the opponent's record at
	/// _level and the opposite country are used.
	/// </summary>
	public List<string> GetExtraUnit(string _unitCode, bool _isA, int _level){
		List<string> extraUnits = new List<string> ();
		//科技树产生额外
		TechRecord rcd = null;
		if (_isA) {
			rcd = TechnologyManager.Instance.GetTechRecord (_unitCode);
		} else {
			rcd = TechnologyManager.Instance.GetOppositeTechRecord(_unitCode, _level);
		}
		Country tmpCountry = _isA ? GlobalStateKeeper.Instance.PlayerCountry : GlobalStateKeeper.Instance.OppositeCountry;
		if(rcd != null && !rcd.IsEmpty()){
			// The ADDRIFLEMAN extra attribute is a count: a value of 3 adds three copies of the
			// same unit code, and 0 or less adds none.
			int exDelta = rcd.GetExtraAttr(TechnologyType.ADDRIFLEMAN);
			if(exDelta > 0){
				string exUnit = DataUtil.GetCountryHeadCode(tmpCountry) + "E1";
				for(int j=0;j<exDelta;++j){
					extraUnits.Add (exUnit);
				}
			}
		}
		return extraUnits;
	}
}
//To be serailized data for adding to config
public class MissionAdditionData{
	public string id;
	public MissionSubtask[] missionSubtask;
	public MissionAdditionData(){
		
	}
}
//Persistent Data
public class PersistentDataHelper{

    public const string KEY_AccountType = "AccountType";
    public const string KEY_PlatformAvailable = "PlatformAvailable";
    public const string KEY_Country = "Country";

    public const string VALUE_GameCenter = "GameCenter";
    public const string VALUE_GooglePlayGame = "GooglePlayGame";
    public const string VALUE_Anonymous = "Anonymous";
    public const string VALUE_True = "True";
    public const string VALUE_False = "False";

    /// <summary>
    /// Only sets the value; it is written to disk when Save is called.
    /// </summary>
    public static void SetValue(string _key, string _value){
        PlayerPrefs.SetString(_key, _value);
    }

    public static void SetValueAndSave(string _key, string _value){
        SetValue(_key, _value);
        Save();
    }

    /// <summary>
    /// Deletes the key and saves immediately.
    /// </summary>
    public static void Remove(string _key){
        PlayerPrefs.DeleteKey(_key);
        Save();
    }

    public static string GetValue(string _key){
        return PlayerPrefs.GetString(_key);
    }

    public static string GetValue(string _key, string _default) {
        return PlayerPrefs.GetString(_key, _default);
    }

    public static bool HasKey(string _key){
        return PlayerPrefs.HasKey(_key);
    }

    public static void Save(){
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The key is "Help" plus the user id and country when a player exists, so the flag is kept per
    /// account and country. With no player the bare key is used.
    /// </summary>
    public static bool isShownHelp() {
        string key = "Help";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        // Any stored text other than VALUE_True, including a missing key, reads as false.
        if (PersistentDataHelper.GetValue(key) == PersistentDataHelper.VALUE_True) {
            return true;
        }
        return false;
    }

    public static void RecordShownHelp() {
        string key = "Help";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        PersistentDataHelper.SetValueAndSave(key, PersistentDataHelper.VALUE_True);
    }

    /// <summary>
    /// Uses the same per-account key scheme as the help flag, with its own prefix; the Record
    /// method writes VALUE_True and saves.
    /// </summary>
    public static bool isRealyPlayTutorial() {
        string key = "RealyPlayTutorial";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        if (PersistentDataHelper.GetValue(key) == PersistentDataHelper.VALUE_True) {
            return true;
        }
        return false;
    }

    public static void RecordRealyPlayTutorial() {
        string key = "RealyPlayTutorial";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        PersistentDataHelper.SetValueAndSave(key, PersistentDataHelper.VALUE_True);
    }

    public static bool isCompletedGuide() {
        string key = "Guide";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        if (PersistentDataHelper.GetValue(key) == PersistentDataHelper.VALUE_True) {
            return true;
        }
        return false;
    }

    public static void RecordCompletedGuide() {
        string key = "Guide";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        PersistentDataHelper.SetValueAndSave(key, PersistentDataHelper.VALUE_True);
    }

    /* Init Tutorial遊戲中-第一個Tutorial */
    public static bool IsTriedTutorial() {

        string key = "Tutorial";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        if (PersistentDataHelper.GetValue(key) == PersistentDataHelper.VALUE_True) {
            return true;
        }
        return false;
    }

    public static void RecordTryTutorial() {
        string key = "Tutorial";
        if (Player.Instance != null) {
            key += Player.Instance.UserId + Player.Instance.Country;
        }
        PersistentDataHelper.SetValueAndSave(key, PersistentDataHelper.VALUE_True);
    }

    /// <summary>
    /// Reads the global Country key; see ReadCountry(string) for the fallback.
    /// </summary>
    public static Country ReadCountry() {
        return PersistentDataHelper.ReadCountry(KEY_Country);
    }

    public static void WriteCountry(Country _countryType) {
        PersistentDataHelper.SetValueAndSave(KEY_Country, _countryType.ToString());
    }

    /// <summary>
    /// Unlike the flag helpers this dereferences Player.Instance directly, so a player must exist
    /// before any mission key is built.
    /// </summary>
    private static string GetMissionKey(string _missionID) {
        string userId = Player.Instance.UserId;
        string countryID = Player.Instance.CountryID;
        //userID + countryID + missionID
        string key = userId + countryID + _missionID;
        return key;
    }


    public static void RecordPlayMissionTime(string _missionID) {
        // The time is stored as local-time text and parsed back by ReadMissionTime.
        string placeTime = System.DateTime.Now.ToString();
        string key = GetMissionKey(_missionID);
        PersistentDataHelper.SetValueAndSave(key, placeTime);
    }

    public static System.DateTime ReadMissionTime(string _missionID) {
        string key = GetMissionKey(_missionID);
        // DateTime.MinValue is returned when nothing has been recorded for this mission.
        System.DateTime placeTime = System.DateTime.MinValue;
        if (PersistentDataHelper.HasKey(key)) {
            string placeString = PersistentDataHelper.GetValue(key);
            placeTime = System.DateTime.Parse(placeString);
        }
        return placeTime;
    }

    //清除任務與反應炸彈的冷卻
    public static void ClearMissionFreeze() {
        // These two cooldown entries use the mission-key scheme with fixed ids in place of a
        // mission id.
        PersistentDataHelper.Remove(GetMissionKey("tLimit"));
        PersistentDataHelper.Remove(GetMissionKey("rLimit"));
        PersistentDataHelper.Save();
    }

    /// <summary>
    /// The key is per user when a player exists; otherwise a shared key is used.
    /// </summary>
    public static string GetWatchedNewUnitKey() {
        if (Player.Instance != null) {
            return Player.Instance.UserId + "WatchedNewUnit";
        }
        return "WatchedNewUnit";
    }

    public static void SetWatchedNewUnit(string _unitCode) {
        string key = GetWatchedNewUnitKey();
        string preRecords = PlayerPrefs.GetString(key);
        // Records are one comma-joined string, and membership is a substring test on that string;
        // a code already found is not appended again.
        if (!preRecords.Contains(_unitCode)) {
            PlayerPrefs.SetString(key, preRecords + "," + _unitCode);
        }
    }

    public static bool IsWatchedNewUnit(string _unitCode) {
        string key = GetWatchedNewUnitKey();
        string preRecords = PlayerPrefs.GetString(key);
        if (preRecords == null) {
            return false;
        }
        return preRecords.Contains(_unitCode);
    }

    /// <summary>
    /// Removes the whole record list; PlayerPrefs.Save is not called here.
    /// </summary>
    public static void ClearWatchedNewUnitsRecord() {
        string key = GetWatchedNewUnitKey();
        PlayerPrefs.DeleteKey(key);
    }

    public static Country ReadCountry(string _key) {
        Country countryType = Country.NONE;

        string countryName = GetValue(_key);
        // A missing key or a name that is not a Country member leaves the result at Country.NONE.
        if (countryName != null && Enum.IsDefined(typeof(Country), countryName)) {
            countryType = (Country)Enum.Parse(typeof(Country), countryName);
        }

        return countryType;
    }


    public static bool SaveTextToFile(string _filePath, string _text) {
        bool success = false;
        FileStream fileStream = null;
        TextWriter textWriter = null;
        try {
            // OpenOrCreate followed by SetLength(0) empties an existing file, so a shorter text
            // leaves no old bytes behind.
            fileStream = File.Open(_filePath, FileMode.OpenOrCreate);
            fileStream.SetLength(0);
            textWriter = new StreamWriter(fileStream);
            textWriter.Write(_text);

            if (textWriter != null) {
                textWriter.Close();
            }
            if (fileStream != null) {
                fileStream.Close();
            }
            // Reports true only after the writer and the stream have both closed without an
            // exception; any failure is logged and returns false.
            success = true;
        }
        catch {
            Debug.LogError("SaveTextToFile ERROR:" + _filePath);
            if (textWriter != null) {
                textWriter.Close();
            }
            if (fileStream != null) {
                fileStream.Close();
            }
        }

        return success;
    }

    public static string ReadTextToFile(string _filePath) {
        string returnText = null;

        FileStream fileStream = null;
        TextReader textReader = null;
        try {
            // OpenOrCreate creates an empty file when none exists, so a missing file reads as an
            // empty string; null is returned only when an exception is caught.
            fileStream = File.Open(_filePath, FileMode.OpenOrCreate);
            textReader = new StreamReader(fileStream);

            returnText = textReader.ReadToEnd();
            if (textReader != null) {
                textReader.Close();
            }
            if (fileStream != null) {
                fileStream.Close();
            }
        }
        catch {
            Debug.LogError("ReadTextToFile ERROR:" + _filePath);
            if (textReader != null) {
                textReader.Close();
            }
            if (fileStream != null) {
                fileStream.Close();
            }
        }

        return returnText;
    }
}
//RobotCommanderdata
public class RobotDataManager {
	/// <summary>
	/// Robot commander rows keyed by cmdLevel, loaded from the RobotCommander XML resource.
	/// </summary>
	private Dictionary<int, RCBasicData> RCBasicDataDic;
	private List<string> nameList = new List<string> ();	//名字的集合
	System.Random random;
	
	private static RobotDataManager _instance = null;
	public static RobotDataManager Inst{
		get{
			if(_instance == null){
				_instance = new RobotDataManager();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Both tables are filled before the random generator is created, and nothing is reloaded
	/// afterwards.
	/// </summary>
	private RobotDataManager(){
		LoadRobotCommanderData();
		LoadRobotName();
		CreateRandom();
	}
	
	/// <summary>
	/// 随机种子
	/// </summary>
	private void CreateRandom(){
		DateTime now = DateTime.Now;
		// The seed is the sum of day, hour and second, so runs that start at moments with the same
		// sum produce the same name sequence.
		int seed = now.Day + now.Hour + now.Second;
		random = new System.Random(seed);
	}
	
	private void LoadRobotCommanderData(){
		RCBasicDataDic = new Dictionary<int, RCBasicData>();
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		string textAsset = Util.GetRecourceText("RobotCommander");
		doc.LoadXml(textAsset);
		System.Xml.XmlNode root = doc.ChildNodes[0];		// robot_commander
			
		//第一层嵌套
		foreach(System.Xml.XmlNode nd in root.ChildNodes){
			RCBasicData data = new RCBasicData();
			data.cmdLevel = int.Parse(nd.Attributes["cmdLevel"].Value);
			data.unitLevel = int.Parse(nd.Attributes["unitLevel"].Value);
			data.time = int.Parse(nd.Attributes["time"].Value);
			data.amount = int.Parse(nd.Attributes["amount"].Value);
			data.supportTime = int.Parse(nd.Attributes["supportTime"].Value);
			data.avoidSupportProb = int.Parse(nd.Attributes["avoidSupportProb"].Value);
				
			// Rows are keyed by command level, so a duplicate level keeps the last row.
			RCBasicDataDic[data.cmdLevel] = data;
		}
	}
	
	/// <summary>
	/// 读取机器人名字
	/// </summary>
	private void LoadRobotName(){
		nameList.Clear ();
		
		string textAsset = Util.GetRecourceText("RobotName");
		// Lines are split on '\n' and names on commas; blank lines and empty names are skipped,
		// and names from all lines go into one list.
		string[] groupNames = textAsset.Split(new char[]{'\n'});	//每组名字占1行
		foreach(string groupName in groupNames){
			if(!string.IsNullOrEmpty(groupName)){
				string[] names = groupName.Split(new char[]{','});  //通过逗号 来 分割第1组9个名字
				foreach(string name in names){
					if(!string.IsNullOrEmpty(name)){
						nameList.Add (name);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 通过指挥官等级获取数据.
	/// </summary>
	/// <returns>The RC basic data.</returns>
	/// <param name="_cmdLevel">_cmd level.</param>
	public RCBasicData GetRCBasicData(int _cmdLevel){
		RCBasicData returnVal = null;
		// Returns null for a command level that has no row.
		RCBasicDataDic.TryGetValue(_cmdLevel, out returnVal);
		return returnVal;
	}
	
	/// <summary>
	/// 随机获取一个名字
	/// </summary>
	/// <returns>The random name.</returns>
	public string GetRandomName(){
		// The upper bound of Next is exclusive, so any index in the list can be picked; the name
		// list must not be empty.
		int index = random.Next (0, nameList.Count);
		return nameList[index];
	}
	
	/// <summary>
	/// Shows the robot commander data.
	/// </summary>
	public void ShowRobotCommanderData(){
		foreach(KeyValuePair<int, RCBasicData> kvp in RCBasicDataDic){
			Debug.Log (kvp);
		}
	}
	
	public void ShowAllNames(){
		foreach(string name in nameList){
			Debug.LogError (name);
		}
	}
}
/// <summary>
/// 机器人 指挥官的基础数据结构,不包含单位.
/// </summary>
public class RCBasicData {
	public int cmdLevel;
	public int unitLevel;
	public int time;
	public int amount;
	public int supportTime;
	/// <summary>
	/// Read from the avoidSupportProb attribute and stored as an integer.
	/// </summary>
	public int avoidSupportProb;		//避开支援的概率
	public RCBasicData(){
		
	}
	
	public override string ToString ()
	{
		return string.Format ("[RCBasicData] "+cmdLevel + " " +unitLevel + " " +time + " " +amount + " " +supportTime+ " " +avoidSupportProb);
	}
}
//Test Only Data
public class TestOnlyData {
	public static readonly string debugBuildArmy;
	public static readonly string debugBuildArmy2;
	
	/// <summary>
	/// The static constructor runs once on first use of the class; a key missing from the JSON
	/// leaves its field null.
	/// </summary>
	static TestOnlyData(){
		// asset assign
		string jsonString = Util.GetRecourceText("TestOnlyData");
		Hashtable reqInfo = (Hashtable)MiniJSON.jsonDecode(jsonString);
		//test build Hack
        debugBuildArmy = (string)reqInfo["debugBuildArmy"];
        debugBuildArmy2 = (string)reqInfo["debugBuildArmy2"];
	}
}
//UnitKilledInfo
public class UnitKilledInfo {
	public string unitCode;//单惟code
	public int unitLevel;//单位级别
	public int killedNum;//被杀死数量
	public UnitKilledInfo(string unitCode,int unitLevel){
		this.unitCode = unitCode;
		this.unitLevel = unitLevel;
		// A new record starts with a count of 1.
		this.killedNum = 1;
	}
	public override string ToString(){
		return "UnitKilledInfo : " + unitCode + "  unitLevel: "+unitLevel + "  killedNum: "+killedNum;
	}
}
//UnitNameManager
public class UnitNameManager {
	private static UnitNameManager inst = null;
	//非单机下获取的是配置文件的String键值对，从中读取prefab名称（有唯一性)， 单机下为国家单位前缀+码
	private Dictionary<string, string> unitPrefabNameDic = null;
	
	public static UnitNameManager Inst{
		get{
			if(inst == null){
				inst = new UnitNameManager ();
			}
			return inst;
		}
	}
	
	/// <summary>
	/// A code with no entry in the table is returned unchanged as its own prefab name.
	/// </summary>
	public string GetPrefabName(string _unitCode){
		string returnVal = null;
		if(!unitPrefabNameDic.TryGetValue(_unitCode, out returnVal)){
			return _unitCode;
		}
		return returnVal;
	}
	
	/// <summary>
	/// 加载“单位Code - 资源prefab名称”对应表.
	/// 在collider时传入的param是resourcePrefab名字
	/// </summary>
	private void LoadPrefabNameData(){
		if(unitPrefabNameDic == null){
			unitPrefabNameDic = new Dictionary<string, string>();
		}
		else{
			unitPrefabNameDic.Clear();
		}
		
		string textAsset = Util.GetRecourceText("UnitPrefabName");
		Hashtable hash = (Hashtable)MiniJSON.jsonDecode(textAsset);
		foreach(object key in hash.Keys){
			// Every JSON key and value is stored as text through ToString.
			unitPrefabNameDic.Add(key.ToString(), hash[key].ToString());
		}
	}
	
	private UnitNameManager(){
		LoadPrefabNameData();
	}
}
//UnitWeightData
public class UnitWeightData {
	private static UnitWeightData _instance = null;
	//单位击破，指挥官经验，资源得到的比例转化
	private Dictionary<string, int> weightDataDic;
	
	/// <summary>
	/// Weights are loaded once from the UnitWeightData JSON resource, which maps unit code to an
	/// integer weight.
	/// </summary>
	public static UnitWeightData Instance{
		get{
			if(_instance == null){
				_instance = new UnitWeightData();
			}
			return _instance;
		}
	}
	
	private UnitWeightData(){
		weightDataDic = new Dictionary<string, int>();
		LoadUnitKillData();
	}
	
	private void LoadUnitKillData(){
		string textAsset = Util.GetRecourceText("UnitWeightData");
		Hashtable hash = MiniJsonExtensions.hashtableFromJson(textAsset);
		
		foreach(DictionaryEntry  entry in hash){
			string unitCode = entry.Key.ToString();
			// Each value must parse as an int, and a repeated code keeps the last value.
			int weight = int.Parse(entry.Value.ToString());
			weightDataDic[unitCode] = weight;
		}
	}
	
	public int GetUnitWeight(string _unitCode){
		int weight = 0;
		// An unconfigured code logs an error and falls back to a weight of 10.
		if(!weightDataDic.TryGetValue(_unitCode, out weight)){
			Debug.LogError(_unitCode+"          did not configed  in UnitKillData.txt");
			weight = 10;
		}
		return weight;
	}
	
	public int CalcKilledSilverCoin(string _unitCode, int _unitLevel){
		int baseWeight = GetUnitWeight(_unitCode);
		// Uses the level factor f=(1+0.1(level-1))², also used by the methods below. Weight 10 at
		// level 3 gives about 10×1.44×1.1≈15.8, rounded up to 16. The last factor drops by 0.05
		// per level.
		float output = baseWeight * ((_unitLevel -1)*0.1f+1)*((_unitLevel -1)*0.1f+1)*(1.25f-_unitLevel*0.05f);
		return Mathf.CeilToInt(output);
	}
	
	public int CalcKilledCmdExp(string _unitCode, int _unitLevel){
		int baseWeight = GetUnitWeight(_unitCode);
		// Weight 10 at level 3 gives about 10×1.44×0.2=2.88, rounded up to 3.
		float output = baseWeight * ((_unitLevel -1)*0.1f+1)*((_unitLevel -1)*0.1f+1)*0.2f;
		return Mathf.CeilToInt(output);
	}
	
	public int CalcKilledUnitExp(string _unitCode, int _unitLevel){
		int baseWeight = GetUnitWeight(_unitCode);
		// Weight 10 at level 3 gives about 10×1.44×0.5=7.2, rounded up to 8.
		float output = baseWeight * ((_unitLevel -1)*0.1f+1)*((_unitLevel -1)*0.1f+1)*0.5f;
		return Mathf.CeilToInt(output);
	}
	
	/// <summary>
	/// Experience needed to complete a level, 10×f×weight×(1+level(level+1)/2), with levels above 6
	/// treated as 6. Weight 10 at level 1 gives 10×1×(10+10)=200.
	/// </summary>
	public int CalcUnitUpgradeExp(string _unitCode, int _unitLevel){
		//最高级只有6
		if(_unitLevel > 6){
			_unitLevel = 6;
		}
		int baseWeight = GetUnitWeight(_unitCode);
		float output = 10*((_unitLevel -1)*0.1f+1)*((_unitLevel -1)*0.1f+1)*(baseWeight + _unitLevel*(_unitLevel+1)*0.5f*baseWeight);
		return Mathf.CeilToInt(output);
	}
	
	public int CalcUnitLevel(string _unitCode, int curExp){
		int retLevel = 1;
		int totalExp = 0;
		// The per-level costs are added until the running total exceeds curExp. With weight 10,
		// 150 experience stops at level 1, and 250 passes the 200 threshold and stops at level 2.
		// Experience beyond all six costs still returns 6.
		for(int i=1;i<=6;++i){
			retLevel = i;
			totalExp += CalcUnitUpgradeExp(_unitCode, i);
			if(totalExp > curExp){
				break;
			}
		}
		return retLevel;
	}
	
	/// <summary>
	/// Calcs the minimum exp of the  current unit level.
	/// 计算单位当前level的最小经验值.
	/// 基于级别是由经验值计算出来的
	/// </summary>
	public int CalcUnitMinTotalExp(string _unitCode, int curLevel){
		if(curLevel > 6){
			curLevel = 6;
		}
		int totalExp = 0;
		// Adds the costs of the levels below curLevel, so level 1 needs 0 and level 2 needs the
		// level-1 cost (200 for weight 10). These are the same thresholds CalcUnitLevel crosses.
		for(int i=1; i<curLevel; ++i){
			totalExp += CalcUnitUpgradeExp(_unitCode, i);
		}

		return totalExp;
	}
	
	
}
//UnlockUnitData
public class UnlockUnitData {
	//<code, level>
	private static UnlockUnitData _instance = null;
	/// <summary>
	/// Per-nation maps from unit code to the command level that unlocks it, filled from the
	/// UnlockUnitData XML resource.
	/// </summary>
	private Dictionary<string, int> unlock_USA;
	private Dictionary<string, int> unlock_UK;
	private Dictionary<string, int> unlock_DE;
	private static Dictionary<string, int> ge;
	private Dictionary<string, int> robotUnlockData = new Dictionary<string, int>();
	private List<string> pushUnits = new List<string> ();	//推送单位
	
	public static UnlockUnitData Instance{
		get{
			if(_instance == null){
				_instance = new UnlockUnitData();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// All three nation maps are created before loading, because LoadUnlockData clears them and
	/// indexes into them.
	/// </summary>
	private UnlockUnitData(){
		unlock_USA = new Dictionary<string, int>();
		unlock_UK = new Dictionary<string, int>();
		unlock_DE = new Dictionary<string, int>();
		LoadUnlockData();
		LoadRobotUnlockData();
		LoadPushUnitsData();
	}
	
	private void LoadUnlockData(){
		unlock_USA.Clear();
		unlock_UK.Clear();
		unlock_DE.Clear();
		
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		string textAsset = Util.GetRecourceText("UnlockUnitData");
		doc.LoadXml(textAsset);
		System.Xml.XmlNode root = doc.ChildNodes[0];		// unlock_unit_tab
		
		Dictionary<string, int> nationUnlock = null;
		// A child named USA, UK or DE selects the nation map; its level steps list unit codes, and
		// each code is mapped to its step's level.
		foreach(System.Xml.XmlNode nd in root.ChildNodes){ 	//USA/UK/DE
			switch(nd.Name){
				case "USA":
				nationUnlock = unlock_USA;
				break;
				case "UK":
				nationUnlock = unlock_UK;
				break;
				case "DE":
				nationUnlock = unlock_DE;
				break;
			}
			
			foreach(System.Xml.XmlNode step in nd.ChildNodes){
				int level = int.Parse(step.Attributes["level"].Value);
				
				foreach(System.Xml.XmlNode unitNode in step.ChildNodes){
					string code = unitNode.Attributes["code"].Value;
					// A code that appears again within the same nation keeps the later level.
					nationUnlock[code] = level;
				}
			}
		}
	}

	private void LoadRobotUnlockData(){
		robotUnlockData.Clear();
		string textAsset = Util.GetRecourceText("RobotUnitUnlockData");
		Hashtable hash = MiniJsonExtensions.hashtableFromJson(textAsset);
		// The JSON maps a level to comma-joined codes; it is inverted to code→level, so a code
		// listed under two levels keeps whichever is read last.
		foreach(DictionaryEntry  entry in hash){
			string level = entry.Key.ToString();
			string codes = entry.Value.ToString();
			int unlockLevel = int.Parse(level);
			
			string[] arr = codes.Split(new char[]{','});
			foreach(string single in arr){
				robotUnlockData[single] = unlockLevel;
			}
		}
	}
	
	private void LoadPushUnitsData(){
		pushUnits.Clear();
		string textAsset = Util.GetRecourceText("PushUnitData");
		Hashtable hash = MiniJsonExtensions.hashtableFromJson(textAsset);
		// Keys are ignored; the codes from every value go into one list, with empties skipped and
		// duplicates kept.
		foreach(DictionaryEntry  entry in hash){
			string codes = entry.Value.ToString();
			
			string[] arr = codes.Split(new char[]{','});
			foreach(string single in arr){
				if(!string.IsNullOrEmpty(single)){
					pushUnits.Add(single);
				}
			}
		}
	}

	public List<string> GetUnlockUnits(Country _country, int _cmdLevel){
		List<string> unlockList = new List<string>();
		Dictionary<string, int> nationUnlock = null;
		// Any country other than USA, UK or DE logs a warning and returns an empty list.
		switch(_country){
			case Country.USA:
				nationUnlock = unlock_USA;
				break;
			case Country.UK:
				nationUnlock = unlock_UK;
				break;
			case Country.DE:
				nationUnlock = unlock_DE;
				break;
			default:
				Debug.LogWarning("No country :" + _country);
				break;
		}
		
		if(nationUnlock == null){
			return unlockList;
		}
		
		foreach(KeyValuePair<string,int> kvp in nationUnlock){
			// Only codes whose unlock level equals _cmdLevel are returned, which lets CalcuResult
			// ask for one level at a time.
			if(kvp.Value == _cmdLevel){
				unlockList.Add(kvp.Key);
			}
		}
		return unlockList;
	}

	/// <summary>
	/// 通过单位的code获得有关这个indNo下的解锁时间.
	/// </summary>
	/// <returns>The unlock level by code.</returns>
	/// <param name="_unitCode">_unit code.</param>
	public int GetUnlockLevelByCode(string _unitCode){
		int level = 0;
		// The nations are checked in the order DE, USA, UK, so a code found in several maps takes
		// the last match's level; an unknown code returns 0.
		if(unlock_DE.ContainsKey(_unitCode)){
			level = unlock_DE[_unitCode];
		}
		if(unlock_USA.ContainsKey(_unitCode)){
			level = unlock_USA[_unitCode];
		}
		if(unlock_UK.ContainsKey(_unitCode)){
			level = unlock_UK[_unitCode];
		}
		return level;
	}
	
	//获取级别小于等于玩家当前的指挥官级别的单位。
	public List<string> GetTotalUnlockUnits(Country _country, int _cmdLevel){
		List<string> unlockList = new List<string>();
		Dictionary<string, int> nationUnlock = null;
		switch(_country){
		case Country.USA:
			nationUnlock = unlock_USA;
			break;
		case Country.UK:
			nationUnlock = unlock_UK;
			break;
		case Country.DE:
			nationUnlock = unlock_DE;
			break;
		default:
			Debug.LogWarning("No country :" + _country);
			break;
		}
		
		if(nationUnlock == null){
			return unlockList;
		}
		
		foreach(KeyValuePair<string,int> kvp in nationUnlock){
			// Unlike GetUnlockUnits, this returns every code unlocked at or below the given level.
			if(kvp.Value <= _cmdLevel){
				unlockList.Add(kvp.Key);
			}
		}
		return unlockList;
	}

	/// <summary>
	/// 获得对于机器人应该解锁的单位.
	/// </summary>
	/// <returns>The total unlock robot.</returns>
	/// <param name="_cmdLevel">_cmd level.</param>
	public List<string> GetTotalUnlockRobot(int _cmdLevel){
		List<string> unlockList = new List<string>();
		
		foreach(KeyValuePair<string,int> kvp in robotUnlockData){
			// Robot unlocks are not split by nation; every code at or below the level is returned.
			if(kvp.Value <= _cmdLevel){
				unlockList.Add(kvp.Key);
			}
		}
		return unlockList;
	}
	
	/// <summary>
	/// 获得所有的推送单位
	/// </summary>
	/// <returns>The all push units.</returns>
	public List<string> GetAllPushUnits(){
		// Returns the stored list itself, so changes made by the caller change this instance's
		// data.
		return pushUnits;
	}

	/// <summary>
	/// 判断一个单位是否是推送单位.
	/// </summary>
	/// <returns><c>true</c> if this instance is push unit the specified _unitCode; otherwise, <c>false</c>.</returns>
	/// <param name="_unitCode">_unit code.</param>
	public bool IsPushUnit(string _unitCode){
		return pushUnits.Contains(_unitCode);
	}
	
	public List<string> GetAllPushUnits(Country _coutry){
		List<string> unlockList = new List<string>();
		
		foreach(string pushUnit in pushUnits){
			// DataUtil.GetCountryFromUnitCode decides each push unit's nation, and only matches
			// for _coutry are returned.
			if(DataUtil.GetCountryFromUnitCode(pushUnit) == _coutry){
				unlockList.Add(pushUnit);
			}
		}
		return unlockList;
	}
}
