/*
 * Holds app-wide state that survives scene loads: a bit-flag game state, player and opponent
 * countries, AI unit level, owned countries, friend ids, game mode, map length and sound and music
 * preferences. Other managers flip flags with EnterState and ExitState and query them with
 * IsInState.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalStateKeeper : MonoBehaviour {
  static bool isPlaying = true;

  /// <summary>
  /// Bit set of GameState flags; several can be set at once.
  /// </summary>
  int gameState;

  Country playerCountry = Country.USA;
  Country oppositeCountry = Country.RUS;
  int aiUnitLevel = 1;

  List<string> friendIds = new List<string>();
  GameMode gameMode = GameMode.FightForFlag;

  MapLength mapLength;

  static GlobalStateKeeper _instance;

  bool _awake;

  bool isSoundOn;
  bool isMusicOn;

  List<Country> ownedCounty = new List<Country>();

  LinkedList<string> logMess = new LinkedList<string>();

  public int AIUnitLevel {
    get {
      return this.aiUnitLevel;
    }
  }

  public Country PlayerCountry {
    get {
      return this.playerCountry;
    }
  }

  public Country OppositeCountry {
    get {
      return this.oppositeCountry;
    }
  }

  public List<string> FriendIds {
    get {
      return this.friendIds;
    }
  }

  public GameMode GameMode_ {
    get {
      return this.gameMode;
    }

    set {
      this.gameMode = value;
    }
  }

  public MapLength MapLength_ {
    get {
      return this.mapLength;
    }

    set {
      this.mapLength = value;
    }
  }

  // Area:
  public List<Country> OwnedCounty {
    get {
      return this.ownedCounty;
    }
  }

  /// <summary>
  /// Country.NONE and countries already owned are ignored, so "OwnNewCountry" fires once per
  /// country.
  /// </summary>
  public void AddOwnedCountry(Country _country) {
    if (_country == Country.NONE) {
      return;
    }

    if (! ownedCounty.Contains(_country)) {
      ownedCounty.Add(_country);
      Messenger<Country>.Broadcast("OwnNewCountry", _country);
    }
  }

  public bool IsOwnedCountry(Country _country) {
    return ownedCounty.Contains(_country);
  }

  public void ClearAllOwnedCountry() {
    this.ownedCounty.Clear();
  }
  // -------------

  public bool IsConnected {
    get {
      if (this.IsInState(GameState.PHOTON)) {
        return PhotonNetwork.connected;
      } else if (this.IsInState(GameState.GAMECENTER)) {
        return GCSessionController.inst._isConnected;
      } else if (this.IsInState(GameState.GOOGLEPLAY)) {
        return GPGSController.inst._isConnected;
      }

      return false;
    }
  }

  public void SetPlayerCountry(Country _playerCountry) {
    this.playerCountry = _playerCountry;
  }

  public void SetOppositeCountry(Country _oppositeCountry) {
    this.oppositeCountry = _oppositeCountry;
  }

  public void SetAIUnitLevel(int _level) {
    this.aiUnitLevel = _level;
  }

  /// <summary>
  /// After quit no instance is created. Otherwise one is found or created and Awake is called by
  /// hand right away; the _awake flag keeps Unity's own call from repeating the setup.
  /// </summary>
  public static GlobalStateKeeper Instance {
    get {
      if (! isPlaying) {
        return _instance;
      }

      if (! _instance) {
        _instance = FindObjectOfType(typeof(GlobalStateKeeper)) as GlobalStateKeeper;
        if (_instance == null) {
          GameObject container = new GameObject();
          _instance = container.AddComponent<GlobalStateKeeper>();
        }

        _instance.Awake();
      }

      return _instance;
    }
  }

  void Awake() {
    // Sound prefs reload on every call, even a repeated one.
    this.InitSoundAndMusicPrefs();

    if (_awake) {
      return;
    }

    this._awake = true;

    // For Singleton, Destroy new instance
    if (_instance != null && this != _instance) {
      Destroy(this.gameObject);
      return;
    }
    _instance = this;
    this.gameObject.name = "GlobalStateKeeper";
    DontDestroyOnLoad(this.gameObject);
  }

  void OnDestroy() {
  }

  void OnApplicationQuit() {
    isPlaying = false;

    if (SwipeOrderHandler.Inst.IsActive) {
      SwipeOrderHandler.Inst.Disactive();
    }
  }

  public void EnterState(int _gameState) {
    this.gameState |= _gameState;
  }

  /// <summary>
  /// Clears only the given bits, leaving all others set.
  /// </summary>
  public void ExitState(int _gameState) {
    int exit = ~ _gameState;

    this.gameState &= exit;
  }

  /// <summary>
  /// True only when every bit of the mask is set: with state 0101, mask 0100 gives true and 0110
  /// false.
  /// </summary>
  public bool IsInState (int _gameState) {
    if ((this.gameState & _gameState) != _gameState) {
      return false;
    }

    return true;
  }

  public string StateToString() {
    return GameState.GetStateString(this.gameState);
  }

  public bool IsSoundOn() {
    return this.isSoundOn;
  }

  public bool IsMusicOn() {
    return this.isMusicOn;
  }

  public void SetSoundOn(bool _isOn) {
    this.isSoundOn = _isOn;

    // Stored as the strings "True" and "False"; a missing key reads as on.
    string isSoundOn = _isOn ? "True" : "False";

    PlayerPrefs.SetString("SoundOn", isSoundOn);
  }

  public void SetMusicOn(bool _isOn) {
    this.isMusicOn = _isOn;

    string isMusicOn = _isOn ? "True" : "False";

    PlayerPrefs.SetString("MusicOn", isMusicOn);
  }

  void InitSoundAndMusicPrefs() {
    this.isSoundOn = (PlayerPrefs.GetString("SoundOn", "True") == "True");
    this.isMusicOn = (PlayerPrefs.GetString("MusicOn", "True") == "True");
  }

  #region GameCenter
  void OnPlayerLoggedOut () {
    Debug.LogError("playerLogedOut at :" + LoadingUtil.toLoadScene);
  }

  void OnAchievementsLoaded(List<GameCenterAchievement> _list) {

  }

  /// <summary>
  /// Ids are appended as they come, without checking for duplicates.
  /// </summary>
  void OnPlayerDataLoaded(List<GameCenterPlayer> players) {
      for (int i = 0; i < players.Count; i++) {
          this.friendIds.Add(players[i].playerId);
      }
  }

  void OnLoadPlayerDataFailed(string error) {
    Debug.LogError(error);
  }
  #endregion

  /// <summary>
  /// Online counts as PVP only when flag 128 is not set.
  /// </summary>
  public bool IsPVP() {
    bool isOnline = Instance.IsInState(GameState.IS_ONLINE_MODE);
    bool isRobotMode = Instance.IsInState(128);

    return isOnline && !isRobotMode;
  }

  /// <summary>
  /// Keeps the newest messages first, capped at nine: above eight the oldest is dropped before
  /// adding.
  /// </summary>
  void HandleLog(string logString, string stackTrace, LogType type) {
    if(logMess.Count > 8) {
      logMess.RemoveLast();
    }

    logMess.AddFirst(logString);
  }
}
