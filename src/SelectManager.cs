/*
 * Turns a one-finger drag on the battlefield into a waypoint path for one ground unit. The drag
 * start picks the unit by raycast or by nearness. Each move converts the finger to a world point,
 * checks it against obstacles and appends points spaced 30 units apart. The drag end adds a last
 * point and refreshes the group display. Every point reaches GroupManager through CollectPoint,
 * which holds points back until the path leaves the unit's start. Freeze calls nest. Start must
 * run before any drag, because it sets the x bounds and activates SwipeOrderHandler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SelectManager : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can ask whether a unit drag is in progress without holding a
    /// reference. Start and OnDestroy reset it.
    /// </summary>
    private static bool isDraging;
    public static bool IsDraging
    {
        get
        {
            return isDraging;
        }
    }

    public Camera gameCam;  
    /// <summary>
    /// Spacing between inserted waypoints. SQRTMINDELTA is its square (30 × 30 = 900), so the loops
    /// can compare squared magnitudes without taking a square root.
    /// </summary>
    public const float MINDELTA = 30f;
    public const float SQRTMINDELTA = 900f;
    /// <summary>
    /// X limits taken from the two original born points in Start. CollectPoint clamps every
    /// waypoint's x into this range.
    /// </summary>
    private float leftBoundX;
    private float rightBoundX;
    /// <summary>
    /// Nesting counter. Each Freeze needs a matching UnFreeze, and drags are ignored while the
    /// counter is above zero.
    /// </summary>
    private int freeze = 0;

    private GroundMovableUnit movableUnit;
    /// <summary>
    /// Current finger target after the offset is removed and the point is clamped to the road.
    /// </summary>
    private Vector3 dragWorldPoint;
    /// <summary>
    /// Last point emitted to the path. The next segment or fill always starts from here.
    /// </summary>
    private Vector3 preDragWorldPoint;
    /// <summary>
    /// Counts points added on flat ground or at the drag end. Points routed around obstacles don't
    /// add to it. Update uses it to fade the grab offset.
    /// </summary>
    private int dragCnt;
    /// <summary>
    /// Obstacle mask for the dragged unit's code, passed to every obstacle query during the drag.
    /// </summary>
    private int ignoreObstacle;

    /// <summary>
    /// Road-clamped unit position at drag start. CollectPoint measures against it when deciding
    /// whether the path has left the start.
    /// </summary>
    private Vector3 validStartDragUnitPos;
    /// <summary>
    /// oriStartDragUnitPos and fingerStartDragWorldPos feed IsFirstValidWayPoint.
    /// </summary>
    private Vector3 oriStartDragUnitPos;
    private Vector3 fingerStartDragWorldPos;
    private bool firstPointValid = false;
    private bool isMoved = false;
    /// <summary>
    /// Obstacle the finger most recently entered. Non-null means points are waiting to be routed
    /// around it.
    /// </summary>
    private ObstaclePolygon preActiveObstacle = null;
    /// <summary>
    /// Points collected while still within 5 units of the start. They are flushed in order once the
    /// path leaves that radius.
    /// </summary>
    private Queue<Vector3> cachePath = new Queue<Vector3>();
    /// <summary>
    /// Squared search radius for SearchUnitNearPos, which is 100 units.
    /// </summary>
    const int SERACH_SQRT_DIS = 100 * 100;
    const int MIN_MOVE_SQRT_DIS = 5 * 5;
    /// <summary>
    /// Offset from the unit to the spot the ray hit. It is subtracted from finger points so the
    /// path follows the unit rather than the touched spot.
    /// </summary>
    private Vector3    offsetPos = Vector3.zero;
    private Vector3    orgOffsetPos = Vector3.zero;

    public static SelectManager Instance = null;
    
    void Start()
    {
        if (gameCam == null)
            gameCam = Camera.main;

        Instance = this;
        isDraging = false;

        // 开始接受双指手势
        SwipeOrderHandler.Inst.Active();

        // 左右边界
        leftBoundX = BornPointMgr.Instance.GetOriBornPoint(BattleSite.Left).position.x;
        rightBoundX = BornPointMgr.Instance.GetOriBornPoint(BattleSite.Right).position.x;

        if (GameController.isDebugMode())
        {
            gameObject.AddComponent<FightingDebugGUI>();
        }
    }

    void OnDestroy()
    {
        isDraging = false;
        Instance = null;
    }

    public void Disactive()
    {
        // Disabling the component triggers OnDisable, which unsubscribes from drag events.
        this.enabled = false;

        // 不接受双指手势
        SwipeOrderHandler.Inst.Disactive();
    }

    public void Freeze() 
    {
        freeze++;
    }

    public void UnFreeze()
    {
        // The counter never drops below zero, so an extra UnFreeze leaves it at zero.
        if (freeze > 0)
        {
            freeze--;
        }
    }

    void OnEnable()
    {
        ExtFingerGestures.OnDragEvt += OnDragEvt;
    }

    void OnDisable()
    {
        ExtFingerGestures.OnDragEvt -= OnDragEvt;
    }


    void OnDragEvt(DragGesture gesture)
    {
        if (freeze > 0)
            return;
        // Drags are ignored while more than one touch is on screen.
        if (Input.touchCount > 1)
            return;
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                // The unit is searched at the point where the drag started, while the world point
                // uses the current finger position.
                OnDragBegin(gesture.Position, gesture.StartPosition);
                break;
            case ContinuousGesturePhase.Updated:
                OnDragMove(gesture.Position, gesture.DeltaMove);
                break;
            case ContinuousGesturePhase.Ended:
                OnDragEnd(gesture.Position);
                break;
        }
    }
    void Update()
    {
        if (offsetPos != Vector3.zero)
        {
            // Fades the grab offset to zero over the first ten counted points. dragCnt 1 gives t 0
            // and the full offset; dragCnt 6 gives half; dragCnt 11 or more gives none. Once the
            // offset is zero it stays zero until a raycast hit sets it again.
            var t = (dragCnt-1)/ 10.0f;
            offsetPos = Vector3.Lerp(orgOffsetPos, Vector3.zero, Mathf.Clamp01(t));
        }
    }


    void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
        dragWorldPoint = gameCam.ScreenToWorldPoint(fingerPos);
        BasicUnit unitRay = null;
        // A raycast hit wins. If the ray misses, the nearest movable unit within 100 units is used
        // instead.
        unitRay = SearchUnitByRay(startPos);
        if (unitRay == null)
        {
            unitRay = SearchUnitNearPos(dragWorldPoint);
        }
        // No unit, or a unit that isn't a GroundMovableUnit, leaves isDraging false, so moves and
        // the drag end are ignored until the next begin.
        if (unitRay != null && unitRay is GroundMovableUnit)
        {
            unitRay.SetSelected(false);
            movableUnit = unitRay as GroundMovableUnit;
            // The unit's existing path is discarded; this drag builds a new one.
            GroupManager.Instance.ClearPath(movableUnit);
            fingerStartDragWorldPos = dragWorldPoint;
            oriStartDragUnitPos     = movableUnit.transform.position;
            // The path starts from the unit's road-clamped position, not from the finger.
            preDragWorldPoint = RoadManager.ClampPoint(movableUnit.transform.position);
            validStartDragUnitPos = preDragWorldPoint;
            dragWorldPoint = movableUnit.transform.position;
            // Starting at 1 makes Update's fade factor t zero, so the full offset applies at
            // first.
            dragCnt = 1;
            ignoreObstacle = ObstacleManager.Instance.GetIgnoreObstacle(movableUnit.UnitCode);
            isDraging = true;
            isMoved = false;
            firstPointValid = false;
            cachePath.Clear();
        }
        else
        {
            isDraging = false;
        }

    }

    void OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        if (isDraging && movableUnit != null)
        {
            // 手指point
            bool isValid = HandleFingerPos(fingerPos);
            if (!isValid)
                return;

            // 获取point
            Defence detectDefence = null;
            if (movableUnit.Category == ArmyCategory.SOLDIERS)
            {
                detectDefence = DefenceManager.Instance.DetectDefence(dragWorldPoint, BattleManager.Inst.LocalBattleSite);

                // Only soldiers broadcast the drag point and query defences while moving.
                Messenger<Vector3>.Broadcast("DragWorldPoint", dragWorldPoint);
            }

            // 必须，出生点箭头提示
            BornPointMgr.Instance.DetectBornPoint(dragWorldPoint);

            // 障碍
            ObstaclePolygon obs = ObstacleManager.Instance.DetectObstaclePolygon(dragWorldPoint, ignoreObstacle);
            // Obstacle handling across successive moves works as a cycle. The first move inside an
            // obstacle only records it. The next move still inside routes to the obstacle's
            // nearest node and clears the record, so the cycle repeats. Leaving a recorded
            // obstacle routes through it to the finger. With nothing recorded, flat-ground
            // stepping is used.
            if (obs != null)
            {
                // 在障碍处画线
                if (preActiveObstacle == null)
                {
                    preActiveObstacle = obs;
                }
                else
                {
                    ToInObstacleArea();
                }
            }
            else if (preActiveObstacle != null)
            {
                // 第一次进入障碍
                ToObstacleArea();
            }
            else
            {
                ToFlatArea();
            }
        }
    }

    void OnDragEnd(Vector2 fingerPos)
    {
        if (isDraging)
        {
            // The pending obstacle is dropped, so no route around it is added at the end.
            preActiveObstacle = null;
            if (movableUnit != null)
            {
                // 手指point
                bool isValid = HandleFingerPos(fingerPos);
                if (!isValid)
                    return;

                // 获取point
                Defence detectDefence = DefenceManager.Instance.DetectDefence(dragWorldPoint, BattleManager.Inst.LocalBattleSite);
                // The final point is added when the end lies on a defence. Otherwise it is added
                // only when the end is outside every obstacle; a drag ending inside an obstacle
                // keeps the path as built so far.
                if (detectDefence != null)
                {
                    EndToDragPoint();
                }
                else
                {
                    ObstaclePolygon obs = ObstacleManager.Instance.DetectObstaclePolygon(dragWorldPoint, ignoreObstacle);
                    if (obs == null)
                    {
                        EndToDragPoint();
                    }
                }

                // 刷新阵型
                GroupManager.Instance.ShowCircle(movableUnit);
            }
            // Ends the highlighting started during moves, for a drag that began on a unit.
            DefenceManager.Instance.EndDetect();
            BornPointMgr.Instance.EndDetect();
            Messenger.Broadcast("EndDetect");
            isDraging = false;
        }
    }

    bool HandleFingerPos(Vector2 fingerPos)
    {
        dragWorldPoint = gameCam.ScreenToWorldPoint(fingerPos);
        if (!firstPointValid)
        {
            // Once a valid point is found it stays valid for the rest of the drag, so the check
            // runs only until the finger first moves clear.
            firstPointValid = IsFirstValidWayPoint(dragWorldPoint);
            if (!firstPointValid)
            {
                return false;
            }
        }

        // The grab offset is removed before clamping, so the clamp applies to the unit's intended
        // position.
        dragWorldPoint -= offsetPos;

        dragWorldPoint = RoadManager.ClampPoint(dragWorldPoint);
        return true;
    }

    void ToObstacleArea()
    {
        // Called after the finger leaves the recorded obstacle. It routes from the last emitted
        // point to the finger using the obstacle's own path, then fills each leg in 30-unit steps.
        if (preActiveObstacle==null)
        {
            return;
        }

        // 从平地进入障碍
        // 找到Path
        List<Vector3> paths = preActiveObstacle.FindPath(preDragWorldPoint, dragWorldPoint);

        // 填点
        Vector3 tmpUnit = paths[0];
        // The first pass fills from paths[0] to itself and yields only that point. Each later pass
        // fills one leg, so every shared corner is collected at the end of one leg and again at
        // the start of the next.
        foreach (var path in paths)
        {
            List<Vector3> pallPoints = FillPoints(tmpUnit, path);
            tmpUnit = path;
            foreach (var p in pallPoints)
            {
                preDragWorldPoint = p;
                CollectPoint(movableUnit, p);
            }
        }
        
        // Clearing the record sends the next move to flat-ground handling unless the finger is
        // inside an obstacle again.
        preActiveObstacle = null;

    }

    void ToFlatArea()
    {
        // 离开障碍或刚数据，需要在平地画线
        Vector3 offsetUnit = movableUnit.transform.position - dragWorldPoint;
        offsetUnit.z = 0;

        // 再检测是否是障碍
        ObstaclePolygon obs = ObstacleManager.Instance.DetectObstaclePolygon(dragWorldPoint, ignoreObstacle);
        // A finger inside an obstacle is only recorded here, and no points are added; a later move
        // routes around it.
        if (obs != null)
        {
            preActiveObstacle = obs;
            return;
        }

        // Matching z keeps the path search and the step loop working on a flat 2D segment.
        preDragWorldPoint.z = dragWorldPoint.z;
        // 是否穿过障碍
        List<Vector3> paths = ObstacleManager.Instance.FindPath(preDragWorldPoint, dragWorldPoint, ignoreObstacle);

        if (paths.Count == 2)
        {
            //  路径上没有障碍（起点与终点在障碍的同一侧）
            Vector3 deltaa = dragWorldPoint - preDragWorldPoint;
            deltaa.z = 0;
            Vector3 insertDirect = deltaa.normalized;
            // Steps 30 units at a time while more than 30 remain. For example, from x 0 toward x
            // 75 it adds points at 30 and 60, leaving 15 for the next move or for EndToDragPoint.
            while (deltaa.sqrMagnitude > SQRTMINDELTA)
            {
                Vector3 v3 = preDragWorldPoint + insertDirect * MINDELTA;
                preDragWorldPoint = v3;
                dragCnt++;

                CollectPoint(movableUnit, v3);
                deltaa = dragWorldPoint - preDragWorldPoint;
            }
        }   
        else
        {
            // 穿过障碍
            Vector3 tmpUnit = paths[0];
            // Otherwise the routed path is filled leg by leg, each filled point advancing dragCnt.
            foreach (var item in paths)
            {
                List<Vector3> vectorslist = FillPoints(tmpUnit, item);
                foreach (Vector3 pos in vectorslist)
                {
                    dragCnt++;
                    preDragWorldPoint = pos;

                    CollectPoint(movableUnit, pos);
                }

                tmpUnit = item;

            }
        }

    }

    void ToInObstacleArea()
    {
        if (preActiveObstacle == null)
        {
            return;
        }

        // 在障碍的不同表面上(在同一表面也可能需要规划障碍点)
        const float param = 0.1f;
        Vector3 detectPos = Vector3.zero;
        float closestDis = float.MaxValue;
        // Finds the obstacle node closest to the finger, then pushes it 0.1 unit further away from
        // the finger so the target lands just outside the obstacle.
        foreach (var item in preActiveObstacle.nodes)
        {
            float dis = Vector3.Distance(dragWorldPoint, item.position);
            if (dis < closestDis)
            {
                closestDis = dis;
                detectPos = item.position;
            }
        }

        // 使延长点落在障碍外
        detectPos += (detectPos - dragWorldPoint).normalized * param;
        // Routes from the last emitted point to that node and fills the legs the same way
        // ToObstacleArea does.
        List<Vector3> paths = preActiveObstacle.FindPath(preDragWorldPoint, detectPos);


        // 填点
        Vector3 tmpUnit = paths[0];
        foreach (var path in paths)
        {
            List<Vector3> pallPoints = FillPoints(tmpUnit, path);
            tmpUnit = path;
            foreach (var p in pallPoints)
            {
                preDragWorldPoint = p;
                CollectPoint(movableUnit, p);
            }
        }

        preActiveObstacle = null;
    }


    /// <summary>
    /// Routes from the last point to the defence's suitable point near the finger and collects
    /// every returned point when there are at least two. A null defence adds nothing.
    /// </summary>
    private void EndToDragPoint(Defence _defence)
    {
        if (_defence == null)
        {
            return;
        }

        List<Vector3> paths = ObstacleManager.Instance.FindPath(preDragWorldPoint, _defence.GetSuitablePoint(dragWorldPoint), ignoreObstacle);

        preDragWorldPoint = dragWorldPoint;
        if (paths.Count > 1)
        {
            foreach (var p in paths)
            {
                Vector3 tmp = p;
                preDragWorldPoint = tmp;
                CollectPoint(movableUnit, tmp);
            }
        }
    }
    /// <summary>
    /// Adds exactly one point: the finger point if it is within 30 units of the last point,
    /// otherwise the point 30 units toward it. For example, with the last point at (0,0), a finger
    /// at (50,0) adds (30,0) and a finger at (20,0) adds (20,0).
    /// </summary>
    private void EndToDragPoint()
    {
        // 在平地结尾，保证最后一个point不算多余
        Vector3 offsetUnit = movableUnit.transform.position - dragWorldPoint;
        offsetUnit.z = 0;
        Vector3 insertDelta = dragWorldPoint - preDragWorldPoint;
        insertDelta.z = 0;
        Vector3 insertDirect = insertDelta.normalized;
        Vector3 tmp = dragWorldPoint;
        if (insertDelta.sqrMagnitude > SQRTMINDELTA)
        {
            tmp = preDragWorldPoint + insertDirect * MINDELTA;
        }

        preDragWorldPoint = tmp;
        dragCnt++;
        CollectPoint(movableUnit, tmp);

    }

    /// <summary>
    /// Returns the start, then the 30-unit steps toward the end, then the end itself, all on the
    /// start's z. Equal points return only the start. For example, (0,0) to (70,0) gives 0, 30, 60
    /// and 70.
    /// </summary>
    List<Vector3> FillPoints(Vector3 _start, Vector3 _end)
    {
        _end.z = _start.z;
        List<Vector3> pallPoints = new List<Vector3>();
        pallPoints.Add(_start);

        if (_start != _end)
        {
            Vector3 prev = _start;
            Vector3 delta = _end - prev;
            Vector3 insertDirect = delta.normalized;

            while (delta.sqrMagnitude > SQRTMINDELTA)
            {
                prev = prev + insertDirect * MINDELTA;
                delta = _end - prev;
                pallPoints.Add(prev);
            }

            pallPoints.Add(_end);
        }

        return pallPoints;

    }

    void CollectPoint(MovableUnit _unit, Vector3 _point)
    {
        // The x clamp uses the born-point bounds set in Start; y is left unchanged.
        if (_point.x < leftBoundX)
        {
            _point.x = leftBoundX;
        }
        else if (_point.x > rightBoundX)
        {
            _point.x = rightBoundX;
        }


        if (isMoved)
        {
            GroupManager.Instance.AddPathPoint(movableUnit, _point);
        }
        else
        {
            // 满足条件后才顺序塞入缓存路径坐标，然后再添加点
            var toStartDir = validStartDragUnitPos - _point;
            toStartDir.z = 0;
            // For example, with the start at x 100, points at 102 and 104 are queued (squared
            // distances 4 and 16, both under 25). A point at 106 (36) flushes both queued points,
            // then adds itself. A drag that never leaves the 5-unit radius sends no points.
            if (toStartDir.sqrMagnitude < MIN_MOVE_SQRT_DIS)
            {
                cachePath.Enqueue(_point);
            }
            else
            {
                while (cachePath.Count > 0)
                {
                    GroupManager.Instance.AddPathPoint(movableUnit, cachePath.Dequeue());
                }
                GroupManager.Instance.AddPathPoint(movableUnit, _point);
                isMoved = true;
            }
        }
    }

    // 查找离位置最近的单位
    public BasicUnit SearchUnitNearPos(Vector3 _worldPos)
    {
        float minDis = float.MaxValue;
        float dis = float.MaxValue;
        var pos = Vector3.zero;
        BasicUnit resultUnit = null;
        var dicUnit = UnitManager2D.Instance.ObjectPoolA;

        foreach (BasicUnit unit in dicUnit.Values)
        {
            if (unit == null)
                continue;

            if (unit is MovableUnit)
            {
                // Distance is measured from a point 20 units above each unit, ignoring z. Only
                // MovableUnits within 100 units count. The strictly closest wins, so on a tie the
                // first one in dictionary order stays.
                pos = unit.transform.position - _worldPos;
                pos.y += 20;
                pos.z = 0;
                dis = pos.sqrMagnitude;
                if (dis > SERACH_SQRT_DIS)
                {
                    continue;
                }

                if (dis >= minDis)
                {
                    continue;
                }

                minDis = dis;
                resultUnit = unit;
            }   
        }

        // A grouped unit is replaced by its group leader.
        if (resultUnit != null && resultUnit.GroupID > 0)
        {
            resultUnit = GroupManager.Instance.GetGroupLeader(resultUnit); // 拿到领队
        }

        return resultUnit;
    }

    // 查找光标射线上的单位
    public BasicUnit SearchUnitByRay(Vector2 fingerPos)
    {
        // 拿到假设的射线,2D
        Ray ray = gameCam.ScreenPointToRay(new Vector3(fingerPos.x, fingerPos.y, 0f));

        RaycastHit hitinfo;

        // Hits are limited to the A_Layer mask and a distance of 1000. The hit collider is matched
        // to a pooled unit by its transform.
        if (Physics.Raycast(ray, out hitinfo, 1000, 1 << LayerManager.A_Layer))
        {
            Dictionary<string, BasicUnit> dic = UnitManager2D.Instance.ObjectPoolA;
            foreach (BasicUnit unit in dic.Values)
            {
                if (unit.transform == hitinfo.collider.transform)
                {
                    BasicUnit lunit = GroupManager.Instance.GetGroupLeader(unit); // 拿到领队

                    // A leader that isn't movable is skipped, and the scan continues over the
                    // remaining units.
                    if (!(lunit is MovableUnit))
                    {
                        continue;
                    }

                    // 横向偏移
                    offsetPos = hitinfo.point - lunit.transform.position;
                    offsetPos.z = 0;
                    orgOffsetPos = offsetPos;
                    return lunit;
                }
            }
        }

        return null;
    }

    private bool VearyNear2D(Vector3 v1, Vector3 v2) // 不比较z
    {
        v1.z = v2.z;

        // Points count as equal when their x/y distance is under 0.01, that is, a squared distance
        // under 0.0001.
        if (Vector3.SqrMagnitude(v2 - v1) < 0.0001f)
        {
            return true;
        }
        return false;
    }

    private bool IsMiddleX(float _left, float _right, float _x)
    {
        // True only when x lies strictly between the two bounds, in either order. With bounds 10
        // and 50, x 30 gives (-20)(20) < 0. An x equal to a bound gives 0, which returns false.
        if ((_left - _x) * (_right - _x) < 0)
        {
            return true;
        }
        return false;
    }

    private bool IsFirstValidWayPoint(Vector3 _point)
    {
        // For example, with the finger starting at x 100 and the unit at x 80, x 90 is rejected,
        // while x 110 or x 70 is accepted.
        bool isEqualToStart = VearyNear2D(fingerStartDragWorldPos, _point);
        bool isMiddle = IsMiddleX(fingerStartDragWorldPos.x, oriStartDragUnitPos.x, _point.x);
        if (isEqualToStart || isMiddle)
        {
            // 与手指非法，必须与移动方向一致
            return false;
        }
        return true;
    }

}
