/*
 * Drives the start and end of a fight. StartFight reports the mode to analytics, resets per-fight
 * flags and enters IS_IN_FIGHT before broadcasting "GameStartEvent". The finishing paths (win,
 * loss, draw, surrender, wait timeouts, lost connection) reach guarded end methods that enter
 * GAME_END so only the first result counts. Those methods tell the peer in PVP, tear the fight
 * down through EndFight and settle rewards and UI in HandleGameEndData. Inst is set in Awake, so
 * it is null until the component has awoken.
 */
using UnityEngine;

public class FightingManager : MonoBehaviour {
  /// <summary>
  /// Delay before the end message is dismissed; the no-delay value also suppresses the popup.
  /// </summary>
  public const float GAME_END_UI_DELAY = 2.0f;
  public const float GAME_END_UI_NO_DELAY = 0.0f;

  private string gameEndText = string.Empty;

  private static FightingManager _inst;

  /// <summary>
  /// When true, the end-of-game message popup is skipped.
  /// </summary>
  private bool isLostConnect;

  WaitState waitState;

  #region Getter

  public WaitState WaitState {
    get {
      return this.waitState;
    }

    set {
      this.waitState = value;
    }
  }

  public string GameEndText {
    get {
      return this.gameEndText;
    }
  }

  public bool IsLostConnect {
    get {
      return this.isLostConnect;
    }

    set {
      this.isLostConnect = value;
    }
  }

  public static FightingManager Inst {
    get {
      return _inst;
    }
  }

  #endregion

  void Awake() {
    _inst = this;
  }

  public void StartFight() {
    if (MissionManager.Instance.CurMissionType != MissionType.Online) {
      Analytics._inst.SendEvent_StartGame(MissionManager.Instance.CurMissionType.ToString());
    } else {
      // Online fights are labelled by network and by whether a real opponent is present; no event
      // is sent if no network flag is set.
      string onlineType = string.Empty;
      if (GlobalStateKeeper.Instance.IsInState(GameState.PHOTON)) {
        if (GlobalStateKeeper.Instance.IsPVP()) {
          onlineType = "Photon";
        } else {
          onlineType = "Photon_Robot";
        }
      } else if (GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER)) {
        onlineType = "GameCenter";
      } else if (GlobalStateKeeper.Instance.IsInState(GameState.GOOGLEPLAY)) {
        onlineType = "GooglePlay";
      }

      if (onlineType != string.Empty) {
        Analytics._inst.SendEvent_StartGame(onlineType);
      }
    }

    this.isLostConnect = false;
    this.waitState = WaitState.None;

    AchievementMgr.Inst.ClearLatestAchievements();

    MissionManager.Instance.ClearSubmissionResult();

    BuildItem.ISAIMING = false;

    GlobalStateKeeper.Instance.EnterState(GameState.IS_IN_FIGHT);

    Messenger.Broadcast("GameStartEvent");

