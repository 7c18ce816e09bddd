/*
 * Adds movement to GeneralUnit. It keeps a move component and sync object for subclasses, and a
 * LateUpdate snaps the transform onto a valid battle position each frame and caches it in
 * curPosition. Overridable path methods default to doing nothing or reporting no path.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class MovableUnit : GeneralUnit
{
    protected MoveComponent2D moveComponent;
    protected SynTrans2D synTrans;
    public SynTrans2D SynTrans { get { return synTrans; } }

    void LateUpdate()
    {
        if ( GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) )
        {
            // Runs after every Update, so the snapped position is the one rendered and used for
            // sounds.
            _transform.position = curPosition = DataUtil.GetSuitablePos( _transform.position );
        }
    }

    #region Movable Interface

    public virtual void StopMove() { }

    public virtual void AddPathPoint( Vector3 _point ) { }

    public virtual void ShowCircle( int num ) { }

    public virtual void SetPathPoints( Vector3[] _points ) { }

    public virtual bool IsRetreatPoint( Vector3 _to ) { return true; }

    public virtual void ClearPath() { }

    protected virtual void OnPathArrive() { }

    public virtual bool IsOnTheWay() { return false; }

    /// <summary>
    /// The default reports no path: both vectors are zero and the result is false.
    /// </summary>
    public virtual bool GetPosInfoOnMovePath( out Vector3 _curPos, out Vector3 _nextPathPoint )
    {
        _curPos = _nextPathPoint = Vector3.zero;
        return false;
    }

    public virtual bool JumpToPathPoint( Vector3 _curPos, Vector3 _nextPathPoint )
    {
        return false;
    }

    public virtual Vector3 GetNextWayPoint()
    {
        return _transform.position;
    }

    public virtual void SetNextWayPoint( Vector3 _nextPoint ) { }

    #endregion

    protected virtual void TarOutAtkRangeWhenAtk() { }
    protected virtual void TarDestroyWhenAtk() { }

    /// <summary>
    /// Also inactivates the move component when one was equipped.
    /// </summary>
    public override void Regression()
    {
        base.Regression();
        if ( null != moveComponent )
        {
            moveComponent.Inactivate();
        }
    }
}
