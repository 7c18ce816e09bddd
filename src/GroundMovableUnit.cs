/*
 * Drives a ground unit built on a bone animation. It picks a move component by the network
 * path-sync mode and forwards path edits to it. It also decides whether a new path point should
 * pull the unit out of Idle or Attack, and, when isOA is set, relays those edits through
 * NetworkManager_F. For SynPointType.Type1, points are buffered in pathPointQueue and flushed
 * either at once or after maxSynPathDelay through a deferred Invoke; Type3 hands them to
 * OnlinePathPointCollector. Target search and enemy counting scan the opposing side's list in
 * UnitManager2D, weighing squared distance, facing and the attackAttribute.power entry for each
 * unit's category, while Fire and _Fire are empty hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using System.Text;
using System.Globalization;

public class GroundMovableUnit : MovableUnit
{
	/// <summary>
	/// Seconds a Type1 path point may wait in pathPointQueue before it is sent; also the delay
	/// given to Invoke for the deferred flush.
	/// </summary>
	private const float maxSynPathDelay = 0.1f;
	
	public BoneAnimation _anim;
	public Transform myFirePos;

	protected int fireCoroutineID = 0;
	protected bool isAutoDefensed  = false;

	/// <summary>
	/// True while a deferred SynAddPathPoints is scheduled, so AddPathPoint schedules at most one
	/// at a time and a send or ClearPath can cancel it.
	/// </summary>
	private bool isWaitingSynAddPath = false;
	private Queue<Vector3> pathPointQueue = new Queue<Vector3>();
	/// <summary>
	/// Time.time of the last send; -1 makes the first point after Regression count as older than
	/// maxSynPathDelay, so it goes out at once.
	/// </summary>
	private float lastSynPathPointsTime = -1f;
	/// <summary>
	/// True until the first point of a new path is added; only that first point is checked with
	/// IsRetreatPoint to break off an attack or to move while enemies are near.
	/// </summary>
	private bool isFreshPathPoint = true;
	
	public BoneAnimation Anim
	{
		get { return _anim; }
	}
	
	/// <summary>
	/// Resets this class's queue and sync timing to the values the fields start with.
	/// </summary>
	public override void Regression()
	{
		base.Regression();
		this.fireCoroutineID = 0;
		this.isAutoDefensed = false;
		pathPointQueue.Clear();
		this.lastSynPathPointsTime = -1f;
		this.isFreshPathPoint = true;
	}
	
	public override void Init(string _unitCode, bool _isA, int _level, Vector3 _targetPoint)
	{
		// _targetPoint is not passed on; only the base initialisation runs.
		base.Init(_unitCode, _isA, _level);
	}
	
	protected void EquipMoveComponent()
	{
		// Type2, Type5 and Type6 use GroundMoveComponent2, every other type GroundMoveComponent; a
		// component already on the object is reused, and OnPathArrive is hooked only when this
		// method adds it.
		System.Type moveComponentTp = null;
		if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type2
			|| NetworkManager_F.SYNPATHTYPE == SynPointType.Type5
			|| NetworkManager_F.SYNPATHTYPE == SynPointType.Type6)
		{
			moveComponentTp = typeof(GroundMoveComponent2);
		}else{
			moveComponentTp = typeof(GroundMoveComponent);
		}
		this.moveComponent = GetComponent(moveComponentTp) as MoveComponent2D;
		if (moveComponent == null)
		{
			moveComponent = gameObject.AddComponent(moveComponentTp) as MoveComponent2D;
			((MoveComponent2D)moveComponent).OnArrive += this.OnPathArrive;
		}	
		
		// A SynTrans2D is added only for IsONA units under Type2 or Type5; any synTrans present is
		// then enabled exactly when IsONA is true.
		if (IsONA)
		{
			if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type2
				|| NetworkManager_F.SYNPATHTYPE == SynPointType.Type5)
			{
				if(synTrans == null){
					synTrans = gameObject.AddComponent<SynTrans2D>() as SynTrans2D;	
				}
			}
		}
		
		if(synTrans != null){
			synTrans.enabled = IsONA;	
		}
	}
	
	protected override void GetRenderers()
	{
		// Rebuilds sprs from child renderers that carry a PackedSprite, and bones from the bone
		// names of _anim; SetAlpha walks both lists.
		base.GetRenderers();
		
		sprs.Clear();
		Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer render in renders)
		{
			PackedSprite spr = render.GetComponent<PackedSprite>();
			if (spr != null)
			{
				sprs.Add(spr);
			}
		}
		
		bones.Clear();
		foreach (AnimationBone b in _anim.mBoneSource)
		{
			bones.Add(b.boneName);
		}
	}
	
	public override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);
		
		foreach (PackedSprite spr in sprs)
		{
			// Sprites with a LevelSprControl are skipped; every other sprite keeps its colour with
			// only alpha replaced.
			if (spr.GetComponent<LevelSprControl>() != null){
			}else{
				Color c = spr.color;
				c.a = alpha;
				spr.SetColor(c);
			}
		}
		
		// Bones are tinted white at the given alpha, replacing any earlier bone tint.
		foreach (string bone in bones)
		{
			_anim.SetBoneColor(bone, new Color(1f, 1f, 1f, alpha), 1f);	
		}
	}
	
	protected virtual string GetGunTransName()
	{
		return "gun";
	}
	
	protected virtual void ManagerFirePos()
	{
		// Reparents myFirePos under the gun sprite so shots follow the gun's animation; the parent
		// assignment keeps its world position, and its local rotation is zeroed.
		Transform trans = _anim.GetSpriteTransform(GetGunTransName());
		if (trans!=null){
			myFirePos.parent = trans;
			myFirePos.localRotation = Quaternion.identity;
		}else{
			Debug.LogError (unitCode+"   Can not Find gunSpriteTrans ");
		}
	}
	
	// attacking
	public override void AttackProgress()
	{
		// Checks run in order: a missing or dead target; then, only for non-isONA units and no
		// more often than confirmTargetInterval, whether the target left range; only then a shot
		// once attackInterval has passed. IsTargetInAttackRange refreshes lastConfirmTargetTime,
		// which throttles that range check.
		if (target == null || target.Health < float.Epsilon)
		{
			TarDestroyWhenAtk();
			return;
		}
		
		if (!isONA && Time.time - lastConfirmTargetTime > EtceteraValue.confirmTargetInterval && 
		    !IsTargetInAttackRange(target))
		{
			TarOutAtkRangeWhenAtk();
			return;
		}
		
		if (Time.time - lastAttackTime > attackInterval)
		{
			Fire(target);
		}
	}
	
	// set selected/unselected
	public override void SetSelected(bool _isSelected)
	{
		base.SetSelected(_isSelected);
			
		// The health bar refreshes only when _isSelected differs from the isSelected value seen
		// after the base call.
		if (_isSelected == isSelected)
		{
			return;
		}
		
		this.isSelected = _isSelected;
		if (healthBar != null)
		{
			healthBar.RefreshValue();
		}
	}

	public override void ResetMoveDir(UnitDirection _moveDir)
	{
		base.ResetMoveDir(_moveDir);
	}

	protected override void ResetDefaultMoveDir()
	{
		// The default facing is the side's assault direction from BattleManager.
		UnitDirection ud = BattleManager.Inst.GetAssultDirection(this.isA);
		ResetMoveDir(ud);
	}
	
	// stop moving
	public override void StopMove()
	{
		// Only a moving unit is sent to Idle; Attack and other states are left alone.
		if (curState == UnitState.Move)
		{
			this.StartIdle();
		}
	}
	
	public override void ShowCircle(int num)
	{
		moveComponent.ShowCircle(num);
	}
	
	public override void AddPathPoint(Vector3 _point)
	{
		// A dead unit ignores new points entirely, including the network relay.
		if (curState == UnitState.Die)
		{
			return;
		}
		
		if (moveComponent != null)
		{
			moveComponent.AddPathPoint(_point);
			moveComponent.DrawPath(this.isShowPath);
		}
		
		// During Attack the unit is marked to resume moving (preState = Move) and leaves the
		// attack at once only for a fresh point that is a retreat. Outside Move, it starts moving
		// when no enemy is near, or, with enemies near, only for a fresh retreat point.
		if (!IsONA)
		{
			if (curState == UnitState.Attack)
			{
				preState = UnitState.Move;
				if(isFreshPathPoint && IsRetreatPoint(_point))
				{
					StartMove();
				}
			}
			else if (curState != UnitState.Move)
			{
				if(NearEnemyCnt() == 0)
				{
					StartMove();
				}else if(isFreshPathPoint && IsRetreatPoint(_point))
				{
					StartMove();
				}
			}
		}
		
		if (isOA)
		{
			if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type1)
			{			
				pathPointQueue.Enqueue(_point);			
				// Sends at once when the queue holds more than 10 points or the last send is older
				// than maxSynPathDelay; otherwise it schedules one deferred flush. E.g. a point at
				// t=5.00 (last send 4.80) goes out at once; a point at 5.03 waits for the Invoke
				// at 5.13, which carries every point queued by then.
				if (pathPointQueue.Count > 10 || Time.time - this.lastSynPathPointsTime > maxSynPathDelay)
				{
					SynAddPathPoints();
				}else{
					if (!isWaitingSynAddPath)
					{
						isWaitingSynAddPath = true;
						this.Invoke("SynAddPathPoints", maxSynPathDelay);
					}
				}
			}
			else if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type3)
			{
				OnlinePathPointCollector.Inst.AddPoint(this, _point);
			}
		}
		
		// Later points of the same path are no longer fresh, so the retreat checks apply only to
		// the first one.
		isFreshPathPoint = false;
	}
	
	public override void SetPathPoints(Vector3[] _points)
	{
		// The component's path is cleared before base.SetPathPoints runs, even for a dead unit;
		// the new path is then drawn hidden.
		if (moveComponent != null)
		{
			moveComponent.ClearPath();
		}
		
		base.SetPathPoints(_points);
		if (curState == UnitState.Die)
		{
			return;
		}
		
		if (moveComponent != null)
		{
			moveComponent.SetPathPoints(_points);
			moveComponent.DrawPath(false);
		}

		if (!IsONA)
		{
			if (curState == UnitState.Attack)
			{
				preState = UnitState.Move;
				// In Attack the unit breaks off only if the path starts backwards: a single point
				// must be a retreat, and with more points the first two must both be. An empty
				// array leaves it attacking with preState set to Move.
				if(_points.Length == 1)
				{
					if(IsRetreatPoint(_points[0]))
					{
						StartMove();						
					}
				}else if (_points.Length > 1)
				{	
					if(IsRetreatPoint(_points[0])
						&& IsRetreatPoint(_points[1]))
					{
						StartMove();	
					}
				}
			}
			else if (curState != UnitState.Move)
			{
				// Unlike AddPathPoint, a whole path starts an idle unit only when no enemy is
				// near; there is no retreat exception.
				if(NearEnemyCnt() == 0)
				{
					StartMove();
				}
			}
		}
		
		if (isOA)
		{
			if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type1)
			{
				// Replaces any queued points with the new path and sends it at once through the
				// set message, which also cancels a pending deferred add.
				this.pathPointQueue.Clear();
				foreach (Vector3 _point in _points)
				{
					pathPointQueue.Enqueue(_point);
				}					

				SynSetPathPoints();
			}
			else if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type3)
			{
				OnlinePathPointCollector.Inst.SetPoints(this, _points);
			}
		}

		isFreshPathPoint = false;
	}
	
	public override bool IsRetreatPoint(Vector3 _to)
	{
		// A point counts as a retreat unless it lies strictly ahead on x in the side's assault
		// direction. E.g. assaulting RIGHT from x=100: x=150 is not a retreat, while x=60 and
		// x=100 are.
		bool isRetreat = true;
		float xAdd = _to.x - _transform.position.x;
		if (xAdd != 0)
		{
			UnitDirection ud = BattleManager.Inst.GetAssultDirection(this.isA);
			if (xAdd > 0 && ud == UnitDirection.RIGHT)
			{
				isRetreat = false;
			}else if (xAdd < 0 && ud == UnitDirection.LEFT)
			{
				isRetreat = false;
			}
		}
		
		return isRetreat;
	}
		
	public override void ClearPath()
	{
		if (isOA)
		{
			// Queued points and any deferred flush are dropped before the clear is sent, so no
			// stale add message follows it.
			if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type1)
			{
				this.pathPointQueue.Clear();
				if (this.isWaitingSynAddPath)
				{
					this.CancelInvoke("SynAddPathPoints");
					this.isWaitingSynAddPath = false;
				}
			}
			else if (NetworkManager_F.SYNPATHTYPE == SynPointType.Type3)
			{
				OnlinePathPointCollector.Inst.ClearPoints(this);
			}
			
			NetworkManager_F.Instance.SendClearPath(gameObject.name);
		}
		
		// The next added point starts a new path and is again eligible for the retreat checks.
		isFreshPathPoint = true;
		
		if (moveComponent != null)
		{
			moveComponent.ClearPath();
		}
	}
	
	protected override void OnPathArrive()
	{
		// Arriving at the path's end idles a living non-isONA unit; isONA units and dead units
		// keep their state.
		if (isONA)
		{
			return;
		}
		
		if (curState == UnitState.Die)
		{
			return;
		}
		
		StartIdle();
	}
	
	public override bool IsOnTheWay()
	{
		if (moveComponent != null)
		{
			return moveComponent.IsOnTheWay();
		}
		return false;
	}

	public override bool GetPosInfoOnMovePath(out Vector3 _curPos, out Vector3 _nextPathPoint)
	{
		bool result = false;
		if(moveComponent != null){
			result = moveComponent.GetPosInfoOnMovePath(out _curPos, out _nextPathPoint);
		}else{
			// With no move component both outputs are Vector3.zero and the result is false.
			_curPos = _nextPathPoint = Vector3.zero;
		}
		return result;
	}

	public override bool JumpToPathPoint(Vector3 _curPos, Vector3 _nextPathPoint)
	{
		bool result = false;
		if(moveComponent!=null){
			result = moveComponent.JumpToPathPoint(_curPos, _nextPathPoint);
		}
		return result;
	}
	
	public override Vector3 GetNextWayPoint()
	{
		if(moveComponent != null)
		{
			return moveComponent.GetNextWayPoint();
		}
		// Without a move component the current position is returned.
		return this._transform.position;
	}
	
	public override void SetNextWayPoint(Vector3 _nextPoint)
	{
		if(moveComponent != null)
		{
			moveComponent.SetNextWayPoint(_nextPoint);
		}
	}
	
	/// <summary>
	/// Empty here; subclasses supply the shot.
	/// </summary>
	protected virtual void Fire(BasicUnit _target)
	{
	}
	
	protected virtual IEnumerator _Fire(int _fireCoroutineID)
	{
		yield return null;
	}
	
	protected override void TarOutAtkRangeWhenAtk()
	{
		// On losing the target it first searches for a new one. Failing that, it returns unchanged
		// while the fire clip (set to Once so it ends) still plays, then idles if enemies are
		// near, moves in GameState.IDLE, and otherwise restores Move with its path redrawn only if
		// Move was the state before attacking.
		if (isONA)
		{
			return;
		}
		SearchTarget();
		if (target != null)
		{
			StartAttack(target);
			return;
		}
		
		_anim["fire"].wrapMode = WrapMode.Once;
		if (_anim.IsPlaying("fire"))
		{
			return;
		}
		
		if (NearEnemyCnt() > 0)
		{
			StartIdle();
		}else if (GlobalStateKeeper.Instance.IsInState(GameState.IDLE))
		{
			this.StartMove();
		}else{
			switch(this.preState)
			{
			case UnitState.Move:
				StartMove();
				if (moveComponent != null)
				{
					moveComponent.DrawPath(this.isShowPath);
				}
				break;
			default:
				StartIdle();
				break;
			}
		}
	}

	protected override void TarDestroyWhenAtk()
	{
		// A destroyed target is handled the same way as one out of range.
		TarOutAtkRangeWhenAtk();
	}

	public override bool IsNeedSearch()
	{
		// A search is due only for a living, non-retreating unit with no target once
		// unitSearchInterval has passed.
		if(isRetreating 
			|| this.Health < float.Epsilon)
		{
			return false;
		}
		
		if (Time.time - lastSearchTime > EtceteraValue.unitSearchInterval
			&& target == null)
		{
			return true;
		}
		
		return false;
	}

	public override bool IsTargetInAttackRange(BasicUnit _targetUnit)
	{
		// Stamps lastConfirmTargetTime even when returning false. Range is measured from the
		// leader's position when there is one, and squared distance is compared with
		// CalcSqrtScanRange, so no square root is taken.
		this.lastConfirmTargetTime = Time.time;
		if (_targetUnit == null)
		{
			return false;
		}
		if (!IsFacedPoint(_targetUnit.transform.position))
		{
			return false;
		}
		
		Vector3 assultPos = (leaderTrans == null ? _transform.position : leaderTrans.position);
		float sqrtMaxRange = CalcSqrtScanRange();
		float sqrtDis = (_targetUnit.transform.position - assultPos).sqrMagnitude;
		if (sqrtDis > sqrtMaxRange)
		{
			return false;
		}
	
		return true;
	}
	
	protected bool ShoudChangeTarget(BasicUnit curTar, BasicUnit targetTar)
	{
		// A null current pick is always replaced. If power[1] is at least power[0], a SOLDIERS
		// pick gives way to an ARMOR candidate; otherwise an ARMOR pick gives way to a SOLDIERS
		// candidate.
		if (curTar == null)
		{
			return true;
		}
	
		if (attackAttribute.power[1] >= attackAttribute.power[0])
		{
			if (curTar.Category == ArmyCategory.SOLDIERS && targetTar.Category == ArmyCategory.ARMOR)
			{
				return true;
			}
		}else{
			if (curTar.Category == ArmyCategory.ARMOR && targetTar.Category == ArmyCategory.SOLDIERS)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public override BasicUnit SearchTarget()
	{
		// Returns null without touching target when the leader is retreating.
		this.lastSearchTime = Time.time;
		BasicUnit resTarget = null;
		
		if(leaderUnit != null)
		{
			if (leaderUnit.IsRetreating)
			{
				return null;
			}
		}
			
		// Scans living enemies it has positive power against and faces, in range on the x-y plane
		// from its own position. A preferred category per ShoudChangeTarget replaces the pick
		// regardless of distance, though a nearer unit can still win. E.g. with power[1] >=
		// power[0]: SOLDIERS at 100 is taken, ARMOR at 400 replaces it, and ARMOR at 900 does not.
		float sqrtMaxRange = CalcSqrtScanRange();
		Vector3 assultPos = _transform.position;
		float minSqrtDis = float.MaxValue;
		
		List<BasicUnit> enemyList = (isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA);
		for (int i = 0; i < enemyList.Count; i++)
		{
			BasicUnit unit = enemyList[i];
			
			if (unit == null || unit.Health < float.Epsilon)
			{
				continue;
			}
			
			if (attackAttribute.power[(int)unit.Category] <= 0)
			{
				continue;
			}
			
			if (!IsFacedPoint(unit.transform.position))
			{
				continue;
			}
			
			Vector3 pointVec = unit.transform.position - assultPos;
			pointVec.z = 0;
			float sqrtDis = pointVec.sqrMagnitude;
			if (sqrtDis <= sqrtMaxRange)
			{
				if (ShoudChangeTarget(resTarget, unit))
				{
					minSqrtDis = sqrtDis;
					resTarget = unit;					
				}
				else
				{
                    if (sqrtDis < minSqrtDis)
					{
                        minSqrtDis = sqrtDis;
						resTarget = unit;
					}
				}
			}	
		}
		
		// The result, null included, overwrites target and counts as a fresh confirmation.
		target = resTarget;
		lastConfirmTargetTime = Time.time;
		return resTarget;
	}
	
	public override int NearEnemyCnt()
	{
		// A dead unit reports 0. The count ignores facing and z, measures from the leader's
		// position if set, and uses a strict less-than where SearchTarget accepts equality.
		if (this.Health < float.Epsilon)
		{
			return 0;
		}
		
		int enemyCnt = 0;
		
		List<BasicUnit> enemyList = (isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA);
		float sqrtMaxRange = CalcSqrtScanRange();
		Vector3 assultPos = (leaderTrans == null ? _transform.position : leaderTrans.position);
		for (int i = 0; i < enemyList.Count; i++)
		{
			BasicUnit unit = enemyList[i];
			
			if (unit == null || unit.Health < float.Epsilon)
			{
				continue;
			}
			
			if (attackAttribute.power[(int)unit.Category] <= 0)
			{
				continue;
			}

			Vector3 pointVec = unit.transform.position - assultPos;
			pointVec.z = 0;
			float sqrtDis = pointVec.sqrMagnitude;
			if (sqrtDis < sqrtMaxRange)
			{
				enemyCnt++;
			}
		}
		
		return enemyCnt;
	}

	// send sync msg
	void SynAddPathPoints()
	{
		// Runs directly from AddPathPoint or from the Invoke, and cancels the scheduled call so
		// one batch is not sent twice. An empty queue sends nothing and keeps the last send time.
		if (this.isWaitingSynAddPath)
		{
			this.CancelInvoke("SynAddPathPoints");
		}

		isWaitingSynAddPath = false;
		if(this.pathPointQueue.Count < 1)
			return;
		
		lastSynPathPointsTime = Time.time;
		
		// The layout is name|realtimeSinceStartup|points; the invariant culture keeps a dot as the
		// decimal separator on every locale.
		string _msg = gameObject.name + "|" + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture) + "|" + FormatPathPointQueue();
		NetworkManager_F.Instance.SendAddPathPoints(_msg);
	}
	
	// send sync msg
	void SynSetPathPoints()
	{
		// Same steps as SynAddPathPoints, but sent through SendSetPathPoints.
		if (this.isWaitingSynAddPath)
		{
			this.CancelInvoke("SynAddPathPoints");
		}
		isWaitingSynAddPath = false;
		
		if(this.pathPointQueue.Count < 1)
			return;
		
		lastSynPathPointsTime = Time.time;
		
		string _msg = gameObject.name + "|" + Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture) + "|" + FormatPathPointQueue();
		NetworkManager_F.Instance.SendSetPathPoints(_msg);
	}
	
	private string FormatPathPointQueue()
	{
		// Drains the queue while formatting, so each point is sent once; x and y keep one decimal
		// and z is dropped. E.g. (12.34, 5, 0) then (7.06, -2.5, 0) gives 12.3,5.0&7.1,-2.5.
		StringBuilder sb = new StringBuilder();
		bool isFirst = true;
		while(this.pathPointQueue.Count > 0)
		{
			if(isFirst == false)
			{
				sb.Append("&");
			}
			isFirst = false;
			
			Vector3 _point = this.pathPointQueue.Dequeue();
			sb.Append(_point.x.ToString("F1", CultureInfo.InvariantCulture));
			sb.Append(",");
			sb.Append(_point.y.ToString("F1", CultureInfo.InvariantCulture));
		}
		return sb.ToString();
	}

	public override void ResetSize(Vector3 _size)
	{
		// Scales uniformly so that the larger half-extent axis matches the same axis of _size.
		// E.g. extents (2, 1) and _size (10, 8) give x and y scale 5.
		SkinnedMeshRenderer renderer = _anim.gameObject.GetComponent<SkinnedMeshRenderer>();
		Vector3 size = renderer.bounds.extents;
		Vector3 scale = Vector3.zero;
		if (size.x > size.y)
		{
			scale.x = _size.x/size.x;
			scale.y = scale.x;
		}else{
			scale.y = _size.y/size.y;
			scale.x = scale.y;
		}
		
		this._transform.localScale = scale;
	}
}