    if (GlobalStateKeeper.Instance.IsInState(128) && PhotonNetwork.connected) {
      PhotonNetwork.Disconnect();
    }
  }

  /// <summary>
  /// Schedules the matching end method by name; any result other than Win or Planish ends as a
  /// loss.
  /// </summary>
  public void FinishGameDelay(FightResult _fightResult, float _delayTime) {
    string methodName = "GameLost";

    switch (_fightResult) {
      case FightResult.Lose:
      methodName = "GameLost";
      break;

      case FightResult.Planish:
      methodName = "GamePlanish";
      break;

      case FightResult.Win:
      methodName = "GameWin";
      break;
    }

    this.Invoke(methodName, _delayTime);
  }

  public void GameLost () {
    this.GameLost(GAME_END_UI_NO_DELAY);
  }

  public void GameWin () {
    this.GameWin(GAME_END_UI_NO_DELAY);
  }

  public void GamePlanish () {
    this.GamePlanish(GAME_END_UI_NO_DELAY);
  }

  /// <summary>
  /// The GAME_END check makes repeated or late calls no-ops, e.g. a timeout after a surrender.
  /// </summary>
  public void GameLost(float _popUIDelay) {
    if (GlobalStateKeeper.Instance.IsInState(GameState.GAME_END)) {
      return;
    }

    GlobalStateKeeper.Instance.EnterState(GameState.GAME_END);

    if (GlobalStateKeeper.Instance.IsPVP()) {
      NetworkManager_F.Instance.SendGameResult(OnlineFightResult.Lose);
    }

    this.EndFight();

    this.HandleGameEndData(FightResult.Lose, _popUIDelay);
  }

  public void GameWin(float _popUIDelay) {
    if (GlobalStateKeeper.Instance.IsInState(GameState.GAME_END)) {
      return;
    }

    GlobalStateKeeper.Instance.EnterState(GameState.GAME_END);
    // A tutorial win only tears the fight down: no result is sent, no reward is computed and no
    // end UI is scheduled.
    if (GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE)) {
      this.EndFight();
    } else {
      if (GlobalStateKeeper.Instance.IsPVP()) {
        NetworkManager_F.Instance.SendGameResult(OnlineFightResult.Win);
      }
      this.EndFight();

      this.HandleGameEndData(FightResult.Win, _popUIDelay);
    }
  }

  public void GamePlanish(float _popUIDelay) {
    if (GlobalStateKeeper.Instance.IsInState(GameState.GAME_END)) {
      return;
    }

    GlobalStateKeeper.Instance.EnterState(GameState.GAME_END);

    if (GlobalStateKeeper.Instance.IsPVP()) {
      NetworkManager_F.Instance.SendGameResult(OnlineFightResult.Planish);
    }
    this.EndFight();

    this.HandleGameEndData(FightResult.Planish, _popUIDelay);
  }

  public void SurrenderGame() {
    if (GlobalStateKeeper.Instance.IsInState(GameState.GAME_END)) {
      return;
    }

    GlobalStateKeeper.Instance.EnterState(GameState.GAME_END);

    if (GlobalStateKeeper.Instance.IsPVP()) {
      NetworkManager_F.Instance.SendGameResult(OnlineFightResult.Surrender);
    }
    this.EndFight();
    this.HandleGameEndData(FightResult.Lose, GAME_END_UI_NO_DELAY);
  }

  /// <summary>
  /// Always clears the pause flag; the rest runs only while IS_IN_FIGHT is set, so a second call
  /// neither stops units nor broadcasts "GameEndEvent" again.
  /// </summary>
  public void EndFight() {
    GlobalStateKeeper.Instance.ExitState(GameState.IS_GAME_PAUSED);

    bool isInFight = GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT);

    if (isInFight) {
      GlobalStateKeeper.Instance.ExitState(GameState.IS_IN_FIGHT);

      UnitManager2D.Instance.AllStopMove();

      Messenger.Broadcast("GameEndEvent");

      if (SelectManager.Instance != null) {
        SelectManager.Instance.Disactive();
      }

      UnitFactory2D.Instance.ResetSequenceID();
    }
  }

  /// <summary>
  /// Calculates the mission result, picks the end text key, computes the reward from country,
  /// mission and created units, applies it to the player if one exists, and prepares the experience
  /// UI.
  /// </summary>
  void HandleGameEndData ( FightResult _result, float _popUIDelay ) {
    this.gameEndText = string.Empty;

    MissionManager.Instance.CalcMissionResult(_result);

    bool isOnlineGame = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);
    // Handle Text
    if (isOnlineGame) {
      if (_result == FightResult.Win) {
        this.gameEndText = "YOU WIN!";
      } else if (_result == FightResult.Lose) {
        this.gameEndText = "DEFEATED!";
      } else if (_result == FightResult.Planish) {
        this.gameEndText = "DRAW!";
      }
    } else {
      if (_result == FightResult.Win) {
        this.gameEndText = "VICTORY!";
      } else {
        this.gameEndText = "DEFEATED!";
      }

      if (MissionManager.Instance.CurMissionType == MissionType.Endless) {
        this.gameEndText = "GAME OVER!";
      }
    }

    // Get Result Datas:
    Reward result = GameResultCalculator.CalcuResult(_result,
                                                     isOnlineGame,
                                                     GlobalStateKeeper.Instance.PlayerCountry,
                                                     MissionManager.Instance.CurMission,
                                                     PlayerCommander2D.Instance.CreatedData);

    // Record the play count of ResourceLimit or TimeLimit missionType.
    if ( !isOnlineGame && _result == FightResult.Win ) {
      if ( MissionManager.Instance.CurMissionType == MissionType.ResourceLimit
        || MissionManager.Instance.CurMissionType == MissionType.TimeLimit) {
        // Record play times:
        PersistentDataHelper.RecordPlayMissionTime ( MissionManager.Instance.CurMission );
      } 
    }

    if (Player.Instance != null) {
      Player.Instance.AddGameFixedData(_result, isOnlineGame,
                                       PlayerCommander2D.Instance.TotalFightTime,
                                       PlayerCommander2D.Instance.TotalKillNum);

      Player.Instance.AcceptReward(result);
    }

    GameUIMgr.Instance.PrepareExpAddUI(_result, result);

    // The popup appears only with a nonzero delay and an intact connection; e.g. a delay of 2
    // dismisses it at 2 s and opens the experience screen at 3 s.
    if (!this.isLostConnect && _popUIDelay != GAME_END_UI_NO_DELAY) {
      GameUIMgr.Instance.PopMessageDialog(0.5f, LanguageManager.Inst.GetText(this.gameEndText), 50, HelpIconType.None);
    }

    this.Invoke("DismissMessageDialog", _popUIDelay);
    this.Invoke("GotoExpUI", _popUIDelay + 1f);
  }

  void DismissMessageDialog() {
    GameUIMgr.Instance.DismissMessageDialog();
  }

  void GotoExpUI() {
    GameUIMgr.Instance.GotoExpAddUI();
  }

  /// <summary>
  /// Equal experience gained and lost gives a draw; otherwise this side wins. WaitTimeOut applies
  /// the same rule with a different WaitState.
  /// </summary>
  public void CancelWait() {
    int playerChangeExp = PlayerCommander2D.Instance.TotalUnitExpGain;
    int arHostChangeExp = PlayerCommander2D.Instance.TotalUnitExpLost;
    this.WaitState = WaitState.Cancel;
    if (playerChangeExp == arHostChangeExp) {
      this.GamePlanish();
    } else {
      this.GameWin();
    }
  }

  public void WaitTimeOut() {
    int playerChangeExp = PlayerCommander2D.Instance.TotalUnitExpGain;
    int arHostChangeExp = PlayerCommander2D.Instance.TotalUnitExpLost;
    this.WaitState = WaitState.Wait;
    if (playerChangeExp == arHostChangeExp) {
      this.GamePlanish();
    } else {
      this.GameWin();
    }
  }

  /// <summary>
  /// Same comparison, but a difference here counts as a loss.
  /// </summary>
  public void RobotWaitTimeOut() {
    int playerChangeExp = PlayerCommander2D.Instance.TotalUnitExpGain;
    int arHostChangeExp = PlayerCommander2D.Instance.TotalUnitExpLost;
    this.WaitState = WaitState.BeWait;
    if (playerChangeExp == arHostChangeExp) {
      this.GamePlanish();
    } else {
      this.GameLost();
    }
  }

  /// <summary>
  /// Ends the fight at once so units stop, then decides by experience: e.g. 40 gained against 25
  /// lost is a win. The result follows after GAME_END_UI_DELAY without the popup, since
  /// IsLostConnect is set.
  /// </summary>
  public void LostConnection() {
    this.IsLostConnect = true;
    this.EndFight();
    int playerChangeExp = PlayerCommander2D.Instance.TotalUnitExpGain;
    int arHostChangeExp = PlayerCommander2D.Instance.TotalUnitExpLost;
    FightResult fr = FightResult.Planish;
    if (playerChangeExp > arHostChangeExp) {
      fr = FightResult.Win;
    } else if (playerChangeExp < arHostChangeExp) {
      fr = FightResult.Lose;
    } else {
      fr = FightResult.Planish;
    }
    FinishGameDelay(fr, FightingManager.GAME_END_UI_DELAY);
  }
}
