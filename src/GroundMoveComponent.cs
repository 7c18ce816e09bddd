/*
 * Moves a ground unit along a list of waypoints at the unit's speed, advancing nextWaypointIndex
 * as points are passed and raising OnArrive at the end. It can also show the remaining route with
 * a pooled line and a circle at the last point. Awake disables the component; Activate binds the
 * unit and enables Update, and StartMove and StopMove then gate motion. Points come either one at
 * a time through AddPathPoint, which allows line drawing, or all at once through SetPathPoints,
 * after which DrawPath does nothing. GetPosInfoOnMovePath and JumpToPathPoint read out and restore
 * the position and next waypoint.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

/// <summary>
/// 地面单位的 MoveComponet
/// </summary>
public class GroundMoveComponent : MoveComponent2D
{
	private MovePathType pathType;
	
	// 目标圆圈
    private TargetCircle myCircle;
    
	/// <summary>
	/// Equal to pathPoints.Count means arrived; an empty list counts as arrived.
	/// </summary>
	private int nextWaypointIndex; // 下一个路点的 index，也用来标识是否抵达最后一个路点

	private List<Vector3> pathPoints = new List<Vector3>();

	// path drawing
	private PathPointLine pointLine;

	private float distanceToTravel;
	private float distanceToNextWaypoint;
	private Vector3 prePosition;
	private Vector3 tempDir;

	#region private method

	private void ReDrawLine()
	{
		if( !isDrawing ) return;

		// Reaching the end hides the line and circle and ends drawing.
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
	    // Hides and drops the circle and line even when isDrawing is already false; with pointLine
	    // null, ActivePointLine later fetches a new line and replays all points into it.
	    HidePathRoad();
		
		if( !isDrawing ) return;
		
		isDrawing = false;
	}
	public override void ShowCircle(int num)
	{
		// Does nothing on an empty path; the circle is taken from the pool once and then reused at
		// the final waypoint.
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

        // Paths set wholesale with SetPathPoints are never drawn.
        if (!drawPath || pathType == MovePathType.Setted) return;

        // When GroupID is 0 or more, only the unit with Index 0 can draw its path.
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
            // If RoadManager.Inst is missing or gives no line, pointLine stays null and later
            // point additions skip it.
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
		// Stays disabled, so Update does not run, until Activate.
		enabled = false;
	}
	void OnDrawGizmos()
	{
		for( int i = 0; i < pathPoints.Count - 1; i++ )
		{
			Gizmos.DrawLine( pathPoints[i], pathPoints[i+1] );
		}
	}
	void Update()
	{
		// Runs every frame while drawPath is set, even when the unit is stopped.
		if( drawPath ) ReDrawLine();

		if( !isMoving )
		{
			return;
		}
		
		// Move the target
		Update_PathPoints();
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
    	isDrawing = false;
		enabled = true;
	}
	
	public override void Inactivate()
	{
		base.Inactivate();
		enabled = false;
	}
	
	public override void StartMove()
	{
		isMoving = true;

        if (pathPoints.Count > 0)
        {
            Vector3 tempTarPoint = Vector3.zero;

            // Faces toward the first remaining waypoint that differs from the current position; if
            // none does, tempTarPoint stays zero and the facing is kept.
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
		// Resets to the start so the next points form a fresh route.
		nextWaypointIndex = 0;
		DontDrawPath();
	}
	
	public override void AddPathPoint( Vector3 _point )
	{
        pathType = MovePathType.Added;
        // Keeps the unit's own depth, since passing a waypoint sets the full position including z;
        // SetPathPoints keeps the given z.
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
		
		// Uses the point's list index as its line index so both stay aligned.
		if( drawPath && pointLine != null ) pointLine.AddPoint( pathPoints.Count - 1, _point );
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
			// Returns false with both outputs zero on an empty path.
			_curPos = _nextPathPoint = Vector3.zero;
		}
		else
		{
			// After arrival nextWaypointIndex equals Count, so the last point is reported instead.
			_nextPathPoint = pathPoints[Mathf.Min( nextWaypointIndex, pathPoints.Count - 1 )];
			_curPos = _transform.position;
			ret = true;
		}

		return ret;
	}
	
	/// <summary>
	/// Finds the first waypoint whose x and y exactly equal _nextPathPoint, makes it the next
	/// target and moves to _curPos. With no match nothing changes and false is returned. Given the
	/// pair from GetPosInfoOnMovePath on the same path, this restores that state.
	/// </summary>
	public override bool JumpToPathPoint( Vector3 _curPos, Vector3 _nextPathPoint )
	{
		bool ret = false;
		
		int nextPointIndex = 0;
		if( pathPoints.Count != 0 )
		{
			bool isFind = false;
			for( int i = 0; i < pathPoints.Count; i++ )
			{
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
			// Once the end of the path is reached, the current position is returned instead.
			return pathPoints[nextWaypointIndex];
		}
		else
		{
			return _transform.position;
		}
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
		
        tempDir = pathPoints[nextWaypointIndex] - _transform.position;
        tempDir.z = 0;
		// Distance in the x-y plane only.
		return tempDir.magnitude;
	}

	/// <summary>
	/// Determine whether the unit should move, if it can, set the speed and dir for this time
	/// </summary>
	private void Update_PathPoints()
	{
		if( AtEndOfPath )
		{	
			// While isMoving stays true this fires on every frame after arrival, until StopMove.
			if( isMoving && OnArrive != null )
				OnArrive();
			return; // can't move
		}

		prePosition = _transform.position;
		
		// Example: speed 100 at 0.02 s per frame gives 2 units. If the next waypoint is 0.5 away
		// the loop snaps to it with 1.5 left, and if the following one is 5 away the else branch
		// moves 1.5 toward it.
		distanceToTravel = movUnit.Speed * Time.deltaTime;
		distanceToNextWaypoint = DistanceToNextWaypoint();
		
		// Strict less-than: landing exactly on a waypoint leaves it as the target, and the next
		// frame passes it since its distance is then 0.
		while( distanceToNextWaypoint < distanceToTravel && !AtEndOfPath )
		{
			distanceToTravel -= distanceToNextWaypoint;
			_transform.position = pathPoints[nextWaypointIndex];
            
			nextWaypointIndex ++;
			distanceToNextWaypoint = DistanceToNextWaypoint();
		}
		
		if( AtEndOfPath )
		{
			if( pathPoints.Count > 0 )
                _transform.position = pathPoints[pathPoints.Count - 1];
            if( OnArrive != null ) 
                OnArrive();
		}
		else
		{
            tempDir = pathPoints[nextWaypointIndex] - _transform.position;
            tempDir.z = 0;
			_transform.position += tempDir.normalized * distanceToTravel;
			
			// Facing follows only this frame's change in x.
			JudgeMoveDir( _transform.position.x - prePosition.x );
		}
	}

	/// <summary>
	/// _deltaX == 0 means remain this direction
	/// </summary>
	/// <param name="_deltaX">_delta x.</param>
	private void JudgeMoveDir( float _deltaX )
	{
		// A zero change keeps the current facing; positive faces right, negative left.
		if( _deltaX == 0f )
		{
            return;
		}
		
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
        // Exact comparison of x and y; z is ignored.
        if ( _pos1.x == _pos2.x && _pos1.y == _pos2.y ) return true;

		return false;
	}
}
