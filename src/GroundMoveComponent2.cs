/*
 * Follows waypoints like GroundMoveComponent, but when the unit IsONA at Activate it instead walks
 * straight to a single point set through SetNextWayPoint, starting and idling the unit by itself;
 * in Update that mode takes priority over path following. Path line redraws are throttled to
 * DRAW_INTERVAL while moving, and happen once after a point is added while stopped. The route
 * display is hidden on Inactivate and on arrival. Positions count as equal within 0.1 units in x
 * and y, and facing changes only while the unit is in the Move state.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

/// <summary>
/// 地面单位的 MoveComponet ( 实现ONA规则 )
/// </summary>
public class GroundMoveComponent2 : MoveComponent2D
{
    /// <summary>
    /// Seconds between line redraws while moving; also the time without movement before an ONA unit
    /// in Move state returns to idle.
    /// </summary>
    private const float DRAW_INTERVAL = 0.2f;
    
    private MovePathType pathType;
    
    // the sprite will move to mapNextWayPoint straightly
    private bool isMaping;
    private Vector3 mapNextWayPoint;
    
    private Vector3 moveDir;
    
	// 目标圆圈
    private TargetCircle myCircle;
    
	// 下一个路点的 index，也用来标识是否抵达最后一个路点
    private int nextWaypointIndex;
    
    private float lastReDrawTime;
    // 在不动的时候临时更新路线
    private bool temporaryUpdatePath;

    /// <summary>
    /// pathPoints[nextWaypointIndex-1] --- pathPoints[nextWaypointIndex] ... pathPoints[length-1]
    /// </summary>
	private List<Vector3> pathPoints = new List<Vector3>();

	// path drawing
	private PathPointLine pointLine;

	private float distanceToTravel;
	private float distanceToNextWaypoint;
	private Vector3 prePosition;

    /// <summary>
    /// Time of the last ONA position change, used to delay the switch to idle.
    /// </summary>
    private float lastChangePosTime;

	#region private method

	private void ReDrawLine()
	{
		if( !isDrawing ) return;

		if( AtEndOfPath )
		{
			DontDrawPath();
			return;
		}
		
		if( pointLine != null )
		{
			pointLine.Draw( nextWaypointIndex, pathPoints.Count - 3 );
		}
	}

	/// <summary>
	/// not delete the roadPoints
	/// </summary>
	private void DontDrawPath()
	{
	    HidePathRoad();
		
		if( !isDrawing ) return;
		
		isDrawing = false;
	}
	public override void ShowCircle(int num)
	{
		if( pathPoints.Count > 0 )
		{
            if (myCircle == null)
            {
                GameObject go = ObjectPoolManager.createPooled(RoadManager.TargetCircle);
                myCircle = go.GetComponent<TargetCircle>();
            }
            myCircle.ShowAt(num, pathPoints[pathPoints.Count - 1]);
		}
	}

	/// <summary>
	/// Hides the path road.
	/// </summary>
	private void HidePathRoad()
	{
        if (myCircle != null)
        {
            myCircle.Hide();
            myCircle = null;
        }
	    if( pointLine != null )
		{
			pointLine.Disactive();
			pointLine = null;
		}
	}

	#endregion

	#region interface method
	
	public override void DrawPath( bool _isDrawing )
	{
        base.DrawPath(_isDrawing);

        if (!drawPath || pathType == MovePathType.Setted) return;
		
        if (movUnit.GroupID >= 0 && movUnit.Index != 0)
        {// 调试中感觉各种卡的想死
            _isDrawing = false;
        }
		if( !_isDrawing ) // shut down draw temporary
		{
			DontDrawPath();
		}
		else // Start drawing!
		{
			isDrawing = _isDrawing;
            ActivePointLine();
		}
	}

    private void ActivePointLine()
    {
        // create the "pathLine" component for actived unit
        if( pointLine == null ) 
		{
            if (RoadManager.Inst != null) pointLine = RoadManager.Inst.GetLine();
            
			if( pointLine != null )
			{
				for( int i = 0; i < pathPoints.Count; i++ )
				{
					pointLine.AddPoint( i, pathPoints[i] );
				}
			}
			
		}
    }

	#endregion

	#region MonoBehaviour function

	public override void Awake()
	{
		base.Awake();
		
		_transform = transform;
		enabled = false;
	}

	void Update()
	{
		if( drawPath )
		{
            // While moving, the line redraws at most once per 0.2 s; a stopped unit redraws only
            // in the frame after a point is added.
            if (isMoving)
            {
                if (Time.time - lastReDrawTime > DRAW_INTERVAL)
                {
                    lastReDrawTime = Time.time;
                    ReDrawLine();
                }
            }
            else if (temporaryUpdatePath)
            {
                ReDrawLine();
            }
		}
	    
	    // In ONA mode the waypoint list is not followed, whatever isMoving says.
	    if( isMaping )
	    {
	        Update_PathPoints_Map();
	    }
	    else if( isMoving )
	    {
	        // Move the target
	        Update_PathPoints();
	    }
	    
	    temporaryUpdatePath = false;
	}
    void OnDestroy()
    {
        HidePathRoad();
    }

	#endregion

	#region MoveComponet abstract method implementation
	
	public override void Activate( GroundMovableUnit _movUnit, bool _drawPath )
	{
		isActivated = true;
		
		movUnit = _movUnit;
		drawPath = _drawPath;
		// Chosen once here; the mode holds until the next Activate.
		isMaping = movUnit.IsONA;
		isDrawing = false;
		enabled = true;
	}
	
	public override void Inactivate()
	{
        // 表现为隐藏路线
        HidePathRoad();

		base.Inactivate();

		enabled = false;
	}
	
	public override void StartMove()
	{
		isMoving = true;

        if (pathPoints.Count > 0)
        {
            Vector3 tempTarPoint = Vector3.zero;

            for (int i = nextWaypointIndex; i < pathPoints.Count; i++)
            {
                if (pathPoints[i] != _transform.position)
                {
                    tempTarPoint = pathPoints[i] - _transform.position;
                    break;
                }
            }

            JudgeMoveDir(tempTarPoint.x);
        }
	}

	public override void StopMove() 
	{ 
		isMoving = false;
	}

	public override void ClearPath() 
	{
		pathPoints.Clear();
		nextWaypointIndex = 0;
		DontDrawPath();
	}
	
	public override void AddPathPoint( Vector3 _point )
	{
        pathType = MovePathType.Added;
        _point.z = _transform.position.z;
		AddPoint2PathPoints( _point );
	}

	public override void SetPathPoints( Vector3[] _points )
	{
        pathType = MovePathType.Setted;
		
		base.SetPathPoints( _points );
		
		pathPoints.Clear();
		foreach( Vector3 data in _points )
		{
			AddPoint2PathPoints( data );
		}
	}

	private void AddPoint2PathPoints( Vector3 _point )
	{
		pathPoints.Add( _point );
		
		if( drawPath && pointLine != null ) pointLine.AddPoint( pathPoints.Count - 1, _point );
        // draw dynamically
        if( drawPath ) lastReDrawTime = Time.time - DRAW_INTERVAL - 1; 
        
        // Lets a stopped unit's line refresh in the next Update.
        temporaryUpdatePath = true;
	}

	public override bool IsOnTheWay()
	{
		return !AtEndOfPath;
	}
	
	public override bool GetPosInfoOnMovePath( out Vector3 _curPos, out Vector3 _nextPathPoint )
	{
		bool ret = false;
		
		if( pathPoints.Count == 0 )
		{
			_curPos = _nextPathPoint = Vector3.zero;
		}
		else
		{
			_nextPathPoint = pathPoints[Mathf.Min( nextWaypointIndex, pathPoints.Count - 1 )];
			_curPos = _transform.position;
			ret = true;
		}

		return ret;
	}
	
	public override bool JumpToPathPoint( Vector3 _curPos, Vector3 _nextPathPoint )
	{
		bool ret = false;
		
		int nextPointIndex = 0;
		if( pathPoints.Count != 0 )
		{
			bool isFind = false;
			for( int i = 0; i < pathPoints.Count; i++ )
			{
				// Matching uses IsSamePos, so a waypoint within 0.1 units of _nextPathPoint
				// counts.
				if( IsSamePos(pathPoints[i], _nextPathPoint ) )
				{
					isFind = true;
					nextPointIndex = i;
					break;
				}
			}
			
			if( isFind )
			{
				nextWaypointIndex = nextPointIndex;
				_transform.position = _curPos;
				ret = true;
			}
		}

		return ret;
	}
	
	public override Vector3 GetNextWayPoint()
	{
		if( isMoving && !AtEndOfPath )
		{
			return pathPoints[nextWaypointIndex];
		}
		else
		{
			return _transform.position;
		}
	}

    public override void SetNextWayPoint(Vector3 _nextPoint)
    {
        // Only read in ONA mode; the target can change every frame and the unit heads for the
        // latest one.
        mapNextWayPoint = _nextPoint;
    }

	#endregion

	// status
	public bool AtEndOfPath { get { return nextWaypointIndex >= pathPoints.Count; } }
	
	/// <summary>
	/// 到下一个path point 的距离
	/// 这样求的距离适用于地面移动，飞行移动需要修改
	/// </summary>
	private float DistanceToNextWaypoint()
	{
		if( nextWaypointIndex >= pathPoints.Count )
			return 0f;
		
		Vector3 tempTarPoint = pathPoints[nextWaypointIndex] - _transform.position;
		tempTarPoint.z = 0;
		return tempTarPoint.magnitude;
	}

	/// <summary>
	/// Determine whether the unit should move, if it can, set the speed and dir for this time
	/// </summary>
	private void Update_PathPoints()
	{
		if( AtEndOfPath )
		{	
			if( isMoving && OnArrive != null )
				OnArrive();
			return; // can't move
		}

		prePosition = _transform.position;
		
		distanceToTravel = movUnit.Speed * Time.deltaTime;
		distanceToNextWaypoint = DistanceToNextWaypoint();
		
		// Example: 2 units to travel with the next waypoint 0.5 away snaps to it and continues 1.5
		// toward the following one.
		while( distanceToNextWaypoint < distanceToTravel && !AtEndOfPath )
		{
			distanceToTravel -= distanceToNextWaypoint;
			_transform.position = pathPoints[nextWaypointIndex];

            nextWaypointIndex++;
			distanceToNextWaypoint = DistanceToNextWaypoint();
		}
		
		if( AtEndOfPath )
		{
			if( pathPoints.Count > 0 )
                _transform.position = pathPoints[pathPoints.Count - 1];
			// The route is hidden only when an OnArrive handler is attached.
			if( OnArrive != null )
			{
				HidePathRoad();
				OnArrive();
			}
		}
		else
		{
			moveDir = pathPoints[nextWaypointIndex] - _transform.position;

			moveDir.z = 0;
			_transform.position += moveDir.normalized * distanceToTravel;
			
			JudgeMoveDir( _transform.position.x - prePosition.x );
		}
	}

    private void Update_PathPoints_Map()
    {
        // A dead unit stays still in ONA mode.
        if (movUnit.CurState == UnitState.Die) return;

        // Within 0.1 units of the target the unit counts as there.
        if( !IsSamePos( mapNextWayPoint, _transform.position ) )
        {
            // A new target alone makes an idle, stopped unit enter its move state.
            if( !isMoving && movUnit.CurState == UnitState.Idle ) movUnit.StartMove();
            
            prePosition = _transform.position;
            
            moveDir = mapNextWayPoint - _transform.position;
            moveDir.z = 0;
            distanceToNextWaypoint = moveDir.magnitude;
            distanceToTravel = movUnit.Speed * Time.deltaTime;

            // Snaps when this frame's step would reach or pass the target; facing is not updated
            // on that branch.
            if( distanceToTravel >= distanceToNextWaypoint )
            {
                _transform.position = mapNextWayPoint;
            }
            else
            {
                _transform.position += moveDir.normalized * distanceToTravel;
                JudgeMoveDir( _transform.position.x - prePosition.x );
            }

            lastChangePosTime = Time.time;
        }
        else if( movUnit.CurState == UnitState.Move && Time.time - lastChangePosTime > DRAW_INTERVAL )
        {
            movUnit.StartIdle();
        }
    }

	/// <summary>
	/// _deltaX == 0 means remain this direction
	/// </summary>
	/// <param name="_deltaX">_delta x.</param>
	private void JudgeMoveDir( float _deltaX )
	{
		if( _deltaX == 0f ) return;
        // Facing changes only while the unit is in the Move state.
        if (movUnit.CurState != UnitState.Move) return;
		
		if( _deltaX > 0 )
		{
			movUnit.ResetMoveDir( UnitDirection.RIGHT );
		}
		else
		{
			movUnit.ResetMoveDir( UnitDirection.LEFT );
		}
	}

	private bool IsSamePos( Vector3 _pos1, Vector3 _pos2 )
	{
        // Vector3 converts to Vector2 here, dropping z; a squared distance under 0.01 means within
        // 0.1 units.
        if (Vector2.SqrMagnitude(_pos2 - _pos1) < 0.01f) return true;
		return false;
	}
}
