/*
 * Makes a tank whose gun pose is driven by a 'ready' clip played forwards (speed 1) or backwards
 * (speed -1). Target search, enemy counting and the range test follow the ground-unit rules,
 * adding a minimum range for ground targets and an x-only range for air units. _Fire runs as a
 * coroutine that sparks a burst of bullets and stops early when fireCoroutineID changes or the
 * target is gone. Clip changes go through AnimationPlay or AnimationCrossFade, which record
 * animState so StartIdle knows whether ready must unwind first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GunRotatableTank : SimpleTank
{
	/// <summary>
	/// Squared for comparison; ground targets closer than this are skipped when hitRange is at
	/// least 0.1.
	/// </summary>
	public float minAttackRange = 200.0f;
	/// <summary>
	/// Air units are judged on horizontal distance alone against this value.
	/// </summary>
	public float airAttackRange = 700.0f;
	
	protected AnimState animState;
	
	public override void Regression()
	{
		base.Regression();
		this.minAttackRange = 200.0f;
		this.airAttackRange = 700.0f;
	}
	
	// search the enemy to atttack
	public override BasicUnit SearchTarget()
	{
		// An air unit within airAttackRange on x replaces the current pick whatever its distance,
		// bypassing ShoudChangeTarget; later ground units can still replace it through those
		// tests.
		this.lastSearchTime = Time.time;
		BasicUnit resTarget = null;
		
		if(leaderUnit != null){
			if (leaderUnit.IsRetreating)
			{
				return null;
			}
		}
			
		float sqrtMaxRange = CalcSqrtScanRange();
		float sqrtMinRange = this.minAttackRange * this.minAttackRange;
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
			pointVec.z=0;
			float sqrtDis = pointVec.sqrMagnitude;
			
			if (unit.Category == ArmyCategory.AIRFORCE)
			{
				float xAdd = Mathf.Abs(unit.transform.position.x - assultPos.x);
				if (xAdd <= this.airAttackRange)
				{
					minSqrtDis = sqrtDis;
					resTarget = unit;					
				}
			}
			else if (sqrtDis <= sqrtMaxRange)
			{
				// E.g. minAttackRange 200 gives 40000, so a ground unit at squared distance 30000
				// is ignored.
				if(sqrtDis <= sqrtMinRange && attackAttribute.hitRange>=0.1f)
					continue;
				
				if (ShoudChangeTarget(resTarget, unit))
				{
					minSqrtDis = sqrtDis;
					resTarget = unit;					
				}else{
					if(sqrtDis < minSqrtDis)
					{
						minSqrtDis = sqrtDis;
						resTarget = unit;						
					}
				}
			}	
		}
		
		target = resTarget;
		lastConfirmTargetTime = Time.time;
		return resTarget;
	}
	
	// computer the enemy number near the assult
	public override int NearEnemyCnt()
	{
		// Air units count by x distance under airAttackRange wherever they are vertically; the
		// minimum range does not reduce the count.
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
			if (unit.Category == ArmyCategory.AIRFORCE)
			{
				float xAdd = Mathf.Abs(unit.transform.position.x - assultPos.x);
				if (xAdd < this.airAttackRange)
				{
					enemyCnt++;
				}
			}
			else if (sqrtDis < sqrtMaxRange)
			{
				enemyCnt++;
			}
		}
		
		return enemyCnt;
	}
	
	// whether the target is in the attack range
	public override bool IsTargetInAttackRange(BasicUnit _targetUnit)
	{
		// Air targets with hitRange below 0.1 need only the x test; every other target must lie
		// within scan range and, when hitRange exceeds 0.1, at least minAttackRange away.
		lastConfirmTargetTime = Time.time;
		if (_targetUnit == null)
		{
			return false;
		}
		if (!IsFacedPoint(_targetUnit.transform.position))
		{
			return false;
		}
		if (!IsFacedPoint(_targetUnit.transform.position))
		{
			return false;
		}
		
		float sqrtMaxRange = CalcSqrtScanRange();
		float sqrtMinRange = this.minAttackRange * this.minAttackRange;
		Vector3 assultPos = (leaderTrans == null ? _transform.position : leaderTrans.position);
		float sqrtDis = (_targetUnit.transform.position - assultPos).sqrMagnitude;
		if (_targetUnit.Category == ArmyCategory.AIRFORCE && attackAttribute.hitRange < 0.1f)
		{
			float xAdd = Mathf.Abs(_targetUnit.transform.position.x - assultPos.x);
			if (xAdd > this.airAttackRange)
			{
				return false;
			}
		}else if (sqrtDis > sqrtMaxRange || (sqrtDis < sqrtMinRange && attackAttribute.hitRange > 0.1f))
		{
			return false;
		}
	
		return true;
	}
	
	// fire in the enemy
	protected override IEnumerator _Fire(int _fireCoroutineID)
	{
		// isCRI is rolled once per burst and the sound plays only with the first bullet. Each shot
		// re-reads the target position and is followed by a sparkOneBulletInterval wait. E.g. 3
		// bullets at 0.2 s land at 0, 0.2 and 0.4 s.
		attackerInfo.isCRI = IsCRI();
		bool isPlayedAudio = false;
		for (int num = 0; num < this.attackAttribute.bulletCountPerInterval; num++)
		{						
			if (fireCoroutineID != _fireCoroutineID || target == null)
			{
	            break;
	        }
			
			Vector3 tarPoint = target.transform.position;
			tarPoint = DataUtil.GetSuitablePos(tarPoint);
			
			if (myFirePos != null)
			{
				// The dodge is rolled per bullet only for hitRange below 0.1; otherwise isAvoid
				// keeps its last value.
				if (attackAttribute.hitRange < 0.1f)
				{
					if(Random.Range(0.0f, 1.0f) < target.AvoidRate)
					{
						attackerInfo.isAvoid = true;
					}else{
						attackerInfo.isAvoid = false;
					}
				}
				
				//创建子弹并计算伤害
				//把目标点的z坐标刷成myFirePos.position的z，使其距离相机的远近与myFirePos.position相同，否则子弹会出现大小不统一现象
				//实测发现z更小，sort layer order会按照与相机距离从大到小（目前相机朝向Z正方向）排序，从而出现小的怪在大怪前面的现象
				BulletMgr2D.instance.SparkBullet(DataUtil.GetVisableZ(myFirePos.position), DataUtil.GetVisableZ(tarPoint), attackerInfo, this.target, num);
			}
			
			// Rewinds fire so each bullet replays the clip from its start.
			_anim["fire"].time = 0;
			AnimationPlay("fire");
			
			if (!isPlayedAudio)
			{
				isPlayedAudio = true;
				//---- 播放声音
				UnitsAudioHelper.PlayClip (unitCode,this.curPosition,SoundType.fire);
			}
			
			yield return new WaitForSeconds(this.attackAttribute.sparkOneBulletInterval);
		}
	}
	
	public override void StartIdle()
	{
		// Also ends any coroutine of this component, such as a pending StartIdle_delay. From fire
		// or ready, the ready clip runs backwards from its current point, and stand starts after
		// that time.
		StopAllCoroutines();
		
		this.PreEnterIdle();
		ResetDefaultMoveDir();
		
		if (animState == AnimState.fire || animState == AnimState.ready)
		{
			_anim["ready"].time = GetCurReadyAnimTime();
			_anim["ready"].speed = -1.0f;
			AnimationPlay("ready");
			StartCoroutine(StartIdle_delay(_anim["ready"].time));
		}else{
			_anim["stand"].wrapMode = WrapMode.Loop;
			AnimationCrossFade("stand");
		}
	}
	
	IEnumerator StartIdle_delay(float time)
	{
		yield return new WaitForSeconds(time);
		// Stand plays only if the animation has stopped or ready is still reversing, so a clip
		// started meanwhile is kept.
		if (!_anim.isPlaying || animState == AnimState.readyReverse)
		{
			_anim["stand"].wrapMode = WrapMode.Loop;
			AnimationCrossFade("stand");
		}
	}
	
	public override void StartMove()
	{
		PreEnterMove();
		
		// Unwinds ready from its current point before the run clip fades in.
		_anim["ready"].time = GetCurReadyAnimTime();
		_anim["ready"].speed = -1.0f;
		AnimationPlay("ready");
		if(_anim.IsPlaying("stand"))
			_anim.Stop("stand");
		
		AnimationCrossFade("run");
		
		if (moveComponent != null)
		{
			moveComponent.StartMove();
		}
	}
	
	public override void StartAttack(BasicUnit _tar)
	{
		PreEnterAttack(_tar);

		if(_anim.IsPlaying("run"))
			_anim.Stop("run");
		if(_anim.IsPlaying("stand"))
			_anim.Stop("stand");
		
		// With hitRange above 0.1 or an air target, ready plays forwards: from 0 if unstarted,
		// otherwise from its end. Other attacks play it backwards from its current time, clamped
		// to its length.
		if (this.attackAttribute.hitRange > 0.1f || target.Category == ArmyCategory.AIRFORCE)
		{
			_anim["ready"].time = _anim["ready"].time > 0 ? _anim["ready"].length : 0;
			_anim["ready"].speed = 1.0f;
			AnimationPlay("ready");
		}else{
			_anim["ready"].time = _anim["ready"].time < _anim["ready"].length ? _anim["ready"].time : _anim["ready"].length;
			_anim["ready"].speed = -1.0f;
			AnimationPlay("ready");
		}
		
		_anim["fire"].wrapMode = WrapMode.Once;
	}
	
	private float GetCurReadyAnimTime()
    {
        // Full length while fire plays, the clamped current time while ready plays, full length
        // when stopped after an attack, and 0 in every other case.
        float animTime = 0.0f;
		
		if (_anim.isPlaying)
		{
			//动画正在播放，就返回动画机当前播放的动画时间，这样可以动画轨迹反向
			if (_anim.IsPlaying("fire"))
			{
				animTime = _anim["ready"].length;		
			}else if (_anim.IsPlaying("ready"))
			{
				animTime = _anim["ready"].time < _anim["ready"].length ? _anim["ready"].time : _anim["ready"].length;				
			}
		}
		else
		{
			//如果动画没有播放，判断它的上一个状态是不是攻击状态，如果是的话就返回满动画时间
			if (preState == UnitState.Attack)
			{
				animTime = _anim["ready"].length;
			}
		}
		
		return animTime;
	}
	
	protected void AnimationPlay(string clipName)
	{
		// animState mirrors the last clip requested; ready counts as ready only at speed exactly
		// 1, otherwise as readyReverse. Unlisted clip names leave it unchanged.
		_anim.Play(clipName);
		
		switch(clipName)
		{
        case "fire":
            animState = AnimState.fire;
            break;
        case "ready":
			if (_anim["ready"].speed == 1)
			{
				animState = AnimState.ready;
			}else{
            	animState = AnimState.readyReverse;
			}
            break;
		case "run":
			animState = AnimState.run;
			break;
        case "stand":
            animState = AnimState.stand;
            break;
		}
	}

	protected void AnimationCrossFade(string clipName)
	{
		// Same bookkeeping as AnimationPlay, for cross-faded clips.
		_anim.CrossFade(clipName);
		
		switch(clipName)
		{
        case "fire":
            animState = AnimState.fire;
            break;
        case "ready":
			if (_anim["ready"].speed == 1)
			{
				animState = AnimState.ready;
			}else{
            	animState = AnimState.readyReverse;
			}
            break;
		case "run":
			animState = AnimState.run;
			break;
        case "stand":
            animState = AnimState.stand;
            break;
		}
	}
}
