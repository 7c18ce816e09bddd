/*
 * Marks a side's spawn point and its end-of-map line. On Awake it registers itself with
 * BornPointMgr. On Start it adds a tall trigger box, reveals fog for side A's point, builds a base
 * camp when that side needs one, and watches for unit destruction. The host checks about once a
 * second for enemy ground units that have reached or passed this point and ends the battle.
 * Destroying the bound camp unit also ends the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BornPoint : MonoBehaviour {
	#region public viriables
	public BattleSite battleSite;
	#endregion
	
	#region private viriables
	private const float DETECT_INTERVAL = 1;
	private float lastDetecedTime ;
	/// <summary>
	/// The first unit created by the camp build; when it is destroyed the game ends.
	/// </summary>
	private BasicUnit bindUnit;
	#endregion
	
	private void Awake(){
		BornPointMgr.Instance.ResetOriBornPoint(battleSite,transform);
		BornPointMgr.Instance.ResetCampBornPoint(battleSite,transform);
	}

	// Use this for initialization
	private void Start () {
		BoxCollider bh = gameObject.AddComponent<BoxCollider>();
		// The box is thin along x and very tall in y, so it spans the whole road height at this x.
		bh.size = new Vector3(10,1000,100);
		bh.isTrigger = true;
		lastDetecedTime = Time.realtimeSinceStartup;
		
		if(!GlobalStateKeeper.Instance.IsInState(GameState.DEBUG))
		{
			BattleSite battleSideA = BattleManager.Inst.GetBattleSite(true);
			
			if(battleSideA == battleSite)
			{
				FOWRevealer fow = gameObject.AddComponent<FOWRevealer>();
				fow.range.y = 800;
				fow.range.x = 600;
			}
			
			// The camp is skipped only on the opponent's side, when this client is a PVP non-host
			// or when a non-PVP mission is Endless.
			bool isNeedToBuildCamp = true;
			if(battleSite != battleSideA)
			{
				bool isPvp = GlobalStateKeeper.Instance.IsPVP();
				if(isPvp)
				{
					bool isHost = GlobalStateKeeper.Instance.IsInState(GameState.IS_HOST);
					if(!isHost)
					{
						isNeedToBuildCamp = false;
					}
				}
				else if(MissionManager.Instance.CurMissionType == MissionType.Endless)
				{
					isNeedToBuildCamp = false;
				}
			}
			if(isNeedToBuildCamp)
			{
				StartCoroutine(_BuildBaseCamp());
			}
			
			UnitManager2D.UnitDestroyEvent += OnUnitDestroy;
		}
	}
	
	#region -OnDestroy
	private void OnDestroy()
	{
		UnitManager2D.UnitDestroyEvent -= OnUnitDestroy;
		bindUnit = null;
	}
	#endregion

	private IEnumerator _BuildBaseCamp()
	{
		// Camp creation waits one frame before running.
		yield return null;

		BattleSite playerSite = BattleManager.Inst.GetBattleSite(true);
		bool isA = (playerSite == battleSite );
		int offset = 300;
		Vector3 buildPos = transform.position;
		// The camp sits 300 units inside the left camera bound for site 0, otherwise 300 inside
		// the right bound.
		buildPos.x = (int)battleSite == 0? 
			InGameCameraControl.Inst.leftBound + offset : InGameCameraControl.Inst.rightBound - offset;
		
		string unitCode = "AB1";
		Country country = isA? GlobalStateKeeper.Instance.PlayerCountry : GlobalStateKeeper.Instance.OppositeCountry;
		// The camp unit code depends on the side's country; any country other than DE uses "AB1".
		switch(country){
		case Country.USA:
			unitCode = "AB1";
			break;
		case Country.DE:
			unitCode = "GB1";
			break;
		default:
			unitCode = "AB1";
			break;
		}
		
		if(isA)
		{
			List<BasicUnit> temp = PlayerCommander2D.Instance.CreateNormalArmy(unitCode,buildPos);
			bindUnit = temp[0];
		}
		else
		{
			List<BasicUnit> temp = OppositeCommander2D.Instance.CreateArmyAtPoint(unitCode,buildPos);
			bindUnit = temp[0];
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 25);
	}

	// Update is called once per frame
	private void Update () {
		// serverUpdate
		if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_HOST)) {
			return;
		}
		// Uses real time, so the one-second interval is independent of Time.timeScale and runs
		// only on the host.
		if (Time.realtimeSinceStartup - lastDetecedTime > DETECT_INTERVAL) {
			lastDetecedTime = Time.realtimeSinceStartup;
			Detect();
		}	
	}

	private void Detect() {
		DetectUnits(UnitManager2D.Instance.UnitListA);
		DetectUnits(UnitManager2D.Instance.UnitListB);
	}
	
	private void DetectUnits(List<BasicUnit> unitList) {
		for(int i=0;i<unitList.Count;i++)
		{
			BasicUnit bu = unitList[i];
			if(null == bu)
			{
				continue;
			}

			if(!(bu is GroundMovableUnit))
			{
				continue;
			}

			GroundMovableUnit gmu = (GroundMovableUnit)bu;
			// A unit counts as arrived when it is within arriveCampDis of this point or beyond it
			// toward the map edge: lower x for site 0, higher x for the other site.
			if((int)battleSite == 0)
			{
				if(Mathf.Abs (gmu.transform.position.x - transform.position.x) < EtceteraValue.arriveCampDis ||
				   gmu.transform.position.x < transform.position.x)
				{
					CheckWhenOutBound(bu);
				}
			}
			else
			{
				if(Mathf.Abs (gmu.transform.position.x - transform.position.x) < EtceteraValue.arriveCampDis ||
				   gmu.transform.position.x > transform.position.x)
				{
					CheckWhenOutBound(bu);
				}
			}
		}
	}
	
	private bool CheckWhenOutBound(BasicUnit _unit) {
		bool isOut = false;
		// Only units of the side that doesn't own this point matter. In DEBUG they are simply
		// retired.
		if (battleSite != BattleManager.Inst.GetBattleSite(_unit.IsA)) {
			isOut = true;
			if (GlobalStateKeeper.Instance.IsInState(GameState.DEBUG)) {
				_unit.Retired();
				return isOut;
			}
			// A side-A unit reaching the enemy point wins the mission, or is retired in Endless
			// missions. An enemy unit reaching side A's point loses it.
			if (_unit.IsA) {
				if (MissionManager.Instance.CurMissionType != MissionType.Endless) {
					Win();
				} else {
					_unit.Retired();
				}
			} else {
				Lost();
			}	
		}
		
		return isOut;
	}
	
	private void Win() {
		FightingManager.Inst.GameWin(2);
	}
	
	private void Lost() {
		FightingManager.Inst.GameLost(2);
	}
	
	private void OnUnitDestroy(BasicUnit _unit) {
		// The camp's loss decides the battle: losing A's camp is a defeat, and losing the other
		// camp is a win.
		if(bindUnit == _unit ) {
			UnitManager2D.Instance.AllStopMove();
			if (bindUnit.IsA) {
				Lost();
			} else {
				Win();
			}
		}
	}
	
}
