/*
 * Singleton that holds every registered obstacle polygon and a per-unit mask of obstacle types
 * that unit ignores, loaded once from the ObstacleData resource. A point test walks the polygons
 * in registration order and skips any whose type bit is set in the caller's mask. FindPath steps
 * along the straight line in 30-unit steps. When it hits an obstacle, it walks forward until clear
 * and asks that polygon for a detour between the last clear point and the next one. FindValidPoint
 * clamps a point to the road bounds from RoadManager and then shifts it sideways until it is
 * outside every obstacle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ObstacleManager
{
    /// <summary>
    /// Filled and emptied by ObstaclePolygon.Start and OnDestroy; registration order decides which
    /// overlapping polygon a point test returns.
    /// </summary>
    List<ObstaclePolygon> obstacleList;
    /// <summary>
    /// Maps a unit code, minus its first character, to a bitmask with one bit per ObstacleType
    /// value.
    /// </summary>
    Dictionary<string, int> unitIgnoreObsDic;
        
    static ObstacleManager _instance;
    /// <summary>
    /// Runs on the first Instance access, so the ignore data is read exactly once.
    /// </summary>
    private ObstacleManager() 
    { 
        obstacleList = new List<ObstaclePolygon>();
        ReadIgnoreObstacleData();
    }

    public static ObstacleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ObstacleManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 读取某类单位忽略的阻挡类型
    /// </summary>
    /// <returns></returns>
    void ReadIgnoreObstacleData()
    {
        //初始化变量
        if (null == unitIgnoreObsDic)
        {
            unitIgnoreObsDic = new Dictionary<string, int>();
        }
        else
        {
            unitIgnoreObsDic.Clear();
        }
        //打开文件，将文件存储形式改成Hashtable存储
        string txt = Util.GetRecourceText("ObstacleData");
        // Expects a JSON object whose values are comma-separated ObstacleType names.
        Hashtable table = (Hashtable)MiniJSON.jsonDecode(txt);

        foreach (DictionaryEntry p in table)
        {
            string key = (string)p.Key;
            string value = (string)p.Value;
            string[] strs = value.Split(new char[] { ',' });

            //将配置文件中的障碍物类型字符串转换成掩码，然后复制给unitIgnoreObsDic
            int ignoreObs = 0;
            for (int i = 0; i < strs.Length; ++i)
            {
                try
                {
                    ObstacleType obsType = (ObstacleType)Enum.Parse(typeof(ObstacleType), strs[i]);
                    // Each valid name sets bit 1 << its enum value; names whose values are 0 and 2
                    // give 1|4 = 5. Unknown names are logged and skipped, and the rest still
                    // count.
                    ignoreObs = ignoreObs | (1 << (int)obsType);
                }
                catch
                {
                    Debug.LogError(strs[i] + "          is not a type of ObstacleType");
                }
            }

            unitIgnoreObsDic[key] = ignoreObs;
        }
    }

    /// <summary>
    /// 对某类单位获取功能可忽略的障碍物类型，相当于一个障碍物的掩码
    /// </summary>
    /// <param name="_unitCode"></param>
    /// <returns></returns>
    public int GetIgnoreObstacle(string _unitCode)
    {
        int ignoreObs = 0;
        // Drops the first character, so "X123" is looked up as "123"; the code must have at least
        // one character.
        _unitCode = _unitCode.Substring(1, _unitCode.Length - 1);
        if (!unitIgnoreObsDic.TryGetValue(_unitCode, out ignoreObs))
        {
            // An unknown unit gets mask 0 and collides with every obstacle.
            ignoreObs = 0;
        }
        return ignoreObs;
    }

    /// <summary>
    /// 将障碍物多边形放到障碍物列表中
    /// </summary>
    /// <param name="_obs"></param>
    public void RegisterObstacle(ObstaclePolygon _obs)
    {
        obstacleList.Add(_obs);
    }

    /// <summary>
    /// 将障碍物多边形从列表中移走
    /// </summary>
    /// <param name="_obs"></param>
    public void RemoveObstacle(ObstaclePolygon _obs)
    {
        obstacleList.Remove(_obs);
    }

    /// <summary>
    /// 检测某个世界坐标点是否在障碍物区域内，若在返回对应的障碍物，否则返回null
    /// </summary>
    /// <param name="worldPoint">世界坐标点</param>
    /// <param name="_ignoreObsType">当前测试单位所要忽略的障碍物类型</param>
    /// <returns>返回多边形障碍物，若无则为空</returns>
    public ObstaclePolygon DetectObstaclePolygon(Vector3 worldPoint, int _ignoreObsType)
    {
        ObstaclePolygon _validObstacle = null;
        foreach (ObstaclePolygon _temp in obstacleList)
        {
            //如果该类单位，不考虑对该障碍物的碰撞
            if ((_ignoreObsType & (1 << ((int)_temp.obsType))) != 0)
            {
                continue;
            }
            if (_temp.IsPointInPolygon(worldPoint))
            {
                _validObstacle = _temp;
                // Returns the first hit in list order, not the nearest.
                break;
            }
        }
        return _validObstacle;
    }

    /// <summary>
    /// 从某一出发点绕过障碍查找到目的地的路径
    /// </summary>
    /// <param name="_startPoint">出发点</param>
    /// <param name="_endPoint">目的地</param>
    /// <returns>Path</returns>
    public List<Vector3> FindPath(Vector3 _startPoint, Vector3 _endPoint, int _ignoreObsType)
    {
        // Flattens the target to the start's z so distances and steps stay in the XY plane.
        _endPoint.z = _startPoint.z;
        Vector3 _direction = _endPoint - _startPoint;
        _direction.Normalize();
        List<Vector3> _path = new List<Vector3>();
        _path.Add(_startPoint);
        Vector3 _pCurPos = _startPoint;
        Vector3 _pNextPos = _startPoint;
        // A squared distance of 9000 is about 95 units; only such routes record intermediate
        // straight-line points.
        bool _isLong = (_endPoint - _startPoint).sqrMagnitude > 9000f;   //路是否远
        // Squared distance 900 equals one 30-unit step, so the walk stops once the end is within a
        // step.
        while ((_endPoint - _pCurPos).sqrMagnitude > 900f)
        {
            _pNextPos = _pCurPos + _direction * 30f;
            ObstaclePolygon _op = DetectObstaclePolygon(_pNextPos, _ignoreObsType);
            if (null != _op)
            {
                // Walks through the obstacle until a clear point is found or the end is within a
                // step. In the latter case the end itself becomes the exit point.
                while (true)
                {
                    if ((_endPoint - _pNextPos).sqrMagnitude > 900f)
                    {
                        _pNextPos += _direction * 30f;
                        ObstaclePolygon _op1 = DetectObstaclePolygon(_pNextPos, _ignoreObsType);
                        if (null == _op1)
                        {
                            //轨迹点往后移一步找到合法的点
                            break;
                        }
                    }
                    else
                    {
                        _pNextPos = _endPoint;
                        break;
                    }
                }

                // The polygon supplies the detour points from the last clear position to the exit
                // point, and they are appended in order.
                List<Vector3> obstaclePath = _op.FindPath(_pCurPos, _pNextPos);
                foreach (Vector3 _point in obstaclePath)
                {
                    _path.Add(_point);
                }
                _pCurPos = _pNextPos;
            }
            else
            {
                // On clear ground, only the first few points are kept, while the path has fewer
                // than five. From (0,0) to (100,0) this gives 0, 30, 60, 90, then the end at 100.
                if (_isLong && (_path.Count < 5))
                {
                    _path.Add(_pNextPos);
                }

                _pCurPos = _pNextPos;
            }
        }
        // Skips a duplicate end when the obstacle branch already snapped to it; otherwise the
        // final, less-than-30-unit leg is added.
        if (_pCurPos != _endPoint)
        {
            _path.Add(_endPoint);
        }
        return _path;
    }

    /// <summary>
    /// 忽略障碍物，获得一条直到最左或最右边的不带阻挡的轨迹，用于单位的寻找方向
    /// </summary>
    /// <param name="_startPoint"></param>
    /// <param name="_direction"></param>
    /// <returns></returns>
    public List<Vector3> DirectionPath(Vector3 _startPoint, UnitDirection _direction, int _ignoreObsType)
    {
        // Heads toward the side's original born point, kept at the start's height so the route is
        // horizontal.
        BattleSite _site = _direction == UnitDirection.LEFT ? BattleSite.Left : BattleSite.Right;

        Transform _transform = BornPointMgr.Instance.GetOriBornPoint(_site);
        Vector3 _endPoint = _transform.position;
        _endPoint.y = _startPoint.y;
        List<Vector3> _path = ObstacleManager.Instance.FindPath(_startPoint, _endPoint, _ignoreObsType);

        return _path;
    }

    public Vector3 FindValidPoint(Vector3 _originPoint, int _ignoreObsType , BattleSite _site)
    {
        //将出生点拉回合法空间内
        if (_originPoint.y > RoadManager.RoadUpY)
        {
            _originPoint.y = RoadManager.RoadUpY;
        }
        else if (_originPoint.y < RoadManager.RoadBottomY)
        {
            _originPoint.y = RoadManager.RoadBottomY;
        }

        if (_originPoint.x < RoadManager.LeftBound)
        {
            _originPoint.x = RoadManager.LeftBound;
        }
        else if (_originPoint.x > RoadManager.RightBound)
        {
            _originPoint.x = RoadManager.RightBound;
        }
        //当该点仍然是障碍物点时
        while (ObstacleManager.Instance.DetectObstaclePolygon(_originPoint, _ignoreObsType) != null)
        {
            //根据出生的位置判断单位该往前面还是往后面移动
            int _bornX = _site == BattleSite.Left ? -10 : 10;
            _originPoint.x += _bornX;
        }
        return _originPoint;
    }

    public Vector3 FindValidPoint(Vector3 _originPoint, string _unitCode, BattleSite _site)
    {
        // Converts the unit code to its ignore mask, then defers to the mask overload.
        int _ignoreObsType = GetIgnoreObstacle(_unitCode);
        return FindValidPoint(_originPoint, _ignoreObsType, _site);
    }
}
