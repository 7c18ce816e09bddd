/*
 * Packs the local side's unit movement and health into compact strings and applies the peer's
 * strings to the other side's units. NextPointInspetor is the Photon observer: on the owning
 * client each serialization writes CollectNextPointsData, and on other clients it reads the string
 * and passes it, with the message timestamp, to DispatchNextPointData. OnlinePathPointCollector is
 * a lazily created singleton. It keeps a queue of path points for each unit, which
 * SynUnitPathPoint sends a few at a time in round-robin order, and a running average of message
 * delay that both position and next-point dispatch update. Entries use '&' between units, '|'
 * between fields and ',' between x and y, each number written with one decimal in the invariant
 * culture.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Globalization;

public class NextPointInspetor : Photon.MonoBehaviour
{
    new void Awake()
    {
        // Makes this component the one the view observes, so Photon calls OnPhotonSerializeView on
        // it, and switches to unreliable sync.
        photonView.observed = this;
        photonView.synchronization = ViewSynchronization.Unreliable;
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Only the owner writes and only remote copies read; an owned view ignores reading, and a
        // remote one writes nothing.
        if (photonView.isMine)
        {
            if (stream.isWriting)
            {
                stream.SendNext(OnlinePathPointCollector.Inst.CollectNextPointsData());
            }
        }
        else
        {
            if (stream.isReading)
            {
                // The cast expects the peer to have sent the string produced by
                // CollectNextPointsData.
                string posData = (string)stream.ReceiveNext();
                OnlinePathPointCollector.Inst.DispatchNextPointData(posData, info.timestamp);
            }
        }
    }
}

/// <summary>
/// Holds the pending path points for one unit, named by id; SynUnitPathPoint takes them from the
/// front.
/// </summary>
public class UnitPath
{
    public string id;
    public Queue<Vector3> pointQueue;

    public UnitPath(string _id)
    {
        id = _id;
        pointQueue = new Queue<Vector3>();
    }
}

public class OnlinePathPointCollector
{
    /// <summary>
    /// Number of delay samples held in delayCache, capped at its length of 20.
    /// </summary>
    int cacheCnt = 0;
    static OnlinePathPointCollector _inst = null;

    /// <summary>
    /// One entry per unit id. SynUnitPathPoint rotates this list, so its order changes as points
    /// are sent.
    /// </summary>
    LinkedList<UnitPath> unitPathList = new LinkedList<UnitPath>();

    /// <summary>
    /// Recent delays, newest first at index 0. CalcAvgDelay shifts older samples up and drops the
    /// twentieth.
    /// </summary>
    double[] delayCache = new double[20];
    /// <summary>
    /// The value AvgDelay reports until the first sample arrives.
    /// </summary>
    double avgDelay = 0.5f;

    /// <summary>
    /// Private, so Inst is the only way to obtain an instance.
    /// </summary>
    OnlinePathPointCollector()
    {
        for (int i = 0; i < delayCache.Length; i++)
        {
            delayCache[i] = 0f;
        }
    }

    public double AvgDelay { get { return avgDelay; } }

    public static OnlinePathPointCollector Inst
    {
        get
        {
            // Created on first access; later calls return the same object.
            if (_inst == null)
            {
                _inst = new OnlinePathPointCollector();
            }
            return _inst;
        }
    }

    /// <summary>
    /// Linear search by id. When nothing matches, a new empty path is put at the front and
    /// returned, so callers never get null.
    /// </summary>
    UnitPath GetQueue(string _id)
    {
        UnitPath pathToRet = null;
        bool IsExisted = false;
        foreach (var uPath in unitPathList)
        {
            if (uPath.id == _id)
            {
                IsExisted = true;
                pathToRet = uPath;
                break;
            }
        }
        if (!IsExisted)
        {
            pathToRet = new UnitPath(_id);
            unitPathList.AddFirst(pathToRet);
        }
        return pathToRet;
    }

    public void AddPoint(BasicUnit _unit, Vector3 _point)
    {
        string id = _unit.gameObject.name;
        UnitPath uPath = GetQueue(id);
        uPath.pointQueue.Enqueue(_point);
        PrintUnitPath(uPath);
    }

    /// <summary>
    /// Appends the points in array order after any already queued; it does not replace them.
    /// </summary>
    public void SetPoints(BasicUnit _unit, Vector3[] _points)
    {
        string id = _unit.gameObject.name;
        UnitPath uPath = GetQueue(id);
        for (int i = 0; i < _points.Length; i++)
        {
            uPath.pointQueue.Enqueue(_points[i]);
        }
        PrintUnitPath(uPath);
    }

    /// <summary>
    /// Empties the queue but keeps the entry. For a unit without one, GetQueue first creates an
    /// empty entry.
    /// </summary>
    public void ClearPoints(BasicUnit _unit)
    {
        string id = _unit.gameObject.name;
        UnitPath uPath = GetQueue(id);
        uPath.pointQueue.Clear();
    }

    void PrintUnitPath(UnitPath _unitPath)
    {
        int idx = 0;
        foreach (var point in _unitPath.pointQueue)
        {
            Debug.Log(_unitPath.id + "    " + idx + "   " + point);
            idx++;
        }
    }

    /// <summary>
    /// Sends at most one point per unit per call, round-robin: each unit is taken from the front,
    /// gives its oldest point if it has one, and goes to the back. Entries are written as
    /// "id|x,y&amp;". Example: queues of 2, 0 and 5 give numOnce 7, and one pass over the three
    /// units emits two entries, leaving queues of 1, 0 and 4.
    /// </summary>
    public string SynUnitPathPoint()
    {
        StringBuilder data = new StringBuilder();
        int numOnce = 10;
        int pointNum = 0;
        //测量总路径点数量
        foreach (var unitPath in unitPathList)
        {
            pointNum += unitPath.pointQueue.Count;
        }
        // numOnce becomes the total number of queued points when that total is under 10.
        if (pointNum < numOnce)
        {
            numOnce = pointNum;
        }

        int idx = 0;
        int listLen = unitPathList.Count;
        // Runs at most once per unit, so even a long queue gives only one point per call.
        for (int i = 0; i < listLen; i++)
        {
            UnitPath up = unitPathList.First.Value;
            unitPathList.RemoveFirst();

            if (up.pointQueue.Count > 0)
            {
                Vector3 point = up.pointQueue.Dequeue();
                //拼接数据
                data.Append(up.id);
                data.Append('|');
                data.Append(point.x.ToString("F1", CultureInfo.InvariantCulture));
                data.Append(',');
                data.Append(point.y.ToString("F1", CultureInfo.InvariantCulture));
                data.Append('&');
                idx++;
            }
            // Units without points also go to the back, which keeps the rotation intact.
            unitPathList.AddLast(up);

            // Breaks once idx exceeds numOnce, so a call emits at most numOnce + 1 entries (11
            // when numOnce is 10). The unit that would come next stays at the front for the
            // following call.
            if (idx > numOnce)
            {
                break;
            }
        }
        return data.ToString();
    }

    /// <summary>
    /// Parses "id|x,y|x,y...&amp;..." from the peer. Each entry may carry several points after the
    /// id; they are parsed in order and added to the matching MovableUnit in ObjectPoolB. A
    /// malformed point is dropped without skipping the rest of the entry.
    /// </summary>
    public void DispatchUnitPathPoint(string _pathPointData)
    {
        if (string.IsNullOrEmpty(_pathPointData))
        {
            return;
        }
        string[] strArr = _pathPointData.Split('&');
        List<Vector3> pointList = new List<Vector3>();
        for (int i = 0; i < strArr.Length; i++)
        {
            if (string.IsNullOrEmpty(strArr[i]))
            {
                continue;
            }
            string[] idAndStr = strArr[i].Split('|');
            if (idAndStr.Length > 1)
            {
                string id = idAndStr[0];
                // The reused list is cleared for each entry so points never carry over to another
                // unit.
                pointList.Clear();
                var objpool = UnitManager2D.Instance.ObjectPoolB;
                BasicUnit bUnit = null;
                if (objpool.TryGetValue(id, out bUnit) && bUnit is MovableUnit)
                {
                    MovableUnit mUnit = (MovableUnit)bUnit;
                    for (int j = 1; j < idAndStr.Length; j++)
                    {
                        if (!string.IsNullOrEmpty(idAndStr[j]))
                        {
                            Vector3 point;
                            if (TryParsePointStr(idAndStr[j], out point))
                            {
                                pointList.Add(point);
                            }
                        }
                    }
                    foreach (var point in pointList)
                    {
                        mUnit.AddPathPoint(point);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes only the first entry with the unit's name; for a unit without an entry the list is
    /// unchanged.
    /// </summary>
    public void ClearUnit(BasicUnit _unit)
    {
        if (_unit == null)
        {
            return;
        }
        UnitPath pathToRet = null;
        bool IsExisted = false;
        string id = _unit.gameObject.name;
        foreach (var uPath in unitPathList)
        {
            if (uPath.id == id)
            {
                IsExisted = true;
                pathToRet = uPath;
                break;
            }
        }
        if (IsExisted)
        {
            unitPathList.Remove(pathToRet);
        }
    }

    /// <summary>
    /// Builds "key|x,y&amp;" from CurPosition for every MovableUnit in ObjectPoolA, using the pool
    /// key as the id. The trailing '&amp;' leaves an empty last entry, which the receiver skips.
    /// </summary>
    public string CollectAllMovableUnitPosition()
    {
        StringBuilder data = new StringBuilder();
        var objpool = UnitManager2D.Instance.ObjectPoolA;
        foreach (var target in objpool)
        {
            BasicUnit bUnit = target.Value;
            if (bUnit is MovableUnit)
            {
                MovableUnit mUnit = (MovableUnit)bUnit;
                data.Append(target.Key);
                data.Append('|');
                data.Append(mUnit.CurPosition.x.ToString("F1", CultureInfo.InvariantCulture));
                data.Append(',');
                data.Append(mUnit.CurPosition.y.ToString("F1", CultureInfo.InvariantCulture));
                data.Append('&');
            }
        }
        return data.ToString();
    }

    /// <summary>
    /// Passes each parsed position, with the message timestamp, to the unit's SynTrans; only the
    /// first point after the id is used. The delay average is updated for any non-empty message,
    /// even if no unit matched.
    /// </summary>
    public void DispatchUnitPosition(string _pathPointData, double _timestamp)
    {
        if (string.IsNullOrEmpty(_pathPointData))
        {
            return;
        }
        string[] strArr = _pathPointData.Split('&');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (string.IsNullOrEmpty(strArr[i]))
            {
                continue;
            }
            string[] idAndStr = strArr[i].Split('|');
            if (idAndStr.Length > 1)
            {
                string id = idAndStr[0];
                var objpool = UnitManager2D.Instance.ObjectPoolB;
                BasicUnit bUnit = null;
                if (objpool.TryGetValue(id, out bUnit) && bUnit is MovableUnit)
                {
                    MovableUnit mUnit = (MovableUnit)bUnit;
                    Vector3 point;
                    if (!TryParsePointStr(idAndStr[1], out point))
                    {
                        continue;
                    }
                    if (mUnit.SynTrans != null)
                    {
                        mUnit.SynTrans.SynTransPosition(point, _timestamp);
                    }
                }

            }
        }
        CalcAvgDelay(_timestamp);
    }

    /// <summary>
    /// The delay is the current network time minus the send timestamp. The loop shifts stored
    /// samples up by one and sums them, then the new sample goes into slot 0. Example: on the first
    /// call cacheCnt is 0, nothing shifts and avg = d1; the second call moves d1 to slot 1 and avg
    /// = (d1 + d2) / 2. Once 20 samples exist, the oldest is dropped and the average covers the
    /// latest 20.
    /// </summary>
    void CalcAvgDelay(double _timestamp)
    {
        double sum = 0.0f;
        double delay = NetworkManager_F.Instance.NetWorkTime - _timestamp;
        for (int i = Mathf.Min(cacheCnt, delayCache.Length - 1); i > 0; i--)
        {
            delayCache[i] = delayCache[i - 1];
            sum += delayCache[i];
        }
        delayCache[0] = delay;
        sum += delay;
        cacheCnt++;
        // Caps the count at 20 so the divisor matches the number of samples summed.
        if (cacheCnt > delayCache.Length)
        {
            cacheCnt = delayCache.Length;
        }

        avgDelay = sum / cacheCnt;
    }



    /// <summary>
    /// For every MovableUnit in ObjectPoolA, reports "name|x,y" with its next waypoint, plus "|hp"
    /// when its health changed within the last second. Other units appear only as "name|hp", and
    /// only after such a change. Health is truncated to an int, e.g. 37.8 is sent as 37.
    /// </summary>
    public string CollectNextPointsData()
    {
        StringBuilder data = new StringBuilder();
        var objpool = UnitManager2D.Instance.ObjectPoolA;
        foreach (var target in objpool)
        {
            BasicUnit bUnit = target.Value;
            if (bUnit is MovableUnit)
            {
                MovableUnit mUnit = (MovableUnit)bUnit;
                data.Append(mUnit.gameObject.name);
                data.Append('|');
                data.Append(ParsePoint(mUnit.GetNextWayPoint()));
                // Time.time is in seconds, so health is included for one second after
                // LastHpChangeTime.
                if (Time.time - mUnit.LastHpChangeTime < 1f)
                {
                    data.Append('|');
                    data.Append((int)mUnit.Health);
                }
                data.Append('&');
            }
            else
            {
                if (Time.time - bUnit.LastHpChangeTime < 1f)
                {
                    data.Append(bUnit.gameObject.name);
                    data.Append('|');
                    data.Append((int)bUnit.Health);
                    data.Append('&');
                }
            }

        }
        return data.ToString();
    }

    /// <summary>
    /// Reverses CollectNextPointsData. For a MovableUnit the second field must be a point and an
    /// optional third field is health; for other units the second field is health. The delay
    /// average is updated before any parsing.
    /// </summary>
    public void DispatchNextPointData(string _data, double _timestamp)
    {
        if (string.IsNullOrEmpty(_data))
        {
            return;
        }
        CalcAvgDelay(_timestamp);
        string[] strArr = _data.Split('&');
        for (int i = 0; i < strArr.Length; i++)
        {
            if (string.IsNullOrEmpty(strArr[i]))
            {
                continue;
            }
            string[] idAndNextPointHp = strArr[i].Split('|');

            string id = idAndNextPointHp[0];

            var objpool = UnitManager2D.Instance.ObjectPoolB;
            BasicUnit bUnit = null;
            if (objpool.TryGetValue(id, out bUnit))
            {
                if (bUnit is MovableUnit)
                {
                    MovableUnit mUnit = (MovableUnit)bUnit;
                    Vector3 point;
                    // An entry without a parsable point is skipped as a whole, so its health field
                    // is not applied either.
                    if (idAndNextPointHp.Length < 2 || !TryParsePointStr(idAndNextPointHp[1], out point))
                    {
                        continue;
                    }
                    mUnit.SetNextWayPoint(point);
                    if (idAndNextPointHp.Length == 3)
                    {
                        int hp;
                        if (int.TryParse(idAndNextPointHp[2], out hp))
                        {
                            mUnit.RemoteSynHealth((float)hp, _timestamp);
                        }
                    }
                }
                else
                {
                    // A non-movable entry must have exactly two fields; anything else is ignored.
                    if (idAndNextPointHp.Length == 2)
                    {
                        int hp;
                        if (int.TryParse(idAndNextPointHp[1], out hp))
                        {
                            bUnit.RemoteSynHealth(hp, _timestamp);
                        }
                    }
                }
            }
        }
    }

    string ParsePoint(Vector3 _point)
    {
        // Writes "x,y" with one decimal and drops z, e.g. (1.26, -3, 0) becomes "1.3,-3.0".
        return _point.x.ToString("F1", CultureInfo.InvariantCulture) + "," + _point.y.ToString("F1", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads the first two comma fields as x and y in the invariant culture and sets z to 0; extra
    /// fields are ignored. Fewer than two fields, unparsable text or non-finite values return
    /// false, leaving _point at zero.
    /// </summary>
    bool TryParsePointStr(string _pointStr, out Vector3 _point)
    {
        _point = Vector3.zero;
        if (_pointStr == null)
        {
            return false;
        }
        string[] pointStr = _pointStr.Split(',');
        float x, y;
        if (pointStr.Length < 2 || !float.TryParse(pointStr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(pointStr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            || float.IsNaN(x) || float.IsInfinity(x) || float.IsNaN(y) || float.IsInfinity(y))
        {
            return false;
        }
        _point = new Vector3(x, y, 0f);
        return true;
    }

    Vector3 ParsePointStr(string _pointStr)
    {
        string[] pointStr = _pointStr.Split(',');
        float x = float.Parse(pointStr[0]);
        float y = float.Parse(pointStr[1]);
        return new Vector3(x, y, 0f);
    }
}
