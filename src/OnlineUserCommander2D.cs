/*
 * Turns pipe-delimited network messages into unit creation and path changes on units in
 * UnitManager2D.Instance.ObjectPoolB. A message for a unit that is not in that pool and is not
 * marked destroyed goes to UnitNetMessageCacheManager under its unit id and a method name. It is
 * replayed one frame after UnitManager2D raises UnitStartedEndEvent for that unit. On
 * GameStartEvent, NetworkManager_F.SYNPATHTYPE picks the sync strategy: in NET_SOLO it sets the
 * Photon serialize rate and network-instantiates one or two synchronizer prefabs, and in
 * SINGLE_PLAYER or ROBOT with Type6 it starts a repeating SendNextPointData timer instead. Awake
 * can be reached from both Unity and the Instance getter, so a flag makes its registrations happen
 * once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class OnlineUserCommander2D : MonoBehaviour {

    /// <summary>
    /// Used for two things: the Photon serialize rate for Type6 in NET_SOLO, and, as 1/5 = 0.2 s,
    /// the delay and repeat interval of SendNextPointData in single player or robot play.
    /// </summary>
    public static readonly int SEND_NEXT_POINT_RATE = 5;

    /// <summary>
    /// True only while an instance has registered itself in Awake and has not been destroyed.
    /// Unlike Instance, it never searches the scene.
    /// </summary>
    public static bool IsExsit {
        get {
            return _instance != null;
        }
    }

    public static OnlineUserCommander2D Instance {
        get {
            // Unity's bool conversion also treats a destroyed component as missing, so a stale
            // reference leads to a new scene search.
            if( !_instance ) {
                //根据类型搜索组件对象，如果没有任何组件对象那么将返回Null。
                _instance = GameObject.FindObjectOfType(typeof(OnlineUserCommander2D)) as OnlineUserCommander2D;
                // Awake is called here so that the event subscriptions exist even when the getter
                // runs before Unity's own Awake. The _awake flag then turns Unity's later call
                // into a no-op.
                _instance.Awake();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Per-instance guard so Awake's subscriptions and registration run at most once.
    /// </summary>
    private bool _awake = false;
    private static OnlineUserCommander2D _instance = null;

    private void Awake() {
        if( _awake ) return;
        _awake = true;

        _instance = this;

        // Both subscriptions are removed in OnDestroy. The add/remove pairs must stay matched, or
        // a destroyed commander would keep receiving callbacks.
        UnitManager2D.UnitStartedEndEvent += UnitStartedEnd;
        Messenger.AddListener("GameStartEvent",OnGameStart);
    }
    void Start() {
        // Replays, then clears, the unit-creation messages that UnitNetMessageCacheManager
        // buffered before this commander started.
        UnitNetMessageCacheManager.Instance.ReadAllCreateMessageAfterEnterBattleScene();
    }

    void OnDestroy() {
        UnitManager2D.UnitStartedEndEvent -= UnitStartedEnd;
        Messenger.RemoveListener("GameStartEvent",OnGameStart);

        // Clearing the static makes IsExsit report false and makes the Instance getter search
        // again.
        _instance = null;
    }

    /// <summary>
    /// Expects name|levelID|x|y|z|team. For example, "A|3|1.5|2|0|T" creates level 3 at (1.5,2,0).
    /// Fewer than six fields is ignored silently, extra fields are ignored, and a malformed number
    /// throws from Parse.
    /// </summary>
    public void CreateArmyByRemoteData(string _createData) {
        string[] Root_split = _createData.Split('|');
        if( Root_split.Length < 6 ) return;
        string _unitName = Root_split[0];
        int _levelID = int.Parse(Root_split[1]);

        Vector3 _bornP = Vector3.zero;
        // Invariant culture makes "1.5" parse the same on devices whose locale uses a comma as the
        // decimal separator.
        _bornP.x = float.Parse(Root_split[2],CultureInfo.InvariantCulture);
        _bornP.y = float.Parse(Root_split[3],CultureInfo.InvariantCulture);
        _bornP.z = float.Parse(Root_split[4],CultureInfo.InvariantCulture);

        string _teamType = Root_split[5];

        UnitFactory2D.Instance.CreateNetUnit(_unitName,_teamType,_levelID,_bornP);
    }

    /// <summary>
    /// Same layout as CreateArmyByRemoteData, with a target position in fields 5–7 and the team
    /// moved to field 8, so at least nine fields are required.
    /// </summary>
    public void CreateArmyByRemoteDataWithTarPos(string _createData) {
        string[] Root_split = _createData.Split('|');
        if( Root_split.Length < 9 ) return;
        string _unitName = Root_split[0];
        int _levelID = int.Parse(Root_split[1]);

        Vector3 _bornP = Vector3.zero;
        _bornP.x = float.Parse(Root_split[2],CultureInfo.InvariantCulture);
        _bornP.y = float.Parse(Root_split[3],CultureInfo.InvariantCulture);
        _bornP.z = float.Parse(Root_split[4],CultureInfo.InvariantCulture);

        Vector3 _tarP = Vector3.zero;
        _tarP.x = float.Parse(Root_split[5],CultureInfo.InvariantCulture);
        _tarP.y = float.Parse(Root_split[6],CultureInfo.InvariantCulture);
        _tarP.z = float.Parse(Root_split[7],CultureInfo.InvariantCulture);

        string _teamType = Root_split[8];

        UnitFactory2D.Instance.CreateNetUnit(_unitName,_teamType,_levelID,_bornP,_tarP);
    }

    /// <summary>
    /// Expects unitID|timestamp. The path is cleared only on a MovableUnit whose last received sync
    /// timestamp is strictly older. For example, a unit last stamped 10.0 ignores a message stamped
    /// 9.5 or 10.0, and accepts one stamped 10.2, which becomes its new stamp.
    /// </summary>
    public void HandleClearPathData(string _data) {
        string[] data = _data.Split('|');
        if( data.Length < 2 ) return;
        string unitID = data[0];
        float timeStampF = float.Parse(data[1],CultureInfo.InvariantCulture);
        Dictionary<string,BasicUnit> active = UnitManager2D.Instance.ObjectPoolB;

        BasicUnit unit = null;
        if( active.TryGetValue(unitID,out unit) ) {
            if( unit is MovableUnit && unit.LastReceivedSynPosTimestamp < timeStampF ) {
                (unit as MovableUnit).ClearPath();
                unit.SetLastReceivedSynPosTimestamp(timeStampF);
            }
        } else {
            // A unit that has not spawned yet gets the raw message cached. The method name string
            // is later looked up by reflection on NetworkManager_F, so it must match a public
            // method name there exactly.
            if( UnitManager2D.Instance.IsDestroyed(unitID, false) == false ) {
                UnitNetMessageCacheManager.Instance.CacheUnitMessage(unitID,"GetClearPath",_data,timeStampF);
            }
        }
    }
    /// <summary>
    /// Expects unitID|timestamp|points, with points written as "x,y&amp;x,y". Each point is
    /// appended to the existing path of a GroundMovableUnit, using the same strictly-newer
    /// timestamp rule as HandleClearPathData.
    /// </summary>
    public void GetAddPathPoints(string _data) {
        if( _data == string.Empty ) return;

        string[] data = _data.Split('|');
        if( data.Length < 3 ) return;
        string unitID = data[0];
        float _timeStampF = float.Parse(data[1],CultureInfo.InvariantCulture);
        string pointsStr = data[2];
        Dictionary<string,BasicUnit> active = UnitManager2D.Instance.ObjectPoolB;
        BasicUnit unit = null;
        if( active.TryGetValue(unitID,out unit) ) {
            // Other unit types are neither updated nor cached; the message is simply dropped.
            if( unit is GroundMovableUnit && unit.LastReceivedSynPosTimestamp < _timeStampF ) {
                Vector3[] pointList = ParsePointsData(pointsStr);
                foreach( Vector3 _point in pointList ) {
                    (unit as GroundMovableUnit).AddPathPoint(_point);
                }
                unit.SetLastReceivedSynPosTimestamp(_timeStampF);
            }
        } else {
            if( UnitManager2D.Instance.IsDestroyed(unitID, false) == false ) {
                // The whole original string is cached, so the replay parses it again from scratch.
                UnitNetMessageCacheManager.Instance.CacheUnitMessage(unitID,"GetAddPathPoints",_data,_timeStampF);
            }
        }
    }

    /// <summary>
    /// Same format and timestamp rule as GetAddPathPoints, but the path is replaced with the full
    /// parsed list in one call instead of appended point by point.
    /// </summary>
    public void GetSetPathPoints(string _data) {
        if( _data == string.Empty ) return;

        string[] data = _data.Split('|');
        if( data.Length < 3 ) return;
        string unitID = data[0];
        float _timeStampF = float.Parse(data[1],CultureInfo.InvariantCulture);
        string pointsStr = data[2];
        Dictionary<string,BasicUnit> _dic = UnitManager2D.Instance.ObjectPoolB;
        BasicUnit unit = null;
        if( _dic.TryGetValue(unitID,out unit) ) {
            if( unit is GroundMovableUnit && unit.LastReceivedSynPosTimestamp < _timeStampF ) {
                Vector3[] pointList = ParsePointsData(pointsStr);
                (unit as GroundMovableUnit).SetPathPoints(pointList);
                unit.SetLastReceivedSynPosTimestamp(_timeStampF);
            }
        } else {
            if( UnitManager2D.Instance.IsDestroyed(unitID, false) == false ) {
                UnitNetMessageCacheManager.Instance.CacheUnitMessage(unitID,"GetSetPathPoints",_data,_timeStampF);
            }
        }
    }

    /// <summary>
    /// Splits on '&amp;', then on ',', and always sets z to 0. Entries with fewer than two values,
    /// such as an empty string from a trailing '&amp;', are skipped, and values after the second
    /// are ignored. For example, "1,2&amp;bad&amp;3.5,4" yields (1,2,0) and (3.5,4,0).
    /// </summary>
    private Vector3[] ParsePointsData(string pointsStr) {
        string[] strArr = pointsStr.Split('&');
        List<Vector3> retList = new List<Vector3>(strArr.Length);
        for( int i = 0; i < strArr.Length; i++ ) {
            string _str = strArr[i];
            string[] pointData = _str.Split(',');
            if( pointData.Length < 2 ) continue;
            float x = float.Parse(pointData[0],CultureInfo.InvariantCulture);
            float y = float.Parse(pointData[1],CultureInfo.InvariantCulture);
            retList.Add(new Vector3(x,y,0));
        }
        return retList.ToArray();
    }

    public void HandleTowerBindData(BasicUnit _unit,string _middleBornPointID) {
        // The string is parsed as an x coordinate and matched against born point positions. It is
        // not looked up as an identifier.
        float middleBornPointPosX = float.Parse(_middleBornPointID,CultureInfo.InvariantCulture);

        MiddleBornPoint p = null;
        float minDiff = float.MaxValue;
        // Linear scan for the non-null born point whose x is closest. Ties keep the earlier point
        // because the comparison is strict.
        foreach( MiddleBornPoint item in BornPointMgr.Instance.AllBornPointList ) {
            if( item != null && item.transform != null ) {
                Vector3 pos = item.transform.position;
                float currDiff = Mathf.Abs(pos.x - middleBornPointPosX);
                if( currDiff < minDiff ) {
                    minDiff = currDiff;
                    p = item;
                }
            }
        }
        // Binds only within 1 unit on x. For example, with points at x=0 and x=5, the input "4.6"
        // binds the x=5 point, while "2.5" binds nothing.
        if( minDiff < 1f && p!=null) {
            p.BindTowerUnit(_unit);
        }
    }

    void UnitStartedEnd(BasicUnit _unit) {
        // Units whose IsA is true never get their cached messages replayed through this path.
        if(!_unit.IsA) StartCoroutine(_ReadCacheUnitMessage(_unit));
    }

    IEnumerator _ReadCacheUnitMessage(BasicUnit _unit) {
        // Waits one frame before replaying. The null check covers a unit destroyed during that
        // frame. The cache key is gameObject.name, which must equal the unitID used when the
        // message was cached.
        yield return null;
        if( _unit != null ) {
            UnitNetMessageCacheManager.Instance.ReadUnitMessageCache(_unit.gameObject.name);
        }
    }

    void CreateTransInspetor() {
        // PhotonNetwork.Instantiate loads the prefab by resource name, so this string must match a
        // prefab under a Resources folder. The same applies to the three methods below.
        PhotonNetwork.Instantiate("TransInspetor2D",UnityEngine.Vector3.zero,UnityEngine.Quaternion.identity,0);
    }

    void CreatePositionSynchronizer() {
        PhotonNetwork.Instantiate("PositionSynchronizer",UnityEngine.Vector3.zero,UnityEngine.Quaternion.identity,0);
    }

    void CreatePositionSynchronizer2() {
        PhotonNetwork.Instantiate("PositionSynchronizer2",UnityEngine.Vector3.zero,UnityEngine.Quaternion.identity,0);
    }

    void CreateNextPointInspetor() {
        PhotonNetwork.Instantiate("NextPointInspetor",UnityEngine.Vector3.zero,UnityEngine.Quaternion.identity,0);
    }

    /// <summary>
    /// Strategy table for NET_SOLO: Type2 uses rate 5 and TransInspetor2D; Type3 uses rate 6 and
    /// PositionSynchronizer; Type4 uses rate 10 and PositionSynchronizer2; Type5 uses rate 5 and
    /// both Type2's and Type4's objects; Type6 uses SEND_NEXT_POINT_RATE and NextPointInspetor. Any
    /// other type creates nothing.
    /// </summary>
    private void OnGameStart() {
        if( GlobalStateKeeper.Instance.IsInState(GameState.NET_SOLO) ) {
            if( NetworkManager_F.SYNPATHTYPE == SynPointType.Type2 ) {
                PhotonNetwork.sendRateOnSerialize = 5;
                CreateTransInspetor();
            } else if( NetworkManager_F.SYNPATHTYPE == SynPointType.Type3 ) {
                PhotonNetwork.sendRateOnSerialize = 6;
                CreatePositionSynchronizer();
            } else if( NetworkManager_F.SYNPATHTYPE == SynPointType.Type4 ) {
                PhotonNetwork.sendRateOnSerialize = 10;
                CreatePositionSynchronizer2();
            } else if( NetworkManager_F.SYNPATHTYPE == SynPointType.Type5 ) {
                PhotonNetwork.sendRateOnSerialize = 5;
                CreateTransInspetor();
                CreatePositionSynchronizer2();
            } else if( NetworkManager_F.SYNPATHTYPE == SynPointType.Type6 ) {
                PhotonNetwork.sendRateOnSerialize = SEND_NEXT_POINT_RATE;
                CreateNextPointInspetor();
            }
        } else if( GlobalStateKeeper.Instance.IsInState(GameState.SINGLE_PLAYER)
            ||GlobalStateKeeper.Instance.IsInState(GameState.ROBOT) ) {
            if(NetworkManager_F.SYNPATHTYPE == SynPointType.Type6) {
                float t = 1f/SEND_NEXT_POINT_RATE;
                // InvokeRepeating finds the method by its string name, so renaming
                // SendNextPointData would silently stop the timer. With t = 0.2, the first call
                // comes 0.2 s after game start.
                InvokeRepeating("SendNextPointData",t,t);
            }
        }
    }

    void SendNextPointData() {
        // The timer keeps running for the commander's lifetime, and this state check decides on
        // each call whether anything is actually sent.
        if( GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE|GameState.IS_IN_FIGHT) ) {
            NetworkManager_F.Instance.SendNextWayPoint();
        }
    }

}
