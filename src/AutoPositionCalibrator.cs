/*
 * Keeps the other side's hidden units near the positions their owner reports. Every INTERVAL
 * seconds ScanIdleMovableUnit walks ObjectPoolB and picks ground movable units that are idle or
 * attacking, out of view, and moved since their last correction. Each picked unit is marked
 * pending in calibratingRecord with its current position, and the ids go out in one of two
 * requests. The peer answers from ObjectPoolA through HandleCalibrateRequest or
 * HandleCalibrateWaypointRequest. HandleCalibrateResponse or HandleCalibrateWaypointResponse then
 * move a unit only if it is still pending, unmoved and hidden, record the new position in
 * preCalibrateRecord, and clear the pending mark, which otherwise expires after TIMEOUT seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

public class AutoPositionCalibrator : MonoBehaviour
{
    /// <summary>
    /// The scan stops adding ids once idleUnitIDList holds more than this many. The check runs
    /// before each unit, so up to seven ids can be collected, and waypointIDList is not counted.
    /// </summary>
    const int MAX_NUM_ONCE = 6;
    /// <summary>
    /// Seconds an id stays in calibratingRecord waiting for a response before
    /// _RemoveFromCalibrating drops it, which lets later scans request that unit again.
    /// </summary>
    const float TIMEOUT = 3f;
    /// <summary>
    /// Delay before the first scan and the period between scans, both in seconds.
    /// </summary>
    const float INTERVAL = 2f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; IsExsit reports whether an instance is live.
    /// </summary>
    public static AutoPositionCalibrator Inst = null;

    /// <summary>
    /// Last position each unit was moved to, keyed by game object name. A unit still standing there
    /// is not requested again (see IsPositionChanged).
    /// </summary>
    Dictionary<string, Vector3> preCalibrateRecord = null;

    /// <summary>
    /// Units with a request in flight, keyed by name, holding their position at request time. A
    /// response is applied only if the unit is still at that x and y.
    /// </summary>
    Dictionary<string, Vector3> calibratingRecord = null;

    ScreenInformation battlefieldScreen;

    void Awake()
    {
        Inst = this;
        // The dictionaries are built here so they exist before Start schedules the first scan.
        preCalibrateRecord = new Dictionary<string, Vector3>();
        calibratingRecord = new Dictionary<string, Vector3>();
        Messenger.AddListener("GameEndEvent", OnGameEnd);
    }

    void Start()
    {
        battlefieldScreen = ScreenInformation.BattlefieldScreen;
        // Calls ScanIdleMovableUnit by name after INTERVAL seconds and then every INTERVAL
        // seconds, until OnGameEnd cancels it.
        InvokeRepeating("ScanIdleMovableUnit", INTERVAL, INTERVAL);
    }

    void OnDestroy()
    {
        // Unsubscribes so the messenger no longer calls OnGameEnd on a destroyed component.
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
        Inst = null;
    }

    void OnGameEnd()
    {
        // Stops the repeating scan and any pending timeout coroutines; entries already in
        // calibratingRecord stay where they are.
        CancelInvoke();
        StopAllCoroutines();
    }

    public static bool IsExsit
    {
        get { return Inst != null; }
    }

    /// <summary>
    /// Treats a missing unit, a unit without a transform, or the absence of the in-game camera as
    /// hidden. Otherwise hidden means in fog or at a point the battlefield screen does not show.
    /// </summary>
    bool IsHide(BasicUnit _unit)
    {
        if (_unit == null || _unit.transform == null || !InGameCameraControl.IsExsit)
        {
            return true;
        }
        bool isVisable = battlefieldScreen.IsPointVisable(_unit.transform.position);
        return (_unit.IsInFog || !isVisable);
    }

    /// <summary>
    /// True when the unit has no record yet or its x or y differs from the recorded one; z is
    /// ignored because IsSamePos compares only x and y.
    /// </summary>
    bool IsPositionChanged(string _unitID, Vector3 _curPos)
    {
        bool IsChanged = true;
        Vector3 rec = Vector3.zero;
        if (preCalibrateRecord.TryGetValue(_unitID, out rec))
        {
            if (IsSamePos(rec, _curPos))
            {
                IsChanged = false;
            }
        }
        return IsChanged;
    }

    bool TryParseCoord(string _str, out float _value)
    {
        // Parses with the invariant culture so "12.5" reads the same on any locale and allows
        // thousands separators. NaN and infinities are rejected, so they never reach a transform.
        return float.TryParse(_str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _value) && !float.IsNaN(_value) && !float.IsInfinity(_value);
    }

    /// <summary>
    /// Exact float comparison of x and y only, so a unit that differs just in z counts as the same
    /// position.
    /// </summary>
    bool IsSamePos(Vector3 _pos1, Vector3 _pos2)
    {
        if (_pos1.x == _pos2.x && _pos1.y == _pos2.y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A unit qualifies when no request is pending for it and it has either moved away from its
    /// last corrected position or was never corrected.
    /// </summary>
    bool IsNeedCalibrate(BasicUnit unit)
    {
        if (unit == null || unit.gameObject == null)
        {
            return false;
        }
        string id = unit.gameObject.name;
        Vector3 curPos = unit.transform.position;
        bool IsInCali = IsInCalibrating(id);
        bool IsPosChanged = IsPositionChanged(id, curPos);
        return !IsInCali && IsPosChanged;
    }

    /// <summary>
    /// Sorts qualifying hidden ground units into two requests. Idle units and attackers not on the
    /// way go to the plain position request; attackers for which IsOnTheWay is true go to the
    /// waypoint request. Each chosen unit is marked pending with its current position and given a
    /// TIMEOUT expiry before the requests are sent.
    /// </summary>
    void ScanIdleMovableUnit()
    {
        List<string> idleUnitIDList = new List<string>();
        List<string> waypointIDList = new List<string>();
        Dictionary<string, BasicUnit> dic = UnitManager2D.Instance.ObjectPoolB;
        foreach (BasicUnit unit in dic.Values)
        {
            // Checked before each unit, so with MAX_NUM_ONCE of 6 the loop can add a seventh id
            // before breaking. Ids added to waypointIDList do not count toward this limit.
            if (idleUnitIDList.Count > MAX_NUM_ONCE)
            {
                break;
            }
            if (unit == null)
            {
                continue;
            }
            // Only ground movable units are considered; other unit kinds in the pool are skipped.
            if (unit is GroundMovableUnit)
            {
                GroundMovableUnit mUnit = (GroundMovableUnit)unit;
                if (mUnit.CurState == UnitState.Idle)
                {
                    if (IsHide(unit))
                    {
                        if (IsNeedCalibrate(unit))
                        {
                            string id = unit.gameObject.name;
                            idleUnitIDList.Add(id);
                            // Marking the unit pending here makes IsNeedCalibrate reject it on
                            // later scans until its response arrives or TIMEOUT elapses.
                            RecordToCalibrating(id, unit.transform.position);
                            StartCoroutine(_RemoveFromCalibrating(id));
                        }
                    }
                }
                else if (unit.CurState == UnitState.Attack)
                {
                    // Units moving along a path get the waypoint request, whose response carries
                    // both their current path point and the next one.
                    if (mUnit.IsOnTheWay())
                    {
                        if (IsHide(unit))
                        {
                            if (IsNeedCalibrate(unit))
                            {
                                string id = unit.gameObject.name;
                                waypointIDList.Add(id);
                                RecordToCalibrating(id, unit.transform.position);
                                StartCoroutine(_RemoveFromCalibrating(id));
                            }
                        }
                    }
                    else
                    {
                        if (IsHide(unit))
                        {
                            if (IsNeedCalibrate(unit))
                            {
                                string id = unit.gameObject.name;
                                idleUnitIDList.Add(id);
                                RecordToCalibrating(id, unit.transform.position);
                                StartCoroutine(_RemoveFromCalibrating(id));
                            }
                        }
                    }
                }
            }
        }
        // Each request is sent only when it has at least one id, so a scan with nothing to correct
        // sends nothing.
        if (idleUnitIDList.Count > 0)
        {
            RequestCalibrate(idleUnitIDList);
        }
        if (waypointIDList.Count > 0)
        {
            RequestCalibrateWaypoint(waypointIDList);
        }
    }

    bool IsInCalibrating(string _unitID)
    {
        return calibratingRecord.ContainsKey(_unitID);
    }

    bool TryGetCalibratingRecord(string _unitID, out Vector3 _recordPos)
    {
        return calibratingRecord.TryGetValue(_unitID, out _recordPos);
    }

    void RecordToCalibrating(string _unitID, Vector3 _curPos)
    {
        calibratingRecord[_unitID] = _curPos;
    }

    bool RemoveFromCalibrating(string _unitID)
    {
        return calibratingRecord.Remove(_unitID);
    }

    /// <summary>
    /// Runs once for each requested id. If a response has already removed the id, Remove returns
    /// false and nothing changes.
    /// </summary>
    IEnumerator _RemoveFromCalibrating(string _ID)
    {
        yield return new WaitForSeconds(TIMEOUT);
        RemoveFromCalibrating(_ID);
    }

    /// <summary>
    /// Joins ids with '|', e.g. ["u1","u2"] becomes "u1|u2", the form
    /// HandleCalibrateWaypointRequest splits on.
    /// </summary>
    void RequestCalibrateWaypoint(List<string> _list)
    {
        if (_list == null || _list.Count < 1)
        {
            return;
        }
        string ids = string.Empty;
        for (int i = 0; i < _list.Count; i++)
        {
            if (i == 0)
            {
                ids += _list[i];
            }
            else
            {
                ids += ("|" + _list[i]);
            }

        }
        NetworkManager_F.Instance.SendCalibrateWaypointRequest(ids);
    }

    /// <summary>
    /// Answers a waypoint request from the local pool. For each id found as a MovableUnit whose
    /// GetPosInfoOnMovePath succeeds, it appends "id,cx,cy,nx,ny" with one decimal, joining entries
    /// with '&amp;'. Unknown ids and units without path info are left out.
    /// </summary>
    public void HandleCalibrateWaypointRequest(string _data)
    {
        if (_data == null)
        {
            return;
        }
        System.Text.StringBuilder dataToSend = new System.Text.StringBuilder();
        bool IsFirstData = true;
        var objpool = UnitManager2D.Instance.ObjectPoolA;
        BasicUnit bUnit = null;
        string[] idList = _data.Split('|');
        for (int i = 0; i < idList.Length; i++)
        {
            if (objpool.TryGetValue(idList[i], out bUnit))
            {
                if (bUnit is MovableUnit)
                {
                    MovableUnit mUnit = (MovableUnit)bUnit;
                    Vector3 curPos;
                    Vector3 nextPos;
                    if (mUnit.GetPosInfoOnMovePath(out curPos, out nextPos))
                    {
                        // '&' goes before every entry except the first, so entries are separated
                        // with no trailing separator.
                        if (!IsFirstData)
                        {
                            dataToSend.Append("&");
                        }
                        else
                        {
                            IsFirstData = false;
                        }
                        dataToSend.Append(idList[i]);
                        dataToSend.Append(",");
                        // F1 with the invariant culture gives one decimal and a dot, e.g. 3.27
                        // becomes "3.3", which TryParseCoord reads back on the receiving side.
                        dataToSend.Append(curPos.x.ToString("F1", CultureInfo.InvariantCulture));
                        dataToSend.Append(',');
                        dataToSend.Append(curPos.y.ToString("F1", CultureInfo.InvariantCulture));

                        dataToSend.Append(",");
                        dataToSend.Append(nextPos.x.ToString("F1", CultureInfo.InvariantCulture));
                        dataToSend.Append(',');
                        dataToSend.Append(nextPos.y.ToString("F1", CultureInfo.InvariantCulture));
                    }
                }
            }
        }
        // Prefixes the sender's realtimeSinceStartup and '|', giving exactly one '|' as long as
        // ids contain none; the response handlers reject any other count. An empty body is still
        // sent.
        string data = Time.realtimeSinceStartup + "|" + dataToSend.ToString();
        NetworkManager_F.Instance.SendCalibrateWaypointResponse(data);
    }

    /// <summary>
    /// Applies waypoint answers to the other side's units. An "id,cx,cy,nx,ny" entry with exactly
    /// five fields is used only if the id is still pending, the unit is a MovableUnit still at the
    /// recorded x and y, and it is hidden. The unit then jumps onto its path at those two points.
    /// </summary>
    public void HandleCalibrateWaypointResponse(string _data)
    {
        if (string.IsNullOrEmpty(_data))
        {
            return;
        }
        string[] allDatas = _data.Split('|');
        // The first part is the sender's timestamp and is used only in this count check.
        if (allDatas.Length != 2)
        {
            return;
        }
        if (string.IsNullOrEmpty(allDatas[1]))
        {
            return;
        }
        var objpool = UnitManager2D.Instance.ObjectPoolB;
        BasicUnit bUnit = null;
        MovableUnit mUnit = null;
        string[] calibDatas = allDatas[1].Split('&');
        for (int i = 0; i < calibDatas.Length; i++)
        {
            string[] calibData = calibDatas[i].Split(',');
            if (calibData.Length == 5)
            {
                string id = calibData[0];
                Vector3 recPos = Vector3.zero;
                // An id whose pending mark has expired or was already answered is ignored, so late
                // or repeated responses do nothing.
                if (!TryGetCalibratingRecord(id, out recPos))
                {
                    continue;
                }
                if (objpool.TryGetValue(id, out bUnit))
                {
                    // unit to calibrate is MovableUnit
                    if (bUnit is MovableUnit)
                    {
                        mUnit = (MovableUnit)bUnit;
                    }
                    else
                    {
                        continue;
                    }

                    Vector3 newPos = bUnit.transform.position;
                    // If the unit has moved since the request, the reported position no longer
                    // matches its state, so it is left alone.
                    if (!IsSamePos(recPos, newPos))
                    {
                        continue;
                    }

                    // Correction is applied only while the unit is in fog or off-screen.
                    if (IsHide(mUnit))
                    {
                        float curX, curY, nextX, nextY;
                        // Any unparsable or non-finite coordinate skips the whole entry, and the
                        // unit stays pending until TIMEOUT.
                        if (!TryParseCoord(calibData[1], out curX) || !TryParseCoord(calibData[2], out curY)
                            || !TryParseCoord(calibData[3], out nextX) || !TryParseCoord(calibData[4], out nextY))
                        {
                            continue;
                        }
                        // z stays 0 in both points because only x and y are sent.
                        Vector3 movedCurPoint = new Vector3();
                        Vector3 movedNextPoint = new Vector3();
                        movedCurPoint.x = curX;
                        movedCurPoint.y = curY;
                        movedNextPoint.x = nextX;
                        movedNextPoint.y = nextY;
                        mUnit.JumpToPathPoint(movedCurPoint, movedNextPoint);
                        // Recording the corrected current point lets IsPositionChanged skip this
                        // unit until it moves away from there.
                        preCalibrateRecord[id] = movedCurPoint;
                        RemoveFromCalibrating(id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the same '|'-joined id list as RequestCalibrateWaypoint, but sends it as a plain
    /// position request.
    /// </summary>
    void RequestCalibrate(List<string> _list)
    {
        if (_list == null || _list.Count < 1)
        {
            return;
        }
        string ids = string.Empty;
        for (int i = 0; i < _list.Count; i++)
        {
            if (i == 0)
            {
                ids += _list[i];
            }
            else
            {
                ids += ("|" + _list[i]);
            }

        }
        NetworkManager_F.Instance.SendCalibrateRequest(ids);
    }

    /// <summary>
    /// Answers with "id,x,y" for each id found in the local pool with a transform, joined by
    /// '&amp;' and prefixed by the timestamp and '|'. Unlike the waypoint answer, it reports any
    /// unit kind.
    /// </summary>
    public void HandleCalibrateRequest(string _data)
    {
        if (_data == null)
        {
            return;
        }
        System.Text.StringBuilder dataToSend = new System.Text.StringBuilder();
        bool IsFirstData = true;
        var objpool = UnitManager2D.Instance.ObjectPoolA;
        BasicUnit bUnit = null;
        string[] idList = _data.Split('|');
        for (int i = 0; i < idList.Length; i++)
        {
            if (objpool.TryGetValue(idList[i], out bUnit) && bUnit.transform != null)
            {
                Vector3 curPos = bUnit.transform.position;
                if (!IsFirstData)
                {
                    dataToSend.Append("&");
                }
                else
                {
                    IsFirstData = false;
                }
                dataToSend.Append(idList[i]);
                dataToSend.Append(",");
                dataToSend.Append(curPos.x.ToString("F1", CultureInfo.InvariantCulture));
                dataToSend.Append(',');
                dataToSend.Append(curPos.y.ToString("F1", CultureInfo.InvariantCulture));
            }
        }
        string data = Time.realtimeSinceStartup + "|" + dataToSend.ToString();
        NetworkManager_F.Instance.SendCalibrateResponse(data);
    }

    /// <summary>
    /// Applies position answers. An entry of exactly three fields is used when the id is pending,
    /// the unit still sits at its recorded x and y, and it is hidden; CalibratePosition then moves
    /// the unit to (x, y, 0).
    /// </summary>
    public void HandleCalibrateResponse(string _data)
    {
        if (string.IsNullOrEmpty(_data))
        {
            return;
        }
        string[] allDatas = _data.Split('|');
        if (allDatas.Length != 2)
        {
            return;
        }
        if (string.IsNullOrEmpty(allDatas[1]))
        {
            return;
        }
        var objpool = UnitManager2D.Instance.ObjectPoolB; //B代表 对方的 unit pool
        BasicUnit bUnit = null;
        string[] calibDatas = allDatas[1].Split('&');
        for (int i = 0; i < calibDatas.Length; i++)
        {
            string[] calibData = calibDatas[i].Split(',');
            if (calibData.Length == 3)
            {
                string id = calibData[0];
                Vector3 recPos = Vector3.zero;
                if (!TryGetCalibratingRecord(id, out recPos))
                {
                    continue;
                }
                if (objpool.TryGetValue(id, out bUnit))
                {
                    Vector3 newPos = bUnit.transform.position;
                    if (!IsSamePos(recPos, newPos))
                    {
                        continue;
                    }

                    if (IsHide(bUnit))
                    {
                        float x, y;
                        if (!TryParseCoord(calibData[1], out x) || !TryParseCoord(calibData[2], out y))
                        {
                            continue;
                        }
                        Vector3 newPosToCali = new Vector3(x, y, 0f);
                        bUnit.CalibratePosition(newPosToCali);
                        // Stores the applied position and clears the pending mark, so the next
                        // scan requests this unit only after it moves again.
                        preCalibrateRecord[id] = newPosToCali;
                        RemoveFromCalibrating(id);
                    }
                }
            }
        }
    }
}
