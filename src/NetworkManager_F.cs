/*
 * Relays battle events between two players as pipe-separated strings, using whichever backend the
 * game state selects: a local call when offline, Photon RPCs, Game Center messages, or Google Play
 * real-time messages. Each event is a Send method that packs the values and calls one of the two
 * private dispatchers, plus a matching public Get method marked [RPC] that the peer runs by name
 * with one string. Receivers look units up in UnitManager2D pools with A and B swapped relative to
 * the sender. Unit-state receivers drop stale messages by timestamp and cache messages for units
 * that do not exist yet. Incoming Google Play messages reach the Get methods through a JSON
 * envelope and SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// since we use GetComponent to grab this guy, add in the RequireComponent so we are guaranteed he is there
[RequireComponent(typeof(PhotonView))]
public class NetworkManager_F : Photon.MonoBehaviour
{
    public static readonly SynPointType SYNPATHTYPE = SynPointType.Type6;

    /// <summary>
    /// Clock for timestamps sent with health and waypoint messages, chosen by backend: level time
    /// offline, Photon's shared clock, or seconds since the Game Center or Google Play session
    /// connected. Level time is also the fallback when no backend state matches.
    /// </summary>
    public double NetWorkTime
    {
        get
        {
            if (GlobalStateKeeper.Instance.IsInState(GameState.OFFLINE))
                return Time.timeSinceLevelLoad;
            else if (GlobalStateKeeper.Instance.IsInState(GameState.PHOTON))
                return PhotonNetwork.time;
            else if (GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER) || GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER))
                return Time.realtimeSinceStartup - GCSessionController.inst.connectedTime;
            else if (GlobalStateKeeper.Instance.IsInState(GameState.GOOGLEPLAY))
                return Time.realtimeSinceStartup - GPGSController.inst.connectedTime;
            return Time.timeSinceLevelLoad;
        }
    }

    // make this into a singleton
    private static NetworkManager_F _instance;

    /// <summary>
    /// Lazily finds an existing NetworkManager_F in the scene, or creates a GameObject for one;
    /// RequireComponent means AddComponent also adds a PhotonView. The first access logs that
    /// view's id.
    /// </summary>
    public static NetworkManager_F Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NetworkManager_F)) as NetworkManager_F;

                if (_instance == null)
                {
                    // the object don't exist, create new one
                    var instObj = new GameObject("NetworkManager_F");
                    _instance = instObj.AddComponent<NetworkManager_F>();
                }
                // Awake is called directly here, so the singleton is registered even before Unity
                // runs Awake itself. The _awake flag makes the later engine call do nothing.
                _instance.Awake();
                Debug.Log("_instance.photonView.viewID:" + _instance.photonView.viewID);
            }
            return _instance;
        }
    }

    // we need to make sure to set the singleton in the Awake
    private bool _awake = false;
    /// <summary>
    /// Runs once per component. It keeps the object across scene loads, makes this component the
    /// singleton, and subscribes to Google Play real-time messages.
    /// </summary>
    private void Awake()
    {
        if (_awake)
            return;
        _awake = true;
        DontDestroyOnLoad(this.gameObject);
        _instance = this;
        // This subscription is the only route by which Google Play messages reach the [RPC]
        // methods. OnDestroy removes it again.
        GPGManager.RealTimeMessageReceived += this.onRealTimeMessageReceived;
    }

    /// <summary>
    /// Unsubscribes and clears the singleton, so the next Instance access searches the scene again
    /// or creates a new object.
    /// </summary>
    void OnDestroy()
    {
        GPGManager.RealTimeMessageReceived -= this.onRealTimeMessageReceived;
        _instance = null;
    }

    /// <summary>
    /// Expects a JSON object with "gameObject", "method" and "param" keys. It acts only when
    /// "gameObject" equals this object's name, which is the name the Google Play send path passes,
    /// and then delivers "param" as the single string argument.
    /// </summary>
    public void onRealTimeMessageReceived(string s, string message)
    {
        Hashtable _data = message.hashtableFromJson();
        if (_data["gameObject"].ToString() == this.gameObject.name)
        {
            string _methodName = _data["method"].ToString();
            if (IsRemoteCallable(_methodName))
                this.SendMessage(_methodName, _data["param"].ToString());
        }
    }

    /// <summary>
    /// Only methods that IsRemoteCallable accepts can be called from a network message. It rejects
    /// null or empty names, and names that do not resolve to a method marked [RPC].
    /// </summary>
    private bool IsRemoteCallable(string methodName)
    {
        if (string.IsNullOrEmpty(methodName))
            return false;
        // The lookup finds only public methods taking exactly one string. Every [RPC] method in
        // this class has that signature.
        MethodInfo _method = this.GetType().GetMethod(methodName, new Type[] { typeof(string) });
        return _method != null && _method.IsDefined(typeof(RPC), false);
    }
    #region [UnitSync]
    /// <summary>
    /// Wire format is "id|sendTime", for example "Unit_7|12.5", where sendTime is the sender's
    /// realtimeSinceStartup in invariant culture. StartMove uses the same format.
    /// </summary>
    public void SendUnitState_StartIdle(BasicUnit _unit)
    {
        string _ID = _unit.gameObject.name;
        string _data = _ID + '|' + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetUnitState_StartIdle", _data);
    }

    /// <summary>
    /// Applies a remote idle state to the unit with that name in ObjectPoolB. If no such unit
    /// exists and UnitManager2D does not report it destroyed, the raw message is cached under this
    /// method name with its timestamp.
    /// </summary>
    [RPC]
    public void GetUnitState_StartIdle(string _data)
    {
        string[] _dataArr = _data.Split('|');
        string _ID = _dataArr[0];
        float _timestamp = float.Parse(_dataArr[1], CultureInfo.InvariantCulture);
        BasicUnit _unit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            GeneralUnit _temUnit = (GeneralUnit)_unit;
            // State messages older than the last one applied are ignored. For example, after a
            // StartMove stamped 12.5, an idle stamped 12.4 is dropped. A message with an equal
            // timestamp is still applied.
            if (_temUnit.LastReceivedSynStateTimestamp <= _timestamp)
            {
                _temUnit.LastReceivedSynStateTimestamp = _timestamp;
                _temUnit.StartIdle();
            }
        }
        else if (!UnitManager2D.Instance.IsDestroyed(_ID, false))
        {
            // A unit that has been destroyed gets no cached message, so late traffic for it is
            // discarded.
            UnitNetMessageCacheManager.Instance.CacheUnitMessage(_ID, "GetUnitState_StartIdle", _data, _timestamp);
        }
    }

    public void SendUnitState_StartMove(BasicUnit _unit)
    {
        string _ID = _unit.gameObject.name;
        string _data = _ID + '|' + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetUnitState_StartMove", _data);
    }
    /// <summary>
    /// Handled the same way as StartIdle, except that processing runs in a coroutine one frame
    /// later.
    /// </summary>
    [RPC]
    public void GetUnitState_StartMove(string _data)
    {
        StartCoroutine(_StartMove(_data));
    }

    IEnumerator _StartMove(string _data)
    {
        // Waiting one frame means a StartMove received in the same frame as another state message
        // is checked against the timestamp that message has already stored.
        yield return null;
        string[] _dataArr = _data.Split('|');
        string _ID = _dataArr[0];
        float _timestamp = float.Parse(_dataArr[1], CultureInfo.InvariantCulture);
        BasicUnit _unit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            GeneralUnit _mUnit = (GeneralUnit)_unit;
            if (_mUnit.LastReceivedSynStateTimestamp <= _timestamp)
            {
                _mUnit.LastReceivedSynStateTimestamp = _timestamp;
                _mUnit.StartMove();
            }
        }
        else if (!UnitManager2D.Instance.IsDestroyed(_ID, false))
        {
            UnitNetMessageCacheManager.Instance.CacheUnitMessage(_ID, "GetUnitState_StartMove", _data, _timestamp);
        }
    }

    /// <summary>
    /// Nothing is sent without a target. The format is "id|targetId|sendTime".
    /// </summary>
    public void SendUnitState_StartAttack(BasicUnit _unit, BasicUnit _target)
    {
        if (_target == null)
            return;
        string _ID = _unit.gameObject.name;
        string _tarId = _target.gameObject.name;
        string _data = _ID + '|' + _tarId;
        _data += "|" + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetUnitState_StartAttack", _data);
    }

    [RPC]
    public void GetUnitState_StartAttack(string _data)
    {
        string[] _dataArr = _data.Split('|');

        string _ID = _dataArr[0];
        string _tarId = _dataArr[1];
        float _timestamp = float.Parse(_dataArr[2], CultureInfo.InvariantCulture);

        BasicUnit _unit = null;
        BasicUnit _tarUnit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            // The attacker must be in ObjectPoolB and the target in ObjectPoolA. If the attacker
            // exists but the target does not, the message is neither applied nor cached.
            if (UnitManager2D.Instance.ObjectPoolA.TryGetValue(_tarId, out _tarUnit))
            {
                GeneralUnit _semUnit = (GeneralUnit)_unit;
                if (_semUnit.LastReceivedSynStateTimestamp <= _timestamp)
                {
                    _semUnit.LastReceivedSynStateTimestamp = _timestamp;
                    _semUnit.StartAttack(_tarUnit);
                }
            }
        }
        else if (!UnitManager2D.Instance.IsDestroyed(_ID, false))
        {
            UnitNetMessageCacheManager.Instance.CacheUnitMessage(_ID, "GetUnitState_StartAttack", _data, _timestamp);
        }

    }

    /// <summary>
    /// Format is "id|speed|sendTime", all numbers in invariant culture.
    /// </summary>
    public void SendUnitSpeed(BasicUnit _unit)
    {
        string _ID = _unit.gameObject.name;
        string _data = _ID + '|' + _unit.Speed.ToString(CultureInfo.InvariantCulture) + '|' + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetUnitSpeed", _data);
    }

    [RPC]
    public void GetUnitSpeed(string _data)
    {
        string[] _dataArr = _data.Split('|');
        string _ID = _dataArr[0];
        float _value = float.Parse(_dataArr[1], CultureInfo.InvariantCulture);
        float _timestamp = float.Parse(_dataArr[2], CultureInfo.InvariantCulture);

        BasicUnit _unit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            // Speed is applied with no stale-timestamp check. The timestamp matters only when the
            // message has to be cached.
            _unit.NormalSpeed = _value;
        }
        else if (!UnitManager2D.Instance.IsDestroyed(_ID, false))
        {
            UnitNetMessageCacheManager.Instance.CacheUnitMessage(_ID, "GetUnitSpeed", _data, _timestamp);
        }
    }

    /// <summary>
    /// Sent only while IS_IN_FIGHT. Format is "id|attackerCode|destroyType", and destroyType is the
    /// integer value of the DestroyType enum.
    /// </summary>
    public void SendUnitDestroy(BasicUnit _unit, DestroyType _destroyTye)
    {
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;

        string _ID = _unit.gameObject.name;
        //_data=_ID|AttackerCode
        string _data = _ID + '|' + _unit.AtkRecord.attackerCode + '|' + (int)_destroyTye;

        // The unit's side picks the RPC, so the receiver knows which of its pools to search.
        if (_unit.IsA)
        {
            SendDestroy_A(_data);
        }
        else
        {
            SendDestroy_B(_data);
        }
    }
    public void SendDestroy_A(string _data)
    {
        SendMessageToAllPeersReliably("GetDestroy_A", _data);
    }
    /// <summary>
    /// A unit the sender holds as side A is found in the receiver's ObjectPoolB. If the unit is
    /// missing, the message is dropped without caching.
    /// </summary>
    [RPC]
    public void GetDestroy_A(string _data)
    {
        //_data=_ID|AttackerCode
        string[] _dataArr = _data.Split('|');
        string _ID = _dataArr[0];
        string _attackerCode = _dataArr[1];
        int _destroyTye = int.Parse(_dataArr[2]);
        DestroyType _type = (DestroyType)_destroyTye;

        // An empty attacker code is sent when the attacker code is empty or null. It is restored
        // as null before ForceDestroy.
        if (string.IsNullOrEmpty(_attackerCode))
            _attackerCode = null;

        BasicUnit _unit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            // Retired goes through the unit's Retired path. Every other DestroyType becomes
            // ForceDestroy with the attacker code.
            if (_type == DestroyType.Retired)
                _unit.Retired();
            else
                _unit.ForceDestroy(_attackerCode);
        }
    }

    public void SendDestroy_B(string _data)
    {
        SendMessageToAllPeersReliably("GetDestroy_B", _data);
    }

    [RPC]
    public void GetDestroy_B(string _data)
    {
        string[] _dataArr = _data.Split('|');
        string _ID = _dataArr[0];
        string _attackerCode = _dataArr[1];
        int _destroyTye = int.Parse(_dataArr[2]);
        DestroyType _type = (DestroyType)_destroyTye;

        if (string.IsNullOrEmpty(_attackerCode))
            _attackerCode = null;

        BasicUnit _unit = null;
        // The mirror of GetDestroy_A: the sender's side B unit is looked up in ObjectPoolA.
        if (UnitManager2D.Instance.ObjectPoolA.TryGetValue(_ID, out _unit))
        {
            if (_type == DestroyType.Retired)
                _unit.Retired();
            else
                _unit.ForceDestroy(_attackerCode);
        }
    }
    #endregion

    #region [SynArmy]
    /// <summary>
    /// Sent only while IS_IN_FIGHT. Format is "unitCode|armyLevel|x|y|z|armyUniqueName", with
    /// coordinates in invariant culture, for example "tank|3|1.5|-2|0|army_4".
    /// </summary>
    public void SendCreateUnit(string _unitCode, int _armyLevel, Vector3 _startPos, string _armyUniqueName)
    {
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;
        //_data=unitCode+armyLevel+startPos+armyUniqueName
        string _data = _unitCode + "|" + _armyLevel + "|" + _startPos.x.ToString(CultureInfo.InvariantCulture) + "|" + _startPos.y.ToString(CultureInfo.InvariantCulture) + "|" + _startPos.z.ToString(CultureInfo.InvariantCulture) + "|" + _armyUniqueName;
        SendMessageToAllPeersReliably("GetCreateUnit", _data);
    }

    [RPC]
    public void GetCreateUnit(string _data)
    {
        // If OnlineUserCommander2D does not exist yet, the create message is cached under this
        // method name instead of being applied.
        if (OnlineUserCommander2D.IsExsit)
        {
            OnlineUserCommander2D.Instance.CreateArmyByRemoteData(_data);
        }
        else
        {
            UnitNetMessageCacheManager.Instance.CacheUnitCreateMessage("GetCreateUnit", _data);
        }
    }

    //for online AutoDeploy
    public void SendCreateUnitWithTarPos(string _unitCode, int _armyLevel, Vector3 _startPos, Vector3 _tarPos, string _armyUniqueName)
    {
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;
        //_data=unitCode+armyLevel+startPos+tarPos++armyUniqueName
        string _data = _unitCode + "|" + _armyLevel + "|" + _startPos.x.ToString(CultureInfo.InvariantCulture) + "|" + _startPos.y.ToString(CultureInfo.InvariantCulture) + "|" + _startPos.z.ToString(CultureInfo.InvariantCulture) + "|" + _tarPos.x.ToString(CultureInfo.InvariantCulture) + "|" + _tarPos.y.ToString(CultureInfo.InvariantCulture) + "|" + _tarPos.z.ToString(CultureInfo.InvariantCulture) + "|" + _armyUniqueName;
        // Same layout as SendCreateUnit with the target position's three coordinates inserted
        // before the name, nine fields in all. The receiver is GCUWTP.
        SendMessageToAllPeersReliably("GCUWTP", _data);
    }

    /// <summary>
    /// Like GetCreateUnit, it builds the army through OnlineUserCommander2D if that exists, and
    /// otherwise caches the message under "GCUWTP".
    /// </summary>
    [RPC]
    public void GCUWTP(string _data)
    {
        if (OnlineUserCommander2D.IsExsit)
        {
            OnlineUserCommander2D.Instance.CreateArmyByRemoteDataWithTarPos(_data);
        }
        else
        {
            UnitNetMessageCacheManager.Instance.CacheUnitCreateMessage("GCUWTP", _data);
        }

    }
    #endregion

    #region [AirSuport]
    public void SendCreateSupportMark(Vector3 _tarPos)
    {
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;
        // Format is "x|y|z" in invariant culture. The receiver rebuilds the vector and places a
        // smoke mark there.
        string _data = _tarPos.x.ToString(CultureInfo.InvariantCulture) + "|" + _tarPos.y.ToString(CultureInfo.InvariantCulture) + "|" + _tarPos.z.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetCreateSupportMark", _data);
    }

    [RPC]
    public void GetCreateSupportMark(string _data)
    {
        string[] _dataArr = _data.Split('|');
        Vector3 _tarPos = Vector3.zero;
        _tarPos.x = float.Parse(_dataArr[0], CultureInfo.InvariantCulture);
        _tarPos.y = float.Parse(_dataArr[1], CultureInfo.InvariantCulture);
        _tarPos.z = float.Parse(_dataArr[2], CultureInfo.InvariantCulture);
        ExplosionManager.instance.MakeMarkSmoke(_tarPos.GetVisableZ());
    }
    #endregion

    #region [MineSync]
    //SynState
    public void SendCreateMine(string _data)
    {
        // The mine payload is forwarded unchanged, and only during a fight. MineManager builds the
        // payload and parses it on receipt.
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;
        SendMessageToAllPeersReliably("GetCreateMine", _data);
    }
    [RPC]
    public void GetCreateMine(string _data)
    {
        MineManager.Inst.GetCreateMineMessage(_data);
    }

    public void SendMineSweep(Mine _mine)
    {
        // Side is sent as 1 for A and 0 for B, followed by the mine's UniqueID. Trigger messages
        // also append the unit id.
        int _isA = (_mine.IsA) ? 1 : 0;
        string _data = _isA + "|" + _mine.UniqueID;
        SendMessageToAllPeersReliably("GetMineSweep", _data);
    }

    [RPC]
    public void GetMineSweep(string _data)
    {
        MineManager.Inst.SynMineSweep(_data);
    }

    public void SendTriggerMine(Mine _mine, string _unitID)
    {
        int _isA = (_mine.IsA) ? 1 : 0;
        string _data = _isA + "|" + _mine.UniqueID + "|" + _unitID;
        SendMessageToAllPeersReliably("GetTriggerMine", _data);
    }

    [RPC]
    public void GetTriggerMine(string _data)
    {
        MineManager.Inst.SynTriggerMine(_data);
    }
    #endregion

    #region [ExpSync]
    /// <summary>
    /// Format is "side|id|level", where side is "1" for A and "0" for B.
    /// </summary>
    public void SendLevel(bool _isA, string _ID, int level)
    {
        string _data = _isA ? "1" : "0";
        _data += "|" + _ID + "|" + level;
        SendMessageToAllPeersReliably("RemoteInGameLevel", _data);
    }
    [RPC]
    public void RemoteInGameLevel(string _data)
    {
        string[] datas = _data.Split('|');
        bool _isA = (datas[0] == "1") ? true : false;
        string _ID = datas[1];
        int _level = int.Parse(datas[2]);
        BasicUnit _unit = null;
        // Side "1", which the sender uses for A, selects the local ObjectPoolB, and "0" selects
        // ObjectPoolA. An unknown id is ignored.
        Dictionary<string, BasicUnit> _pool = _isA ? UnitManager2D.Instance.ObjectPoolB : UnitManager2D.Instance.ObjectPoolA;

        if (_pool.TryGetValue(_ID, out _unit))
        {
            _unit.RemoteLevel(_level);
        }
    }
    #endregion

    #region Health
    /// <summary>
    /// Format is "side|id|health|netTime". The time comes from NetWorkTime, not
    /// realtimeSinceStartup, so it follows the active backend's clock.
    /// </summary>
    public void SendHealth(bool _isA, string _ID, float _health)
    {
        string _data = _isA ? "1" : "0";
        //_data=  A/B  + number+NetworkTime
        _data += "|" + _ID + "|" + _health.ToString(CultureInfo.InvariantCulture) + "|" + _instance.NetWorkTime.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("RemoteHealth", _data);
    }

    [RPC]
    public void RemoteHealth(string _data)
    {
        string[] datas = _data.Split('|');
        bool _isA = (datas[0] == "1") ? true : false;
        string _ID = datas[1];
        float _currHealth = float.Parse(datas[2], CultureInfo.InvariantCulture);
        double _synTime = double.Parse(datas[3], CultureInfo.InvariantCulture);
        BasicUnit _unit = null;
        Dictionary<string, BasicUnit> _pool = _isA ? UnitManager2D.Instance.ObjectPoolB : UnitManager2D.Instance.ObjectPoolA;

        if (_pool.TryGetValue(_ID, out _unit))
        {
            // The unit receives both the health value and the send time, and it decides how to
            // reconcile them.
            _unit.RemoteSynHealth(_currHealth, _synTime);
        }

    }
    #endregion
    #region [GAMERESULT]
    /// <summary>
    /// Sent only while IS_IN_FIGHT. Format is "result|waitState|totalFightTime", with both enums
    /// sent as integers.
    /// </summary>
    public void SendGameResult(OnlineFightResult _result)
    {
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
            return;
        //send
        string _data;
        _data = ((int)_result).ToString();
        _data += "|" + (int)FightingManager.Inst.WaitState + "|" + PlayerCommander2D.Instance.TotalFightTime;
        SendMessageToAllPeersReliably("GetGameResult", _data);
    }

    [RPC]
    public void GetGameResult(string _data)
    {
        string[] _results = _data.Split('|');
        int _int = int.Parse(_results[0]);
        WaitState _waitState = (WaitState)(int.Parse(_results[1]));
        OnlineFightResult _result = (OnlineFightResult)_int;
        int _fightTime = int.Parse(_results[2]);
        Debug.Log("OnlineFightResult >>>" + _data + "        remote waitState :" + _waitState + "   totalFightTime :" + _fightTime);

        OppositeCommander2D.Instance.ResetGameTime(_fightTime);

        // The peer's wait states map to their Be* counterparts here. Any other value leaves the
        // local WaitState unchanged.
        switch (_waitState)
        {
            case WaitState.Wait: FightingManager.Inst.WaitState = WaitState.BeWait; break;
            case WaitState.Cancel: FightingManager.Inst.WaitState = WaitState.BeCancel; break;
        }

        // The result comes from the sender's point of view, so it is inverted: a remote Lose means
        // a local win, and a remote Win means a local loss. Planish and unknown values both lead
        // to GamePlanish.
        switch (_result)
        {
            case OnlineFightResult.Lose:
                FightingManager.Inst.GameWin();
                break;
            case OnlineFightResult.Planish:
                FightingManager.Inst.GamePlanish();
                break;
            case OnlineFightResult.Win:
                FightingManager.Inst.GameLost();
                break;
            // When the opponent surrenders, a dialog is shown, the fight ends, and the game
            // finishes as a Win after a delay of 2 seconds.
            case OnlineFightResult.Surrender:
                string _message = "OPPONENT SURRENDERED!";
                GameUIMgr.Instance.PopMessageDialog(0.5f, LanguageManager.Inst.GetText(_message), 40);
                FightingManager.Inst.EndFight();
                FightingManager.Inst.FinishGameDelay(FightResult.Win, 2f);
                break;
            default: FightingManager.Inst.GamePlanish(); break;
        }
    }
    #endregion
    #region [TowerObstacleCalibrateSync]
    /// <summary>
    /// The calibration request and response payloads pass through unchanged. AutoPositionCalibrator
    /// builds and reads them.
    /// </summary>
    public void SendCalibrateRequest(string _data)
    {
        SendMessageToAllPeersReliably("GetCalibrateRequest", _data);
    }
    [RPC]
    public void GetCalibrateRequest(string _data)
    {
        // A calibration message that arrives while no AutoPositionCalibrator exists is dropped,
        // not cached.
        if (AutoPositionCalibrator.IsExsit)
        {
            AutoPositionCalibrator.Inst.HandleCalibrateRequest(_data);
        }
    }

    public void SendCalibrateResponse(string _data)
    {
        SendMessageToAllPeersReliably("GetCalibrateResponse", _data);
    }
    [RPC]
    public void GetCalibrateResponse(string _data)
    {
        if (AutoPositionCalibrator.IsExsit)
        {
            AutoPositionCalibrator.Inst.HandleCalibrateResponse(_data);
        }
    }

    public void SendCalibrateWaypointRequest(string _data)
    {
        SendMessageToAllPeersReliably("GetCalibrateWaypointRequest", _data);
    }
    [RPC]
    public void GetCalibrateWaypointRequest(string _data)
    {
        if (AutoPositionCalibrator.IsExsit)
        {
            AutoPositionCalibrator.Inst.HandleCalibrateWaypointRequest(_data);
        }
    }

    public void SendCalibrateWaypointResponse(string _data)
    {
        SendMessageToAllPeersReliably("GetCalibrateWaypointResponse", _data);
    }
    [RPC]
    public void GetCalibrateWaypointResponse(string _data)
    {
        if (AutoPositionCalibrator.IsExsit)
        {
            AutoPositionCalibrator.Inst.HandleCalibrateWaypointResponse(_data);
        }
    }

    #endregion

    /// <summary>
    /// Path payloads are opaque here. OnlineUserCommander2D must exist on the receiver, because
    /// these handlers neither check for it nor cache.
    /// </summary>
    public void SendAddPathPoints(string _data)
    {
        SendMessageToAllPeersReliably("GetAddPathPoints", _data);
    }

    [RPC]
    public void GetAddPathPoints(string _data)
    {
        OnlineUserCommander2D.Instance.GetAddPathPoints(_data);
    }

    public void SendSetPathPoints(string _data)
    {
        SendMessageToAllPeersReliably("GetSetPathPoints", _data);
    }

    [RPC]
    public void GetSetPathPoints(string _data)
    {
        OnlineUserCommander2D.Instance.GetSetPathPoints(_data);
    }

    /// <summary>
    /// Format is "id|sendTime", with sendTime in realtimeSinceStartup. The receiver's
    /// HandleClearPathData parses it.
    /// </summary>
    public void SendClearPath(string _ID)
    {
        string _data = _ID + "|" + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersReliably("GetClearPath", _data);
    }

    [RPC]
    public void GetClearPath(string _data)
    {
        OnlineUserCommander2D.Instance.HandleClearPathData(_data);
    }
    /// <summary>
    /// '^' separates the collected point data from the NetWorkTime stamp, so the point data itself
    /// may contain '|'. This is the only message sent through the unreliable dispatcher.
    /// </summary>
    public void SendNextWayPoint()
    {
        string _data = OnlinePathPointCollector.Inst.CollectNextPointsData() + '^' + NetWorkTime.ToString(CultureInfo.InvariantCulture);
        SendMessageToAllPeersUnreliably("GetNextWayPoint", _data);
    }

    [RPC]
    public void GetNextWayPoint(string _data)
    {
        if (!string.IsNullOrEmpty(_data))
        {
            string[] _datas = _data.Split('^');
            // The message is handled only when it splits into exactly two parts. An empty message
            // or one with extra '^' separators is ignored.
            if (_datas.Length == 2)
            {
                double _timeStamp = double.Parse(_datas[1], CultureInfo.InvariantCulture);
                OnlinePathPointCollector.Inst.DispatchNextPointData(_datas[0], _timeStamp);
            }
        }
    }
    #region [PauseSync]
    /// <summary>
    /// Pause is sent as "1" for paused and "0" for resumed.
    /// </summary>
    public void SendFightingPaused(bool _isPaused)
    {
        string _data = _isPaused ? "1" : "0";
        Debug.Log("SendFightingPaused :" + _data);
        Debug.Log("PhotonNetwork.offlineMode :" + PhotonNetwork.offlineMode + "   PhotonNetwork.connected:" + PhotonNetwork.connected);
        SendMessageToAllPeersReliably("GetFightingPaused", _data);
    }
    [RPC]
    public void GetFightingPaused(string _data)
    {
        bool _state = _data == "1" ? true : false;
        Debug.Log("GetFightingPaused :" + _state);
        // The remote pause state reaches listeners only as the "RemoteFightingPaused" event. This
        // method does not pause anything itself.
        Messenger<bool>.Broadcast("RemoteFightingPaused", _state);
    }
    #endregion
    /// <summary>
    /// Format is "unitId|bornPointId". The message carries no timestamp.
    /// </summary>
    public void SendTowerBind(string _unitID, string _bornPointID)
    {
        string _data = _unitID + "|" + _bornPointID;
        SendMessageToAllPeersReliably("GetTowerBind", _data);
    }

    [RPC]
    public void GetTowerBind(string _data)
    {
        string[] _datas = _data.Split('|');
        string _unitID = _datas[0];
        string _bornPointID = _datas[1];
        BasicUnit _unit = null;
        Debug.LogWarning(Time.time + "  GetTowerBind >>>" + _data);
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_unitID, out _unit))
        {
            OnlineUserCommander2D.Instance.HandleTowerBindData(_unit, _bornPointID);
        }
        else if (!UnitManager2D.Instance.IsDestroyed(_unitID, false))
        {
            // The message has no timestamp, so the receiver's level time is used as the cache
            // timestamp.
            UnitNetMessageCacheManager.Instance.CacheUnitMessage(_unitID, "GetTowerBind", _data, Time.timeSinceLevelLoad);
        }

    }

    /// <summary>
    /// Picks a transport from the first game state that matches. In any other state the message is
    /// silently not sent.
    /// </summary>
    private void SendMessageToAllPeersReliably(string methodName, string param)
    {
        if (GlobalStateKeeper.Instance.IsInState(GameState.OFFLINE))
        {
            // Offline, the named Get method is invoked on this same object, so single-player code
            // runs the handler locally. Reflection requires the method to be public.
            MethodInfo _method = this.GetType().GetMethod(methodName);
            _method.Invoke(this, new object[] { param });
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.PHOTON))
        {
            // With Photon, the RPC goes only to other players, and nothing is sent in offline mode
            // or while disconnected.
            if (!PhotonNetwork.offlineMode && PhotonNetwork.connected)
                photonView.RPC(methodName, PhotonTargets.Others, param);
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER))
        {
            GameCenterMultiplayerBinding.sendMessageToAllPeers(gameObject.name, methodName, param, true);
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.GOOGLEPLAY))
        {
            GPGSController.inst.SendMessageToAllPeerReliable(this.gameObject.name, methodName, param);
        }
    }

    /// <summary>
    /// Same routing as the reliable dispatcher. Game Center and Google Play get their unreliable
    /// send here, and Photon still goes through photonView.RPC.
    /// </summary>
    private void SendMessageToAllPeersUnreliably(string methodName, string param)
    {
        if (GlobalStateKeeper.Instance.IsInState(GameState.OFFLINE))
        {
            MethodInfo _method = this.GetType().GetMethod(methodName);
            _method.Invoke(this, new object[] { param });
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.PHOTON))
        {
            if (!PhotonNetwork.offlineMode && PhotonNetwork.connected)
                photonView.RPC(methodName, PhotonTargets.Others, param);
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER))
        {
            GameCenterMultiplayerBinding.sendMessageToAllPeers(gameObject.name, methodName, param, false);
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.GOOGLEPLAY))
        {
            GPGSController.inst.SendMessageToAllPeerUnReliable(this.gameObject.name, methodName, param);
        }
    }

    /// <summary>
    /// Tells the peer that this side finished loading. The receiver rebroadcasts it locally as
    /// "RemoteLevelLoaded".
    /// </summary>
    public void SendOnLevelWasLoaded()
    {
        SendMessageToAllPeersReliably("GetOnLevelWasLoaded", string.Empty);
    }
    [RPC]
    public void GetOnLevelWasLoaded(string _data)
    {
        Messenger<string>.Broadcast("RemoteLevelLoaded", _data);
    }

    #region [SurpriseSync]
    /// <summary>
    /// The peer's lost-unit experience and lost count arrive as plain integer strings. They
    /// overwrite the local totals through the PlayerCommander2D setters.
    /// </summary>
    public void SendLostUnitExp(int _value)
    {
        SendMessageToAllPeersReliably("GetLostUnitExp", _value.ToString());
    }
    [RPC]
    public void GetLostUnitExp(string _data)
    {
        int _value = int.Parse(_data);
        PlayerCommander2D.Instance.SetTotalUnitExpGain(_value);
    }
    public void SendLostNum(int _value)
    {
        SendMessageToAllPeersReliably("GetLostNum", _value.ToString());
    }
    [RPC]
    public void GetLostNum(string _data)
    {
        int _value = int.Parse(_data);
        PlayerCommander2D.Instance.SetKillNum(_value);
    }
    #endregion

    /// <summary>
    /// Round-trip test: the request carries the sender's Time.time, and the peer appends its own
    /// time.
    /// </summary>
    public void SendTestRequest()
    {
        SendMessageToAllPeersReliably("GetTestRequest", Time.time.ToString());
    }

    [RPC]
    public void GetTestRequest(string _message)
    {
        _message = " Request Time :" + _message;
        // The response goes back through the reliable dispatcher to all peers. The original sender
        // logs it with its own time on arrival.
        SendTestResponse(_message);
    }
    public void SendTestResponse(string _message)
    {
        _message += " Remote:" + Time.time;

        SendMessageToAllPeersReliably("GetTestResponse", _message);
    }

    [RPC]
    public void GetTestResponse(string _message)
    {
        _message = "Response Time :" + Time.time + _message;
        Debug.Log(_message);
    }
    /// <summary>
    /// Format is "id|direction", where direction is the UnitDirection enum as an integer. Only
    /// units in ObjectPoolB are updated.
    /// </summary>
    [RPC]
    public void Remote_SynFaceDir(string _data)
    {
        string[] _datas = _data.Split('|');
        string _ID = _datas[0];
        UnitDirection _faceDir = (UnitDirection)(int.Parse(_datas[1]));

        BasicUnit _unit = null;
        if (UnitManager2D.Instance.ObjectPoolB.TryGetValue(_ID, out _unit))
        {
            _unit.ResetFaceDir(_faceDir);
        }
    }

    public void SynFaceDir(string _ID, UnitDirection _faceDir)
    {
        string _data = _ID + '|' + (int)_faceDir;
        SendMessageToAllPeersReliably("Remote_SynFaceDir", _data);
    }
}
