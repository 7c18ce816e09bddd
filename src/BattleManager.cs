/*
 * Holds which battlefield site the local player fights on and sets global state before a local or
 * networked battle. The lazily created singleton answers side and direction queries for side A,
 * which is the local site, and side B, which other managers such as BornPointMgr use.
 * PrepareLocalBattle clears online flags and sets the enemy country and AI level from mission
 * data. The PrepareNetBattle overloads enter online flags, load remote player data, then fix the
 * local site.
 */
using UnityEngine;

public class BattleManager {
  BattleSite localBattleSite;
  /// <summary>
  /// Map index; a right-site network player copies it from the remote player's data, otherwise it
  /// keeps its current or set value.
  /// </summary>
  int randomMap = 0;

  static BattleManager _inst;

  BattleManager() {
  }

  public static BattleManager Inst {
    get {
      if (_inst == null) {
        _inst = new BattleManager();
      }

      return _inst;
    }
  }

  public BattleSite LocalBattleSite {
    get {
      return this.localBattleSite;
    }
  }

  public int RandomMap {
    get {
      return this.randomMap;
    }

    set {
      this.randomMap = value;
    }
  }

  void SetLocalBattleSite(BattleSite _battleSite) {
    this.localBattleSite = _battleSite;
  }

  /// <summary>
  /// Side A is the local site and side B is its opposite, e.g. local Right gives B Left.
  /// </summary>
  public BattleSite GetBattleSite(bool _isA) {
    if (_isA) {
      return this.localBattleSite;
    }

    return this.localBattleSite == BattleSite.Left ? BattleSite.Right : BattleSite.Left;
  }

  /// <summary>
  /// Each side attacks toward the other: with local site Left, A moves RIGHT and B moves LEFT; with
  /// local Right both are swapped.
  /// </summary>
  public UnitDirection GetAssultDirection(bool _isA) {
    if (_isA) {
      return this.localBattleSite == BattleSite.Left ? UnitDirection.RIGHT : UnitDirection.LEFT;
    }

    return this.localBattleSite == BattleSite.Left ? UnitDirection.LEFT : UnitDirection.RIGHT;
  }

  public void PrepareLocalBattle() {
    this.PrepareLocalBattle(BattleSite.Left);
  }

  public void PrepareLocalBattle(BattleSite _localSite) {
    TechnologyManager.Instance.ClearOppositeTechSys();
    this.SetLocalBattleSite(_localSite);
    GlobalStateKeeper.Instance.ExitState(GameState.IS_ONLINE_MODE | GameState.GAMECENTER | GameState.PHOTON | GameState.GOOGLEPLAY | 8 | 64 | 128);

    FightingManager.Inst.IsLostConnect = false;

    Country oppoCountry = DataUtil.AutoConfigEnemyCountry(GlobalStateKeeper.Instance.PlayerCountry);
    GlobalStateKeeper.Instance.SetOppositeCountry(oppoCountry);

    WaveDataItem wdi = null;
    // Only Normal, ResourceLimit, TimeLimit and Tutorial set the AI unit level; any other mission
    // type keeps the previous level. Limit missions look up wave data by prefix plus the record's
    // level, e.g. level 3 gives "rLimit_3".
    switch (MissionManager.Instance.CurMissionType) {
      case MissionType.Normal:
      wdi = WaveDataManager.Instance.GetNormalDataItem(MissionManager.Instance.CurMission);
      GlobalStateKeeper.Instance.SetAIUnitLevel(wdi.UnitLevel);
      break;
      case MissionType.ResourceLimit:
      MissionRecord resourceLimitRecord = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
      wdi = WaveDataManager.Instance.GetNormalDataItem("rLimit_" + resourceLimitRecord.GetMissionLevel());
      GlobalStateKeeper.Instance.SetAIUnitLevel(wdi.UnitLevel);
      break;
      case MissionType.TimeLimit:
      MissionRecord timeLimitRecord = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
      wdi = WaveDataManager.Instance.GetNormalDataItem("tLimit_" + timeLimitRecord.GetMissionLevel());
      GlobalStateKeeper.Instance.SetAIUnitLevel(wdi.UnitLevel);
      break;
      case MissionType.Tutorial:
      GlobalStateKeeper.Instance.SetAIUnitLevel(1);
      break;

      default:
      break;
    }
  }

  void PrepareNetBattle(GameController.NetworkMode _networkMode) {
    MissionManager.Instance.SelectedMission("online");

    // Clears the other network flags before entering the chosen one; an unknown mode leaves only
    // IS_ONLINE_MODE entered and logs an error.
    GlobalStateKeeper.Instance.ExitState(GameState.GAMECENTER | 8 | GameState.PHOTON | GameState.GOOGLEPLAY);
    GlobalStateKeeper.Instance.EnterState(GameState.IS_ONLINE_MODE);
    switch (_networkMode) {
      case GameController.NetworkMode.GameCenter:
      GlobalStateKeeper.Instance.EnterState(GameState.GAMECENTER);
      break;
      case GameController.NetworkMode.Photon:
      GlobalStateKeeper.Instance.EnterState(GameState.PHOTON);
      break;
      case GameController.NetworkMode.GooglePlay:
      GlobalStateKeeper.Instance.EnterState(GameState.GOOGLEPLAY);
      break;

      default:
      Debug.LogError("Only in network Mode Can Get Remote Player's Country !!! Do not try to get remote's infomation in local game mode!");
      break;
    }

    RemotePlayerManager.Inst.PrepareRemotePlayerData(_networkMode);
  }

  // Set BattleManager Data, This function SHOULD Be used befor Scene Changing:
  public void PrepareNetBattle(GameController.NetworkMode _networkMode, BattleSite _localBattaleSite) {
    // Runs first so remote player data is prepared before RandomMap is read from it below.
    this.PrepareNetBattle(_networkMode);
    this.SetLocalBattleSite(_localBattaleSite);

    if (_localBattaleSite == BattleSite.Right) {
      if (RemotePlayerManager.Inst.RemotePlayer != null) {
        this.randomMap = RemotePlayerManager.Inst.RemotePlayer.RandomMap;
      } else {
        Debug.LogWarning("no RemotePlayer Data!!!");
      }
    }
  }

  public void PrepareNetBattle(GameController.NetworkMode _networkMode, bool _isMaster) {
    // The master takes the left site and the other peer the right, so only the non-master copies
    // the remote map.
    BattleSite site = _isMaster ? BattleSite.Left : BattleSite.Right;
    this.PrepareNetBattle(_networkMode, site);
  }
}
