/*
 * Runs the local player's side of every battle as a singleton that outlives scene loads. It spawns
 * the player's units, and it keeps build coins and the statistics shown after a fight. Its data is
 * reset by Refresh, which the opponent commander calls at the start of each battle. Unit lifecycle
 * events from UnitManager2D drive its bookkeeping. A unit finishing its start sends it along its
 * opening path. A destroyed unit updates the kill and loss counts, the experience totals and the
 * kill rewards. Timers started on GameStartEvent refill the build coins, and GameEndEvent cancels
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

// 玩家指挥官，直接对游戏控制，根据玩家操作生成士兵。
public class PlayerCommander2D : MonoBehaviour
{
    /// <summary>
    /// Default coin ceiling restored by ClearOldData; ResourceLimit missions replace it in
    /// OnGameStart.
    /// </summary>
    private const int BUILD_COIN_LIMIT = 1000;
    private const int ONLINE_INIT_BUILD_COINT = 300;
    private const int TIME_INIT_BUILD_COINT = 200;
    private const int NORMAL_INIT_BUILD_COINT = 100;
    /// <summary>
    /// Never above buildCoinLimit because AddBuildCoin clamps it; there is no lower clamp.
    /// </summary>
    private int buildCoin;
    private int buildCoinLimit;
    private int autoAddCoinAmount;

    private int totalKillNum = 0;
    private int totalLostNum = 0;
    private int totalFightTime = 0;
    private int totalRecourceCost = 0;   // 战斗中玩家的花销统计
    private int totalUnitExpGain = 0;    // 战斗中玩家获得的经验总和统计
    private int totalUnitExpLost = 0;    // 战斗中玩家失去的经验总和统计

    /// <summary>
    /// Filled as the player's units are created and emptied only by ClearLiveObject, not by
    /// ClearOldData.
    /// </summary>
    private List<BasicUnit> liveObjectList = new List<BasicUnit>();
    /// <summary>
    /// Counts created units per unit code, but only for codes given a zero entry by Refresh, so
    /// codes the player did not equip are never counted.
    /// </summary>
    private Dictionary<string, int> createdData = new Dictionary<string, int>();
    private List<UnitKilledInfo> enemyKilledInfo = new List<UnitKilledInfo>();   // 获得的对方部队信息列表
    private List<UnitKilledInfo> teammateKilledInfo = new List<UnitKilledInfo>();  //失去的己方部队信息列表
    /// <summary>
    /// Unit code to how many times it appears in the prepared battle slots, built in Refresh.
    /// </summary>
    private Dictionary<string, int> equipedArmyData = new Dictionary<string, int>();

    #region PROPERTY
    public int BuildCoin
    {
        get
        {
            return buildCoin;
        }
    }

    public int BuildCoinLimit
    {
        set
        {
            buildCoinLimit = value;
        }
        get
        {
            return buildCoinLimit;
        }
    }

    public Dictionary<string, int> CreatedData
    {
        get
        {
            return createdData;
        }
    }

    public int TotalKillNum
    {
        get
        {
            return totalKillNum;
        }
    }

    public int TotalLostNum
    {
        get
        {
            return totalLostNum;
        }
    }

    public int TotalFightTime
    {
        get
        {
            return totalFightTime;
        }
        set
        {
            totalFightTime = value;
        }
    }

    public int TotalRecourceCost
    {
        get
        {
            return totalRecourceCost;
        }
    }

    public int TotalUnitExpGain
    {
        get
        {
            return totalUnitExpGain;
        }
    }

    public int TotalUnitExpLost
    {
        get
        {
            return totalUnitExpLost;
        }
    }

    #endregion

    /// <summary>
    /// 这些任务类型增加基本建造点
    /// </summary>
    private static readonly MissionType[] addBuildCointMission = new MissionType[]{MissionType.TimeLimit, MissionType.Normal};

    #region SINGLETON
    private static PlayerCommander2D _instance = null;
    /// <summary>
    /// Cleared on application quit so the getter stops searching the scene and just returns the
    /// cached reference.
    /// </summary>
    private static bool isPlaying = true;
    public static PlayerCommander2D Instance
    {
        get
        {
            if (!isPlaying)
            {
                return _instance;
            }
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PlayerCommander2D)) as PlayerCommander2D;
            }
            return _instance;
        }
    }
    #endregion

    void Awake()
    {
        // A copy arriving with a new scene destroys itself, so the surviving instance keeps its
        // data and listeners.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;

        // Detached first because DontDestroyOnLoad only applies to root GameObjects.
        transform.parent = null;
        DontDestroyOnLoad(gameObject); 

        if (gameObject.GetComponent<FightingManager>() == null)
        {
            gameObject.AddComponent<FightingManager>();
        }

        Messenger.AddListener("GameStartEvent", OnGameStart);
        Messenger.AddListener("GameEndEvent", OnGameEnd);

    }

    void OnDestroy()
    {
        Messenger.RemoveListener("GameStartEvent", OnGameStart);
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
    }

    void OnApplicationQuit()
    {
        isPlaying = false;
    }

    // Use this for initialization
    void Start()
    {
        // A copy that Awake has marked for destruction may still reach Start, and this check keeps
        // it from subscribing to the unit events.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        UnitManager2D.UnitStartedEndEvent += UnitStartedEnd;
        UnitManager2D.UnitDestroyEvent += UnitDestroy;

        ClearOldData();
    }

    /// <summary>
    /// Resets all battle data, then tallies the equipped normal and support slots. For example,
    /// normal slots X, X and support slot Y give equipedArmyData {X:2, Y:1} and createdData {X:0,
    /// Y:0}. With no Player both stay empty, so RecordCreateData counts nothing.
    /// </summary>
    public void Refresh()
    {
        ClearOldData();
        if (Player.Instance != null)
        {
            string _unitCode = null;
            // Duplicate codes in the slots increase the tally instead of adding a new key.
            for (int i = 0, max = PrepareBatttleManager.Instance.EquipArmorCnt; i < max; i++)
            {
                _unitCode = PrepareBatttleManager.Instance.EquipNormalArr[i];
                if (equipedArmyData.ContainsKey(_unitCode))
                {
                    equipedArmyData[_unitCode] = equipedArmyData[_unitCode] + 1;
                }
                else
                {
                    equipedArmyData[_unitCode] = 1;
                }
            }
            for (int i = 0, max = PrepareBatttleManager.Instance.EquipSupportCnt; i < max; i++)
            {
                _unitCode = PrepareBatttleManager.Instance.EquipSupportArr[i];
                if (equipedArmyData.ContainsKey(_unitCode))
                {
                    equipedArmyData[_unitCode] = equipedArmyData[_unitCode] + 1;
                }
                else
                {
                    equipedArmyData[_unitCode] = 1;
                }
            }
        }
        foreach (string _unitCode in equipedArmyData.Keys)
        {
            createdData[_unitCode] = 0;
        }
    }

    /// <summary>
    /// 游戏开始或重新开始时重置中间数据
    /// 注意和ClearLiveObject的区别
    /// </summary>
    private void ClearOldData()
    {
        totalKillNum = 0;
        totalLostNum = 0;
        totalFightTime = 0;
        totalRecourceCost = 0;
        totalUnitExpGain = 0;
        totalUnitExpLost = 0;
        buildCoin = 0;
        // Coins drop to zero; the starting amount for the mission is added later in OnGameStart.
        buildCoinLimit = BUILD_COIN_LIMIT;

        enemyKilledInfo.Clear();
        teammateKilledInfo.Clear();

        createdData.Clear();
        equipedArmyData.Clear();
    }

    /// <summary>
    /// 注意和ClearOldData的区别
    /// </summary>
    public void ClearLiveObject()
    {
        liveObjectList.Clear();
    }

    /// <summary>
    /// Asks BornPointMgr for the player-side spawn point for this code; isOri is passed to it to
    /// choose the point.
    /// </summary>
    public List<BasicUnit> CreateNormalArmy(string _unitCode, bool isOri = false)
    { 
        Vector3 _initPos = BornPointMgr.Instance.GetCreateNormalPoint(true, isOri, _unitCode);
        return CreateNormalArmy(_unitCode, _initPos);
    }
	
    public List<BasicUnit> CreateNormalArmy(string _unitCode, Vector3 _initPos)
    { 
        // Units are built at the player's stored level for the code, or at level 1 when there is
        // no Player.
        int _level = Player.Instance != null ? Player.GetUnitLevel(_unitCode) : 1; 
        List<BasicUnit> _army = ArmyBuilder.Inst.CreateNormal(true, _unitCode, _level, _initPos, InitPointType.Origin);
        foreach (BasicUnit _unit in _army)
        {
            liveObjectList.Add(_unit);
            RecordCreateData(_unit.UnitCode);
        }
        return _army;
    }

    public List<BasicUnit> CreateSupportArmy(string _unitCode, Vector3 _tarPos)
    { 
        int _level = Player.Instance != null ? Player.GetUnitLevel(_unitCode) : 1;
        List<BasicUnit> _army = ArmyBuilder.Inst.CreateSupport(true, _unitCode, _level, _tarPos);
        foreach (BasicUnit _unit in _army)
        {
            liveObjectList.Add(_unit);
            RecordCreateData(_unit.UnitCode);
        }
        // Listeners receive the requested code and target point, not the units that were built.
        Messenger<string, Vector3>.Broadcast("PlayerCreateSupport", _unitCode, _tarPos);
        return _army;
    }

    private void AddKillNum()
    {
        SetKillNum(totalKillNum + 1);
    }

    private void AddLostNum()
    {
        SetLostNum(totalLostNum + 1);
    }

    public void SetKillNum(int _value)
    {
        totalKillNum = _value;
        Messenger.Broadcast("PlayerKillUnit");
    }

    /// <summary>
    /// The loss count is sent to the other side in PVP; the kill count has no such send and is not
    /// updated in PVP.
    /// </summary>
    public void SetLostNum(int _value)
    {
        totalLostNum = _value;
        Messenger.Broadcast("PlayerLostUnit");
        if (GlobalStateKeeper.Instance.IsPVP())
        {
            NetworkManager_F.Instance.SendLostNum(totalLostNum);
        }
    }

    /// <summary>
    /// TryGetValue overwrites the initial 1 with 0 on a miss, but on a miss nothing is stored, so
    /// only codes that Refresh registered are counted.
    /// </summary>
    private void RecordCreateData(string _unitCode)
    {
        string _code = _unitCode;
        int _value = 1;
        if (createdData.TryGetValue(_code, out _value))
        {
            _value++;
            createdData[_code] = _value;
        }   
    }

    /// <summary>
    /// One entry per unit code: a repeat kill increments killedNum and replaces the stored level
    /// with the latest one, so the whole count is later valued at that level.
    /// </summary>
    private void RecordEnemyKilledInfo(string _unitCode, int _level)
    {
        bool _exist = false;
        UnitKilledInfo _info = null;
        foreach (UnitKilledInfo cur_info in enemyKilledInfo)
        {
            if (cur_info.unitCode == _unitCode)
            {
                _exist = true;
                _info = cur_info;
                break;
            }
        }

        if (_exist)  // 数量加1
        {
            _info.killedNum++;
            _info.unitLevel = _level;
        }
        else // 加入到队列中
        {
            _info = new UnitKilledInfo(_unitCode, _level);
            enemyKilledInfo.Add(_info);
        } 
    }

    /// <summary>
    /// Same bookkeeping as RecordEnemyKilledInfo, for the player's own units that were killed.
    /// </summary>
    private void RecordTeammateKilledInfo(string _unitCode, int _level)
    {
        bool _exist = false;
        UnitKilledInfo _info = null;
        foreach (UnitKilledInfo cur_info in teammateKilledInfo)
        {
            if (cur_info.unitCode == _unitCode)
            {
                _exist = true;
                _info = cur_info;
                break;
            }
        }

        if (_exist)  // 数量加1
        {
            _info.killedNum++;
            _info.unitLevel = _level;
        }
        else // 加入到列表中
        {
            _info = new UnitKilledInfo(_unitCode, _level);
            teammateKilledInfo.Add(_info);
        }
    }

    /// <summary>
    /// Recomputes the total from every entry instead of adding to it. For example, code A worth 10
    /// exp with 3 kills and code B worth 5 with 1 kill give 35.
    /// </summary>
    private void CalcTotalUnitExpGain()
    {
        int _totalUnitExpGain = 0;
        UnitWeightData _uwd = UnitWeightData.Instance;
        int _oneUnitExpGain = 0;
        foreach (UnitKilledInfo _info in enemyKilledInfo)
        {
            _oneUnitExpGain = _uwd.CalcKilledUnitExp(_info.unitCode, _info.unitLevel);
            _totalUnitExpGain += _oneUnitExpGain * _info.killedNum;
        }

        SetTotalUnitExpGain(_totalUnitExpGain);
    }

    /// <summary>
    /// Recomputes the loss total in full, like CalcTotalUnitExpGain, and pushes it through
    /// SetTotalUnitExpLost.
    /// </summary>
    private void CalcTotalUnitExpLost()
    {
        int _totalUnitExpLost = 0;
        UnitWeightData _uwd = UnitWeightData.Instance;
        int _oneUnitExpGain = 0;
        foreach (UnitKilledInfo _info in teammateKilledInfo)
        {
            _oneUnitExpGain = _uwd.CalcKilledUnitExp(_info.unitCode, _info.unitLevel);
            _totalUnitExpLost += _oneUnitExpGain * _info.killedNum;
        }

        SetTotalUnitExpLost(_totalUnitExpLost);
    }

    public void SetTotalUnitExpGain(int _gainExp)
    {
        totalUnitExpGain = _gainExp;
        Messenger.Broadcast("SetUnitExpGain");
    }

    /// <summary>
    /// 设置玩家损失的总单位经验数值
    /// </summary>
    /// <param name="_unitExpLost"></param>
    private void SetTotalUnitExpLost(int _unitExpLost)
    {
        // Unlike the gain setter, this broadcasts no message and sends the value to the other side
        // only in PVP.
        totalUnitExpLost = _unitExpLost;
        if (GlobalStateKeeper.Instance.IsPVP())
        {
            NetworkManager_F.Instance.SendLostUnitExp(totalUnitExpLost);
        }
    }

    #region BUILD COIN

    /// <summary>
    /// 自动刷新建造点调用函数
    /// </summary>
    private void AutoRefreshBuildCoin()
    {
        AddBuildCoin(autoAddCoinAmount);
    }

    // （只增加总建造点，不显示数值的增加）
    public void AddBuildCoin(int _addValue)
    {
        // A negative value is spending, so its size is added to the cost total before the balance
        // changes.
        if (_addValue < 0)
        {
            totalRecourceCost += -_addValue;
        }

        buildCoin += _addValue;
        // Only the upper bound is enforced. With 950 coins and a limit of 1000, adding 100 leaves
        // 1000, and adding -50 leaves 900.
        if (buildCoin > buildCoinLimit)
        {
            buildCoin = buildCoinLimit;
        }
		
        Messenger.Broadcast("RefreshBuildCoin");
    }

    public int GetBuildCoint()
    {
        return buildCoin;
    }

    /// <summary>
    /// Compares the balance with the unit's coin cost from UnitAttrWrap but does not deduct it;
    /// spending goes through AddBuildCoin with a negative value.
    /// </summary>
    public bool IsEnoughToBuildArmy(string _unitCode)
    { 
        UnitAttrWrap _uaw = UnitAttrWrap.GetPlayerUnitAttr(_unitCode, true);
        if (buildCoin < _uaw.buildCoin)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 取得增加建造点的间隔，设置定时调用，增加建造点的函数
    /// </summary>
    private void StartAutoAddBuildCoin()
    {
        // The base interval is scaled by the multiplier; for example, 2 seconds times 1.5 gives a
        // refill every 3 seconds.
        float _interval = EtceteraValue.addBuildCoinIntervel * EtceteraValue.addBuildCoinMul;
        autoAddCoinAmount = EtceteraValue.addBuildCoinAmount;
        // Cancelling first keeps repeated calls from stacking several refill timers.
        CancelInvoke("AutoRefreshBuildCoin");
        InvokeRepeating("AutoRefreshBuildCoin", _interval, _interval);
    }

    private void OnlineAutoAddBuildCoin()
    {
        AddBuildCoin(EtceteraValue.onlineAddCoinAmount);
    }

    #endregion BUILD COIN

    private void OnGameStart()
    {
        // Coins are zero here after Refresh, so each case sets the starting balance. Mission types
        // not listed get no coins and no refill timer.
        switch (MissionManager.Instance.CurMissionType)
        {
            case MissionType.Online:
                StartAutoAddBuildCoin();
                AddBuildCoin(ONLINE_INIT_BUILD_COINT);
                CancelInvoke("OnlineAutoAddBuildCoin");
                InvokeRepeating("OnlineAutoAddBuildCoin", EtceteraValue.onlineAddCoinInterval, EtceteraValue.onlineAddCoinInterval);
                break;

            case MissionType.ResourceLimit:
                MissionRecord _mr = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
                // The limit must be raised before the coins are added; otherwise AddBuildCoin
                // would clamp the starting amount to the old ceiling. No refill timer is started,
                // so this amount is all the player gets.
                buildCoinLimit = MissionManager.GetLimitResource(_mr.GetMissionLevel());
                AddBuildCoin(MissionManager.GetLimitResource(_mr.GetMissionLevel()));
                break;

            case MissionType.TimeLimit:
                AddBuildCoin(TIME_INIT_BUILD_COINT);
                StartAutoAddBuildCoin();
                break;
			
            case MissionType.Normal:
                AddBuildCoin(NORMAL_INIT_BUILD_COINT);
                StartAutoAddBuildCoin();
                break;
            case MissionType.Tutorial:
                StartAutoAddBuildCoin();
                break;
        }
        // Broadcast again after a short delay so UI built during the same start-up also shows the
        // balance.
        Invoke("DelayRefreshBuildInfo", 0.1f);
    }

    private void DelayRefreshBuildInfo()
    {
        Messenger.Broadcast("RefreshBuildCoin");
    }

    private void OnGameEnd()
    {
        // Stops every timer on this behaviour, including both refill timers and any pending
        // delayed refresh.
        CancelInvoke();
    }

    private void UnitStartedEnd (BasicUnit _unit)
    {
        if(GlobalStateKeeper.Instance.IsInState(GameState.UGC_BATTLE))
        {
            return ;
        }

        // Only the player's own movable units that were not given orders by hand are sent along
        // the opening path; UGC battles skip this entirely.
        if (_unit.IsA && !_unit.ManualSetted && _unit is MovableUnit)
        {
			MovableUnit _mu = (MovableUnit)_unit;
            StartCoroutine(StartMove(_mu));
        }
    }
	//为初始化命令起延时的原因： 游戏刚开始的时候，联机版因为时间不完全一致， 导致初始化命令有延时，我方单位能走，而对方却不走
    private IEnumerator StartMove(MovableUnit _unit)
    {

        yield return new WaitForSeconds(0.01f);
        // Checked again after the wait because the unit may have been given orders by hand in the
        // meantime.
        if (!_unit.ManualSetted)
        {
            // Ungrouped units (negative GroupID) and the first member of a group count as leaders;
            // the other members get no path here.
            bool isRealGroupLeader = _unit.GroupID < 0 | (_unit.GroupID >= 0 && _unit.Index == 0);
            if (isRealGroupLeader)
            {
                int _ignoreCat = ObstacleManager.Instance.GetIgnoreObstacle(_unit.UnitCode);
                // The path runs from the unit's position in the player's assault direction, with
                // the obstacle category for this unit code ignored.
                List<Vector3> _path = ObstacleManager.Instance.DirectionPath(_unit.transform.position, BattleManager.Inst.GetAssultDirection(true), _ignoreCat);
                GroupManager.Instance.SetPathPoints(_unit, _path.ToArray());
            }
        }
    }
	

    private void UnitDestroy(BasicUnit _bo)
    {
        if (GlobalStateKeeper.Instance.IsInState(GameState.EDIT_MAP))
        {
            return;
        }
        // Counts, experience and rewards are recorded only when this unit is the last one of its
        // group and was killed, so a group counts as one loss or kill.
        bool _isLastOne = GroupManager.Instance.IsLastOne(_bo);
        if (_bo.IsA)
        {
            if (_isLastOne && _bo.DestroyType == DestroyType.Killed)
            {
                RecordTeammateKilledInfo(_bo.UnitCode, _bo.Level);
                CalcTotalUnitExpLost();
                AddLostNum();
            }
            // Runs for every player unit that is destroyed, whether killed or not, and whether or
            // not it was last in its group.
            OnlinePathPointCollector.Inst.ClearUnit(_bo);
        }
        else
        {
            if (_isLastOne && _bo.DestroyType == DestroyType.Killed)
            {
                RecordEnemyKilledInfo(_bo.UnitCode, _bo.Level);
                // Kills are recorded for every mode, but the experience gain and kill count are
                // updated only outside PVP.
                if (!GlobalStateKeeper.Instance.IsPVP())
                {
                    CalcTotalUnitExpGain();
                    AddKillNum();
                }

                //成就添加
                if (MissionManager.Instance.CurMissionType == MissionType.Online)
                {
                    //击杀敌方 空军兵种 增加击杀量
                    switch(_bo.Category)
                    {
                        case ArmyCategory.AIRFORCE:
                            AchievementMgr.Inst.AddAchievementCount("aa", 1);
                            break;
                        
                        case ArmyCategory.ARMOR:
                            AchievementMgr.Inst.AddAchievementCount("atank", 1);
                            break;
                            
                        case ArmyCategory.SOLDIERS:
                            AchievementMgr.Inst.AddAchievementCount("killer", 1);
                            break;
                            
                        default:
                            break;
                    }
                    
                    //击杀敌方 防御工事 增加击杀量
                    if( _bo.UnitCode.Contains("C") )
                    {
                        AchievementMgr.Inst.AddAchievementCount("atower", 1);
                    }
                }

                // Kill rewards are given only in TimeLimit and Normal missions; the value is
                // truncated. For example, a unit costing 120 with a rate of 0.25 gives 30 coins.
                if (NeedAddBuildCoin())
                {
                    int _incValue = (int)(_bo.BasicAttribute.buildCoint * EtceteraValue.killCoinRate);
                    AddBuildCoin(_incValue);
                }
            }
			
        }
    }

    /// <summary>
    /// Returns true when the current mission type is listed in addBuildCointMission.
    /// </summary>
    private bool NeedAddBuildCoin()
    {
        bool _need = false;
        for (int i = 0; i < addBuildCointMission.Length; i++)
        {
            if (addBuildCointMission[i] == MissionManager.Instance.CurMissionType)
            {
                _need = true;
                break;
            }
        }
        return _need;
    }
}
