/*
 * A capture point in the middle of the field where a halted armor unit can build a tower for its
 * side. Start mirrors the area and prompt for the right-hand site, registers with BornPointMgr and
 * subscribes to tower-death and drag messages; OnDestroy undoes these. Trigger callbacks start a
 * timed build when Level is 0. Update runs the timer, and on the host BuildTower spawns the tower,
 * which BindTowerUnit links to the point at Level 2. A TowerDead message for the bound unit resets
 * the point to EMPTY at Level 0, while Update keeps the prompt flickering, static or hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiddleBornPoint : MonoBehaviour
{
	private const int NEARBY_OFFSET = 100;
	
	public float buildTime = 5f;
	public MiddleBornBuildBar mbb;
	
	public SHFlagManager flagMgr;
	
	/// <summary>
	/// 0 means no tower and lets a build start; BindTowerUnit sets 2, which blocks all further
	/// trigger handling; at 1 an arriving C1 or C2 unit replaces the bound one.
	/// </summary>
	public int Level;
	
	/// the area center postion to the born point postion
	Vector3 centerpos = new Vector3(120,0,0);
	/// <summary>
	/// Size in world units of the box tested by IsInArea and IsEnemyInArea: 100 wide, reaching 60
	/// above and below the point.
	/// </summary>
	float width = 100;
	float height = 120;
	
	/// <summary>
	/// the twinkle effect of work detection area
	/// </summary>
	public TwinkleSprite twinkleSprite;
	private bool isBuilding = false;
	/// <summary>
	/// Time.time when the current build began; Update compares the elapsed time against buildTime.
	/// </summary>
	private float startTime;
	
	/// <summary>
	/// Tower unit bound to this point; null while the point is EMPTY.
	/// </summary>
	BasicUnit myUnit = null;
	/// <summary>
	/// Armor unit whose stay drives the current build; cleared by CancelBuilding.
	/// </summary>
	BasicUnit buildingUnit = null;
	
	enum PromptState
	{
		Static = 0,
		Flicker = 1,
		Hide = 2
	}
	public MiddleBornPrompt promt;
	PromptState promptState = PromptState.Hide;
	
	MBPSTATE currentState;
	public MBPSTATE CurrentState
	{
		get { return this.currentState;}
	}
	
	public bool IsBuilding
	{
		get { return this.isBuilding;}
	}
	
	// Use this for initialization
	void Start ()
	{
		// On the right site the area offset is negated so it sits on the other side, and the
		// prompt is mirrored in x and turned 180 degrees.
		if( BattleManager.Inst.LocalBattleSite == BattleSite.Right )
		{
			centerpos = -centerpos;
			
			Vector3 tmppos = promt.transform.localPosition;
			tmppos.x = -tmppos.x;
			promt.transform.localPosition = tmppos;
			
			Vector3 eulerAngles = promt.transform.localEulerAngles;
			eulerAngles.y = 180f;
			promt.transform.localEulerAngles = eulerAngles;
		}
		/// register born point
		BornPointMgr.Instance.RegisterBornPoint( this );
		
		Messenger<string, bool>.AddListener("TowerDeadEvent", TowerDead );
		
		mbb.Cancel();
		StartCoroutine(AutoAdaptPosition());
		currentState = MBPSTATE.EMPTY;
		
		Messenger<Vector3>.AddListener( "DragWorldPoint", DragWorldPointDetect );
		Messenger.AddListener("EndDetect", ExitDetected );
	}
	
	void OnDestroy()
	{
		// Removal is skipped when the manager no longer exists.
		if( BornPointMgr.Exsits )
		{
			BornPointMgr.Instance.RemoveBornPoint( this );
		}
		Messenger<string, bool>.RemoveListener("TowerDeadEvent", TowerDead );
		
		Messenger<Vector3>.RemoveListener( "DragWorldPoint", DragWorldPointDetect );
		Messenger.RemoveListener("EndDetect", ExitDetected );
		
		myUnit = null;
		buildingUnit = null;
	}
	
	IEnumerator AutoAdaptPosition()
	{
		// Waits one frame before snapping the position with DataUtil.GetSuitablePos.
		yield return null;
		
		this.transform.position = DataUtil.GetSuitablePos( this.transform.position );
	}
	
	void TowerDead(string name, bool _isA)
	{
		// Reacts only when name and side both match the bound tower: the flag goes up, the point
		// leaves the manager's list for that side, the bar is cancelled and the point returns to
		// EMPTY.
		if( myUnit != null && myUnit.name == name && myUnit.IsA == _isA )
		{
			flagMgr.Up();
			Level = 0;
			BornPointMgr.Instance.RemoveMiddleBornPoint( this, myUnit.IsA );
			CancelUpgrade();
			myUnit = null;
			currentState = MBPSTATE.EMPTY;
		}
	}
	
	void OnBuildingComplete()
	{
		// Only the host spawns the tower; BindTowerUnit then sends a bind message when the unit
		// IsOA.
		if( GlobalStateKeeper.Instance.IsInState(GameState.IS_HOST) )
		{
			BuildTower( buildingUnit.IsA );
		}
	}
	
	void BuildTower( bool _isA )
	{
		string unitCode;
		List<BasicUnit> twList = null;
		if( _isA )
		{
			// Unit code is the country head code plus C2; side A uses the player's country and
			// commander, side B the opposite country and commander.
			unitCode = DataUtil.GetCountryHeadCode( GlobalStateKeeper.Instance.PlayerCountry ) + "C2";
			twList = PlayerCommander2D.Instance.CreateNormalArmy( unitCode, DataUtil.GetVisableZ(this.transform.position) );
		}
		else
		{
			unitCode = DataUtil.GetCountryHeadCode( GlobalStateKeeper.Instance.OppositeCountry ) + "C2";
			twList = OppositeCommander2D.Instance.CreateArmyAtPoint( unitCode, DataUtil.GetVisableZ(this.transform.position) );
		}
		
		// Only the first created unit becomes the tower.
		BindTowerUnit( twList[0] );
	}
	
	public void BindTowerUnit( BasicUnit _unit )
	{
		myUnit = _unit;
		
		if( myUnit.IsOA )
		{
			/// send bind message to other;
			string pos_x, w_name;
			// Invariant culture keeps the decimal separator independent of locale.
			pos_x = transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture);
			
			w_name = _unit.gameObject.name;
			NetworkManager_F.Instance.SendTowerBind( w_name, pos_x );
		}
		
		// The flag is lowered with the owner's country taken from the unit code.
		flagMgr.Down( DataUtil.GetCountryFromUnitCode(myUnit.UnitCode) );
		BornPointMgr.Instance.AddMiddleBornPoint( this, myUnit.IsA );
		if( myUnit.IsA )
		{
			currentState = MBPSTATE.ISA;
		}
		else
		{
			currentState = MBPSTATE.NOTA;
		}
		
		// Level 2 stops trigger handling; CancelBuilding ends the build and releases the occupying
		// group.
		Level = 2;
		CancelBuilding();
	}
	
	void OnTriggerEnter( Collider other )
	{
		// Ignored while a build runs or once Level is above 1.
		if( isBuilding ) return ;
		if( Level > 1 ) return ;
		
		BasicUnit triggerUnit = other.GetComponent<BasicUnit>();
		if( triggerUnit != null && triggerUnit.Category == ArmyCategory.ARMOR )
		{
			if( triggerUnit.IsONA )
			{
				return ;
			}
			
			// Moving units are skipped, so a unit must halt; the next checks place side A units in
			// the box at position minus centerpos and side B units in the mirrored box at position
			// plus centerpos.
			if( triggerUnit.CurState == UnitState.Move )
			{
				return ;
			}
			
			/// check if unit in the area
			if( triggerUnit.IsA && !IsInArea( triggerUnit.transform.position ) )
			{
				return ;
			}
			else if( !triggerUnit.IsA && !IsEnemyInArea( triggerUnit.transform.position ) )
			{
				return ;
			}
			
			// A build marks the group occupying, records the start time and begins the bar with
			// buildTime.
			if( Level == 0 )
			{
				/// enter build model;
				buildingUnit = triggerUnit;
				BuildUnitIn();
				startTime = Time.time;
				
				StartProg( buildTime );
				isBuilding = true;
			}
			else if( triggerUnit.UnitCode.Contains("C1") || triggerUnit.UnitCode.Contains("C2") )
			{
				// At Level 1 the arriving unit becomes myUnit at Level 2 and the old one is
				// destroyed; otherwise the arriving unit itself is destroyed.
				if( Level == 1 )
				{
					BasicUnit oldUnit = myUnit;
					myUnit = triggerUnit;
					Level = 2;
					
					oldUnit.ForceDestroy(null);
				}
				else
				{
					triggerUnit.ForceDestroy(null);
				}
			}
		}
	}
	void OnTriggerStay( Collider other )
	{
		// While idle, each stay frame retries the enter logic, so a unit that stops inside later
		// can still start a build; during a build, the building side A unit leaving the box
		// cancels it.
		if( !isBuilding )
		{
			OnTriggerEnter( other );
		}
		else
		{
			BasicUnit triggerUnit = other.GetComponent<BasicUnit>();
			
			if( buildingUnit != null && triggerUnit == buildingUnit )
			{
				if( triggerUnit.IsA && !IsInArea( triggerUnit.transform.position ) )
				{
					CancelBuilding();
				}
			}
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		BasicUnit triggerUnit = other.GetComponent<BasicUnit>();
		
		// Matched by name and side, not by reference.
		if( buildingUnit != null && triggerUnit != null && buildingUnit.name == triggerUnit.name && buildingUnit.IsA == triggerUnit.IsA )
		{
			CancelBuilding();
		}
	}
	
	
	void BuildUnitIn()
	{
		// Marks every member of the building unit's group as occupying; BuildUnitOut clears the
		// flag again.
		List<BasicUnit> tmpl = GroupManager.Instance.GetGroupMemember(buildingUnit) ;
		foreach( BasicUnit unit in tmpl )
		{
			unit.IsOccupying = true;
		}
	}
	
	void BuildUnitOut()
	{
		if( buildingUnit != null )
		{
			List<BasicUnit> tmpl = GroupManager.Instance.GetGroupMemember(buildingUnit) ;
			foreach( BasicUnit unit in tmpl )
			{
				unit.IsOccupying = false;
			}
		}
	}
	
	
	void CancelBuilding()
	{
		isBuilding = false;
		// Must run before buildingUnit is cleared, since BuildUnitOut uses it to find the group.
		BuildUnitOut();
		buildingUnit = null;
		
		mbb.Cancel();
	}
	
	public void CancelUpgrade()
	{
		mbb.Cancel();
	}
	
	public void StartProg(float time, string anim = "build")
	{
		mbb.BeginBuild(time);
	}
	
	void Update ()
	{
		// While EMPTY, the prompt is static when a side A unit is building or a finger is over the
		// area, and flickers otherwise; in any other state it is hidden. Each prompt call happens
		// only on a change of promptState.
		if( currentState == MBPSTATE.EMPTY )
		{
			if( isBuilding && buildingUnit != null && buildingUnit.IsA )
			{
				if( promptState != PromptState.Static )
				{
					FlickerPrompt( false );
				}
			}
			else if( isFingerOnArea )	/// on drag click or on finger click
			{
				if( promptState != PromptState.Static )
				{
					FlickerPrompt( false );
				}
			}
			else
			{
				if( promptState != PromptState.Flicker )
				{
					FlickerPrompt( true );
				}
			}
		}
		else
		{
			if( promptState != PromptState.Hide )
			{
				HidePrompt();
			}
		}
		
		if( isBuilding )
		{
			// A build completes once more than buildTime seconds pass with the unit alive; a dead
			// or missing unit cancels it. Example: start 10 and buildTime 5 complete on the first
			// frame after 15.
			if( buildingUnit != null && buildingUnit.Health > float.Epsilon )
			{
				if( Time.time - startTime > buildTime )
				{
					OnBuildingComplete();
				}
			}
			else
			{
				CancelBuilding();
			}
		}
	}
	
	void EnterDetected()
	{
		twinkleSprite.SetWork(true);
		
		isFingerOnArea = true;
	}
	
	void ExitDetected()
	{
		twinkleSprite.SetWork(false);
		
		isFingerOnArea = false;
	}
	
	public bool IsInBornDetect			(Vector3 worldPosition)
	{
		// Z is zeroed on both points so only XY distance counts.
		Vector3 pos1 = this.transform.position;
		pos1.z = 0f;
		
		worldPosition.z = 0f;
		
		return (pos1 - worldPosition).sqrMagnitude < 3600f;	// outer bound, 60
	}
	
	public Vector3 GetNearbyStandPoint( BattleSite _site )
	{
		// Right returns position plus centerpos, left position minus it; centerpos itself was
		// already negated in Start on a right local site. Example: unflipped (120,0,0) with Left
		// gives x minus 120.
		int off = _site==BattleSite.Right ? 1 : -1;
		
		return transform.position + centerpos * off;
	}
	bool isFingerOnArea = false;
	Vector3 curPromptPos;
	
	void DragWorldPointDetect( Vector3 pos )
	{
		// The area lights up only when the drag point is inside it and no side A tower or bound
		// unit is here; any other point, and the EndDetect message, switches it off.
		if( IsInArea( pos )
			&& currentState!=MBPSTATE.ISA
		   	&& myUnit == null )
		{
			EnterDetected();
		}
		else
		{
			ExitDetected();
		}
	}
	
	void OnDrawGizmos()
	{
		// Draws the side A box, centered at position minus centerpos.
		Gizmos.DrawCube( this.transform.position-centerpos, new Vector3(width, height, 0) );
	}
	
	bool IsInArea( Vector3 pos )
	{
		// Bounds are exclusive. Example: centerpos (120,0,0) with the point at x 0 needs x
		// strictly between -170 and -70 and y within 60 of the point.
		if( pos.x < this.transform.position.x - centerpos.x + 0.5f * width
		   && pos.x > this.transform.position.x - centerpos.x - 0.5f * width
		   && pos.y < this.transform.position.y + height * 0.5f
		   && pos.y > this.transform.position.y - height * 0.5f )
		{
			return true;
		}
		
		return false;
	}
	
	bool IsEnemyInArea( Vector3 pos)
	{
		// Mirror of IsInArea: the same example needs x strictly between 70 and 170.
		if( pos.x > this.transform.position.x + centerpos.x - 0.5f * width
		   && pos.x < this.transform.position.x + centerpos.x + 0.5f * width
		   && pos.y < this.transform.position.y + height * 0.5f
		   && pos.y > this.transform.position.y - height * 0.5f )
		{
			return true;
		}
		
		return false;
	}
	
	void FlickerPrompt( bool val ){
		// Unhides first, then records the state that Update compares to avoid repeat calls.
		promt.Hide( false );
		if( val )
		{
			promptState = PromptState.Flicker;
			promt.Flicker();
		}
		else
		{
			promptState = PromptState.Static;
			promt.Static();
		}
	}
	
	void HidePrompt(){
		promt.Hide( true );
		promptState = PromptState.Hide;
	}
	
}
