/*
 * Base for unit movement components. It holds the shared moving, activation and drawing flags and
 * the OnArrive callback, and gives no-op or default versions of the path, drawing and position
 * methods that subclasses override.
 */
using UnityEngine;
[RequireComponent(typeof(BasicUnit))]
public class MoveComponent2D : MonoBehaviour 
{
	protected Transform _transform;
	protected GroundMovableUnit movUnit;
	
	protected bool isMoving;
	protected bool isActivated;
	protected bool drawPath;
	protected bool isDrawing;
    
	// callback method
	public VoidEventDelegate OnArrive;

    public virtual void Awake()
    {
        
    }
    
	public virtual void Activate( GroundMovableUnit _movUnit, bool _drawPath )
	{
	}

	/// <summary>
	/// Overrides call this to clear all four flags.
	/// </summary>
	public virtual void Inactivate()
	{
		isMoving = false;
		isActivated = false;
		drawPath = false;
		isDrawing = false;
	}

	public virtual void AddPathPoint(Vector3 _point){}
	public virtual void SetPathPoints(Vector3 [] _points){}
	public virtual void ClearPath(){}

	public virtual void DrawPath( bool _isDrawing ){}

	public virtual void StopMove(){}
	public virtual void StartMove(){}
    public virtual void ShowCircle(int num) { }
	
	public virtual bool IsOnTheWay(){ return false; }
	public virtual Vector3 GetNextWayPoint()
	{
		// _transform is only assigned in subclass Awake methods, so this default relies on one
		// having run.
		return _transform.position;
	}
    public virtual void SetNextWayPoint(Vector3 _nextPoint)
    {}

	public virtual bool GetPosInfoOnMovePath( out Vector3 _curPos, out Vector3 _nextPathPoint )
	{
		// The default reports no path: both outputs zero and a false result.
		_curPos = _nextPathPoint = Vector3.zero;
		return false;
	}
	public virtual bool JumpToPathPoint( Vector3 _curPos, Vector3 _nextPathPoint )
	{
		return false;
	}
}
