/*
 * Base for stationary defenders that places the unit, registers it with the unit manager, picks
 * targets and fires through coroutines. Start snaps the unit to a valid position and sets its
 * facing from the battle's assault direction. It then registers the unit for pooling and, unless
 * isONA is set, for target search. Fire numbers each burst with fireCoroutineID, and subclass
 * _Fire coroutines stop once that number moves on, so a new burst ends the old one. Losing the
 * target, or losing it from range, leads to a new search and then to attack or idle.
 */
using UnityEngine;
using System.Collections;

public class DefenseUnit : GeneralUnit
{   

    protected int fireCoroutineID;

#region life circle
    public override void Regression()
    {
        base.Regression();
        fireCoroutineID=0;
    }


    public override void Init(string _unitCode, bool _isA, int _level, Vector3 _targetPoint)
    {
        // _targetPoint is neither passed on nor stored.
        base.Init(_unitCode,_isA,  _level);
    }

// Set params which kown after born. 
    protected override void Start()
    {
        // Start can run more than once, and isReady keeps setup to a single pass. A unit that is
        // not yet initialised is left disabled.
        if (isReady == true )
            return;
			
		base.Start();

        Vector3 tempPos=DataUtil.GetSuitablePos(_transform.position);
        _transform.position=tempPos;
        curPosition=tempPos;
		
		if(isInited==false)
		{
			enabled=false;
			return;
		}
		
		enabled=true;
		
        UnitDirection faceDir = BattleManager.Inst.GetAssultDirection(isA);
		
        ResetFaceDir( faceDir ); 

        UnitManager2D.Instance.RegisterInUnitPool(this);
        if(isONA==false)
        {
            UnitManager2D.Instance.RegisterInSearchQueue(this);
        }
		
		UnitManager2D.Instance.DispatchUnitStartedEnd(this);
		isReady=true;
        

    }
	
	
	// block power up !
	public override void InPowerUp (float _powerUpValue)
	{
	}

	public override void OutPowerUp ()
	{
	}
    
#endregion
	/// <summary>
	/// Attacks from AIRFORCE units do no harm to defenders. This one-argument form forwards with a
	/// multiplier of 1.
	/// </summary>
	public override void BeAttack (AttackerInfo2D _attacker)
	{
		if(_attacker.attacker.Category==ArmyCategory.AIRFORCE)
			return;
		BeAttack( _attacker, 1);
	}
	public override void BeAttack (AttackerInfo2D _attacker, float _mul)
	{
		if(_attacker.attacker.Category==ArmyCategory.AIRFORCE)
			return;
		
		base.BeAttack(_attacker,_mul);
	}
	
	protected virtual void Fire(BasicUnit _target)
	{
		// No shot is fired until fixedAPT seconds have passed since the current state began.
		if(Time.time-lastEnterStateTime<fixedAPT)
			return;
		lastAttackTime=Time.time;
        fireCoroutineID++;
        StartCoroutine(_Fire(fireCoroutineID));
	}

    protected virtual IEnumerator _Fire(int _fireCoroutineID)
	{
		yield return null;
	}



// look for new target
    protected virtual void TarOutAtkRangeWhenAtk()
    {
		// With isONA set, the unit keeps its target instead of searching.
		if(isONA)
		{
			return;
		}
        SearchTarget();
        if(target!=null)
        {
            StartAttack(target);
        }
        else
        {
            StartIdle();
        }
    }
// look for new target
    protected virtual void TarDestroyWhenAtk()
    {
        TarOutAtkRangeWhenAtk();
    }


    public override bool IsNeedSearch()
    {
		if(Health<float.Epsilon)
			return false;
        if(Time.time - lastSearchTime > EtceteraValue.unitSearchInterval
            && target==null)
        {
            return true;
        }
        return false;
    }

    public override bool IsTargetInAttackRange(BasicUnit _targetUnit)
    {
        lastConfirmTargetTime = Time.time;

        if(_targetUnit==null)
        {
            return false;
        }
		
		// Targets outside the unit's facing count as out of range whatever their distance.
		// lastConfirmTargetTime updates even for a null target.
		if(!IsFacedPoint(_targetUnit.transform.position))
		{
			return false;
		}
		
        Vector3 delta = _transform.position;
		// CalcSqrtScanRange is compared with the squared distance. This check measures from the
		// unit itself and includes z.
		float delSquare = CalcSqrtScanRange();
		if( (_targetUnit.transform.position - delta).sqrMagnitude > delSquare)
		{
			return false;
		}


        return true;
    }


    public override BasicUnit SearchTarget()
    {
        lastSearchTime = Time.time;

        BasicUnit tempTarget = null;

        // A retreating leader leaves target unchanged, because the method returns before assigning
        // it.
        if(leaderUnit!=null && leaderUnit.IsRetreating)
        {
            return null;
        }
        float scanRangeSquar=CalcSqrtScanRange();
        // The search measures from the leader when there is one, ignores z, and skips units this
        // unit has no power against.
        Vector3 del=leaderTrans==null?_transform.position:leaderTrans.position;
        float minSquareDis= float.MaxValue;
        var unitList = isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;
        for (int i = 0; i < unitList.Count; i++)
        {
            BasicUnit unit = unitList[i];
            if( unit == null || unit.Health<float.Epsilon)
                continue;
			if(attackAttribute.power[(int)unit.Category]<=0)
			{
				continue;
			}
			
			if(!IsFacedPoint(unit.transform.position))
			{
				continue;
			}
				
			Vector3 tempDel=unit.transform.position - del;
			tempDel.z=0;
			float delSquare=tempDel.sqrMagnitude;
			if( delSquare > scanRangeSquar )
			{
				continue;
			}
			// With <=, an equally near unit later in the list wins the tie.
			if(delSquare <= minSquareDis)
			{
				minSquareDis=delSquare;
				tempTarget=unit;
			}
				
        }

        target=tempTarget;
        lastConfirmTargetTime=Time.time;
        return tempTarget;
    }

	public override int NearEnemyCnt ()
	{
		
		if(Health<float.Epsilon)
			return 0;
		int cnt=0;

    	// Unlike SearchTarget, counting ignores facing and needs a distance strictly below the
    	// squared range.
    	var unitList = isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;
		
        float scanRangeSquare=CalcSqrtScanRange();
		Vector3 del=leaderTrans==null?_transform.position:leaderTrans.position;
        for (int i = 0; i < unitList.Count; i++)
        {
            BasicUnit unit = unitList[i];
			
            if( unit == null || unit.Health<float.Epsilon)
                continue;
			if(attackAttribute.power[(int)unit.Category]<=0)
			{
				continue;

			}
			
			Vector3 tempDel=unit.transform.position - del;
			tempDel.z=0;
			float delSquare=tempDel.sqrMagnitude;
			if(delSquare < scanRangeSquare)
			{
				cnt++;
			}
		}
		return cnt;	
	}


}
