/*
 * Spawns a side's units: either a grouped formation column, a lone unit, or a wave of support
 * units. CreateNormal reads group data for the unit code and stacks units down the road by the
 * separation distance. It registers every formation unit in one GroupManager group, in order, so
 * that index 0 becomes the leader. CreateSupport spawns units off-screen behind the target and
 * gives each one a target point. Both methods return every unit they created.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyBuilder: MonoBehaviour{
	
	#region -Singleton Pattern
	private static ArmyBuilder _inst;
	/// <summary>
	/// Lazy accessor: it reuses a cached instance, then one found in the scene, and only then
	/// creates a new GameObject that carries the component.
	/// </summary>
	public static ArmyBuilder Inst{
		get{
			if(!_inst)
			{
				_inst = FindObjectOfType(typeof(ArmyBuilder)) as ArmyBuilder;
				if(!_inst)
				{
					GameObject controller = new GameObject("ArmyBuilder");
					_inst = controller.AddComponent<ArmyBuilder>();
				}
			}
			return _inst;
		}
	}
	#endregion
	
	#region -OnDestroy()
	private void OnDestroy(){
		// Clears the static cache so the next Inst call finds or creates a fresh component.
		_inst = null;
	}
	#endregion
	/// <summary>
	/// Builds from group data when the code has any. Otherwise it makes one ungrouped unit at the
	/// given or random height, with no boundary clamp.
	/// </summary>
	public List<BasicUnit> CreateNormal(bool _isA, string _unitCode, int _unitLevel, Vector3 _initPos, InitPointType _initPointType)
	{
		List<BasicUnit> allCreateUnit = new List<BasicUnit>();
		GroupDataInfo inf = GroupData.Intance.GetGroupDataInfo(_unitCode);
		
		if(null!= inf){
			
			List<string> extraUnits = GroupData.Intance.GetExtraUnit(_unitCode,_isA,_unitLevel);
			
			if(_initPointType == InitPointType.Random){
				_initPos.y = RoadManager.GetRandomY();
			}
			// The column starts one spacing above the point and each unit steps down by one
			// spacing. Example: spacing 10, 3 members plus 1 extra, bottom 0, y 20 becomes 30. The
			// minimum is 0+10*4=40, so units land at 40, 30, 20 and 10.
			_initPos.y += inf.separateDis;
			
			//make sure the begining unit won't go beyond the upper boundary			
			if(_initPos.y > RoadManager.RoadUpY){
				_initPos.y = RoadManager.RoadUpY;
			}
			else if(_initPos.y < RoadManager.RoadBottomY+inf.separateDis*(inf.number+extraUnits.Count))
			{
				_initPos.y = RoadManager.RoadBottomY + inf.separateDis * (inf.number+extraUnits.Count);
			}

			// create units by formation
			int groupId = GroupManager.Instance.SequenceID;
			for(int i=0;i<inf.number;i++)
			{
				BasicUnit bu = UnitFactory2D.Instance.CreateUnit(inf.members[i], 
					_isA, _unitLevel, _initPos, Quaternion.identity);
				_initPos.y -= inf.separateDis;
				GroupManager.Instance.AddToGroup(bu, groupId, i);
				allCreateUnit.Add(bu);
			}
			// create extra units
			for(int i=0;i<extraUnits.Count;i++){
				BasicUnit bu = UnitFactory2D.Instance.CreateUnit(extraUnits[i], 
					_isA, _unitLevel, _initPos,Quaternion.identity);	
				_initPos.y -= inf.separateDis;
				GroupManager.Instance.AddToGroup(bu,groupId, inf.number + i);
				allCreateUnit.Add(bu);
			}
		}else{
			if(_initPointType == InitPointType.Random){
				_initPos.y = RoadManager.GetRandomY();
			}
			BasicUnit bu = UnitFactory2D.Instance.CreateUnit(_unitCode, _isA, _unitLevel, _initPos,Quaternion.identity);
			allCreateUnit.Add(bu);
		}
		
		return allCreateUnit;
	}

	/// <summary>
	/// Units whose code contains "F1" get no smoke mark and start at the side's original born point
	/// x. Other units start offset from the target.
	/// </summary>
	public List<BasicUnit> CreateSupport(bool _isA, string _unitCode, int _unitLevel, Vector3 _tarPos){
		// create visual mark
		if(!_unitCode.Contains("F1")){
			ExplosionManager.instance.MakeMarkSmoke(DataUtil.GetVisableZ(_tarPos));
			if(GlobalStateKeeper.Instance.IsPVP())
				NetworkManager_F.Instance.SendCreateSupportMark(_tarPos);
		}
		
		List<BasicUnit> allCreateUnit = new List<BasicUnit>();
		// movedir is +1 when the local battle site is 0 and -1 otherwise, and it is flipped for
		// side A.
		int movedir = (int)BattleManager.Inst.LocalBattleSite== 0 ? 1:-1;
		if(_isA){
			movedir *= -1;
		}
		
		int planeNum = 1;
		TechRecord tr = (_isA)?TechnologyManager.Instance.GetTechRecord(_unitCode):TechnologyManager.Instance.GetOppositeTechRecord(_unitCode, _unitLevel);
		if(tr != null){
			// Each ADDPLANE tech bonus adds planes to the single base plane.
			planeNum += tr.GetExtraAttr(TechnologyType.ADDPLANE);
		}
		
		UnitAttrWrap uaw = UnitAttrWrap.GetUnitAttr(_isA,_unitCode,_unitLevel,true);
		
		// The start is pushed back by speed times warning time, truncated to int. Example: speed
		// 50 and warning 2 give 100 units, so arrival follows the warning delay.
		int horOffset = (int)(uaw.moveSpeed * uaw.warningTime);
		Vector3 plannedPos = _tarPos;
		plannedPos.x = _tarPos.x + horOffset * movedir;
		
		ScreenInformation screen = ScreenInformation.BattlefieldScreen;
		// The spawn y is 1.15 screen heights above the view bottom, which puts it above the
		// visible screen.
		plannedPos.y = screen.ViewBottomY + (float)screen.ScreenHeight * 1.15f;
		
		if(_unitCode.Contains("F1")){
			plannedPos.x = BornPointMgr.Instance.GetOriBornPoint(_isA).position.x;
		}
		
		for(int i=0;i< planeNum; i++){
			Vector3 plusRandomPos = _tarPos;
			// The first plane aims at the exact target. Later planes get an integer jitter in
			// -20..19 per axis, clamped back onto the road.
			if(i!=0){
				plusRandomPos.x += Random.Range(-20,20);
				plusRandomPos.y += Random.Range(-20,20);
				
				plusRandomPos = RoadManager.ClampPoint(plusRandomPos);
			}
			BasicUnit bu = UnitFactory2D.Instance.CreateUnit(_unitCode, _isA, _unitLevel, 
				plannedPos, Quaternion.identity, plusRandomPos);
			
			// Each following plane spawns 100 units further back along the approach.
			plannedPos.x += -100 * movedir;
			
			allCreateUnit.Add(bu);
		}
		return allCreateUnit;
	}
}
