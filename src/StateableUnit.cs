/*
 * A state-machine base runs Idle, Move, Attack and Die for units. Update calls the current state's
 * Progress hook each frame. State changes go through the PreEnter helpers into EnterNewState,
 * which calls the old state's End hook, stores the new state and target, stamps the time and, for
 * isOA units, sends the new state to the network.
 */
using UnityEngine;

/// <summary>
/// 可以进行状态机处理的 Unit(无需状态机处理的那些Unit,比如建筑 ......)
/// </summary>
public class StateableUnit : BasicUnit 
{
	/// <summary>
	/// Firing subclasses compare Time.time against this to hold fire for fixedAPT after each state
	/// change.
	/// </summary>
	protected float lastEnterStateTime = 0;
	public float  LastEnterStateTime{ get{ return lastEnterStateTime; } }
	public override void Regression ()
	{
		base.Regression ();
		// Resetting this on recycle keeps a reused unit from inheriting the old timing.
		lastEnterStateTime = 0;
	}

	protected override void Update ()
	{
		base.Update ();
		// Units in any other state get no per-frame progress call.
		switch (curState)
		{
		case UnitState.Idle:
			IdleProgress();
			break;
		case UnitState.Move:
			MoveProgress();
			break;
		case UnitState.Attack:
			AttackProgress();
			break;
		case UnitState.Die:
			DieProgress ();
			break;
		}	
	}


	#region 各个状态进入前以及离开后的处理
	protected void PreEnterIdle()
	{
		// Entering idle always cancels retreat mode.
		isRetreating = false;
		EnterNewState(UnitState.Idle);
	}

	protected void PreEnterMove()
	{
		EnterNewState(UnitState.Move);
	}

	protected void PreEnterAttack(BasicUnit _tar)
	{
		// The target travels in a hashtable, and EnterNewState copies it into the target field.
		EnterNewState(UnitState.Attack,DataUtil.Hash("target",_tar));
	}

	protected void PreEnterDie()
	{
		// The destroy message is sent before the state change, since SendEnterStateToRemote has no
		// Die case.
		if (isOA) {
			NetworkManager_F.Instance.SendUnitDestroy (this, destroyType);
		}
		// Stops any healing before the unit dies.
		this.OutHeal ();
		EnterNewState(UnitState.Die);

		UnitManager2D.Instance.RemoveUnit(this);	//避免再选中GameObject,Object.Destory是在G_O销毁的时候执行的,不是立即的
		UnitManager2D.Instance.DispatchUnitDestroy(this);	// 放在 UnitManager2D.Instance.RemoveUnit(this) 之后
	}

	protected void PreExitDie()
	{
		// This is the final step of the life cycle and is reached only through EndDie.
		InternalDestroy();
	}
	#endregion


	public virtual void StartIdle()
	{
		PreEnterIdle();
	}

	public virtual void IdleProgress()
	{
	}

	public virtual void EndIdle()
	{
	}	

	public virtual void StartMove()
	{
		PreEnterMove();
	}

	public virtual void MoveProgress()
	{
	}

	public virtual void EndMove()
	{
	}	

	public virtual void StartAttack(BasicUnit _tar)
	{
		PreEnterAttack(_tar);
	}

	public virtual void AttackProgress()
	{
	}

	public virtual void EndAttack()
	{
	}	

	public virtual void StartDie()
	{
		PreEnterDie();
	}

	public virtual void DieProgress(){
	}

	public virtual void EndDie()
	{
		PreExitDie();
	}

	//状态机
	protected void EnterNewState(UnitState _newState, System.Collections.Hashtable _args = null)
	{
		// Once in Die, every later state request is ignored, so death cannot be undone.
		if (curState == UnitState.Die)	//Die状态是单向的，避免大量判断在此处进行拦截
			return;

		// The End hook of the old state runs before curState changes, so it still sees the old
		// state.
		ExitCurrentState(_newState);
		curState = _newState;
		if(_args!=null)
		{
			// Only attack requests carry a target. Other states keep the current target field.
			if(_args.Contains("target"))
				target = (BasicUnit)_args["target"];
		}
		// The timestamp and the remote send happen even when re-entering the same state.
		lastEnterStateTime = Time.time;
		if(isOA)
		{
			SendEnterStateToRemote();
		}
	}

	protected void ExitCurrentState(UnitState _newState)
	{
		// When the new state equals the current one, no End hook runs and preState is left
		// unchanged.
		if (curState == _newState)	//所有会调进StateMachine的情况，都是要求不一样的,一样的不调进来
			return;
		
		preState = curState;
		// Die has no End hook here. EndDie is triggered separately, for example by a subclass
		// timer.
		switch (curState)
		{
		case UnitState.Idle:
			EndIdle();
			break;
		case UnitState.Attack:
			EndAttack();
			break;
		case UnitState.Move:
			EndMove();
			break;
		}
	}

	private void SendEnterStateToRemote()
	{
		switch (curState)
		{
		case UnitState.Idle:
			NetworkManager_F.Instance.SendUnitState_StartIdle(this);
			break;
		case UnitState.Move:
			NetworkManager_F.Instance.SendUnitState_StartMove(this);
			break;
		case UnitState.Attack:
			// Only the attack message carries the target, and Die is reported separately through
			// SendUnitDestroy.
			NetworkManager_F.Instance.SendUnitState_StartAttack(this, target);
			break;
		}
	}
}
