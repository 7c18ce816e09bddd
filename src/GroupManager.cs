using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// One unit's membership record: group id, slot index in the formation, and the row spacing from
/// group data for its unit code, which defaults to 10.
/// </summary>
public class  GroupInfo{
	public BasicUnit unit;
	public int groupID;
	public int index;
	public int separateDis = 10;
	
	public GroupInfo (BasicUnit _unit, int _groupID, int _index){
		unit = _unit;
		groupID = _groupID;
		index = _index;
		GroupDataInfo inf = GroupData.Intance.GetGroupDataInfo(_unit.UnitCode);
		if(null!= inf){
			separateDis = inf.separateDis;
		}
	}
	
	
	public void Clear(){
		unit = null;
	}
}

/// <summary>
/// Keeps formation groups as one flat list of GroupInfo records keyed by group id and index, where
/// index 0 is the leader. AddToGroup links each member to the current leader. Remove, which runs on
/// every unit destroy event, closes the index gap and promotes the next unit when the leader is
/// lost. The path, stop and start methods fan a command from one unit out to its movable group
/// members. For path points they shift y by the index difference so the column keeps its spacing.
/// </summary>
public class GroupManager : MonoBehaviour {

	private List<GroupInfo> unitGroup;
	private int sequenceID;
	private static GroupManager _instance;
	
	/// <summary>
	/// Each read increments before returning, so ids start at 1 and every call yields a new id.
	/// </summary>
	public int SequenceID{
		get{ 
			sequenceID++;
			return sequenceID;
		}
	}
	
	public static GroupManager Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof(GroupManager)) as GroupManager;
				if (!_instance) {
					GameObject obj = new GameObject("GroupManager");
					_instance = obj.AddComponent<GroupManager>();				
				}
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		sequenceID = 0;
		unitGroup = new List<GroupInfo>();
		UnitManager2D.UnitDestroyEvent += new UnitGeneralDelegate(OnUnitDestroy);
	}
	
	void OnDestroy() {
		foreach(GroupInfo inf in unitGroup){
			inf.Clear();
		}
		unitGroup.Clear();
		unitGroup = null;
		UnitManager2D.UnitDestroyEvent -= new UnitGeneralDelegate(OnUnitDestroy);
		_instance = null;
	}
	
	/// <summary>
	/// Returns false and changes nothing when the unit is already listed. Members must be added
	/// after their leader to inherit its speed and range; otherwise they follow themselves.
	/// </summary>
	public bool AddToGroup(BasicUnit _unit, int _groupID, int _index){
		bool isAdded = false;
		if(!IsGrouped(_unit)){
			_unit.GroupID = _groupID;
			_unit.Index = _index;
			GroupInfo groupInfo = new GroupInfo(_unit,_groupID,_index);
			unitGroup.Add(groupInfo);
			isAdded = true;
			
			// original leader
			_unit.OriginalLeader = (_index == 0);
			// member
			if(_unit.OriginalLeader == false){
				BasicUnit leader = GetGroupLeader(_groupID);
				if(leader != null){
					// this section is only for synchronization
                    _unit.NormalSpeed = leader.NormalSpeed;
                    _unit.FixedAtkRange = leader.FixedAtkRange;

					_unit.LeaderTrans = leader.transform;

                    if (_unit.IsOA)
                    {
                        NetworkManager_F.Instance.SendUnitSpeed(_unit);
                    }

				}else{
					// temp solution: follow itself
					_unit.LeaderTrans = _unit.transform;
				}
			}else{
				_unit.LeaderTrans = _unit.transform;
			}
		}
		return isAdded;
	}
	
	public void Remove(BasicUnit _unit){
		// A negative GroupID means the unit is ungrouped.
		if(_unit.GroupID < 0){
			return;
		}
		int leaderGroupID = (int)_unit.GroupID; // backup for set new leader
		int unitIndex = (int)_unit.Index; // backup for set new leader
		int i=0;
		// i advances only when nothing was removed, because RemoveAt shifts the next record into
		// slot i. Later slots move down one. Example: removing index 1 from 0, 1, 2 leaves 0, 1.
		while(i<unitGroup.Count){
			bool isRemoved = false;
			if(unitGroup[i].groupID == _unit.GroupID){
				if(unitGroup[i].index == _unit.Index){
					isRemoved = true;
					unitGroup[i].unit.LeaderTrans = null;
					unitGroup.RemoveAt(i);
				}
				else if(unitGroup[i].index > _unit.Index){
					int toIndex = unitGroup[i].index -1;
					unitGroup[i].index = toIndex;
					unitGroup[i].unit.Index = toIndex;
				}
			}
			if(!isRemoved){
				i++;
			}
		}
		
		// After removing the leader, the old index 1 is now index 0. Every member, including the
		// new leader, then follows it and takes its attack range.
		if(unitIndex == 0){ // is leader
			// set new leader; select corresponding leader part
			BasicUnit newLeader = GetGroupLeader(leaderGroupID);
			if(newLeader != null){
				List<BasicUnit> members = GetGroupMemember(newLeader); // will return unit[0] as well
				foreach(BasicUnit menber in members){
					if(menber != null){
						menber.LeaderTrans = newLeader.transform;
						menber.FixedAtkRange = newLeader.FixedAtkRange;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first record of the group with index 0, or null when none is left.
	/// </summary>
	public BasicUnit GetGroupLeader(int _groupID){
		BasicUnit leader = null;
		for(int i=0;i<unitGroup.Count;i++){
			GroupInfo inf = unitGroup[i];
			if(inf.groupID == _groupID && inf.index == 0){
				leader = inf.unit;
				break;
			}
		}
		return leader;
	}
	
	/// <summary>
	/// Falls back to the unit itself when it is ungrouped or its group has no leader.
	/// </summary>
	public BasicUnit GetGroupLeader(BasicUnit _unit){
		if(_unit.GroupID < 0){
			return _unit;
		}
		BasicUnit leader = GetGroupLeader(_unit.GroupID);
		return leader == null? _unit:leader;
	}
	
	/// <summary>
	/// An ungrouped unit yields just itself. A grouped unit yields every listed member of its
	/// group, including the leader, which may be an empty list if the unit is not listed.
	/// </summary>
	public List<BasicUnit> GetGroupMemember(BasicUnit _unit){
		List<BasicUnit> members = new List<BasicUnit>();
		if(_unit.GroupID < 0){
			members.Add (_unit);
		}else{
			for(int i=0;i<unitGroup.Count;i++){
				GroupInfo inf = unitGroup[i]; 
				if(inf.groupID == _unit.GroupID){
					members.Add (inf.unit);
				}
			}
		}
		
		return members;
	}
	
	/// <summary>
	/// True when the group list is empty or its only member is this unit.
	/// </summary>
	public bool IsLastOne(BasicUnit _unit){
		bool isLast = false;
		List<BasicUnit> members = GetGroupMemember(_unit);
		int memberCnt = members.Count;
		if(memberCnt == 0){
			isLast = true;
		}else if(memberCnt == 1){
			if(_unit == members[0]){
				isLast = true;
			}else{
				isLast = false;
			}
		}else{
			isLast = false;
		}
		return isLast;
	}
	
	private bool IsGrouped(BasicUnit _unit){
		bool isGrouped = false;
		for(int i=0;i < unitGroup.Count;i++){
			GroupInfo inf = unitGroup[i];
			if(inf.unit == _unit){
				isGrouped = true;
				break;
			}
		}
		return isGrouped;
	}

	public void ShowCircle(MovableUnit _mUnit){
		_mUnit.ShowCircle(GetGroupMemember(_mUnit).Count);
	}


	public void AddPathPoint(MovableUnit _mUnit, Vector3 _point)
	{
		if(_mUnit.GroupID< 0){
			_mUnit.AddPathPoint(_point);
		}else{
			int indexTrans = 0;
			foreach(GroupInfo group in unitGroup)
			{
				if(group.groupID == _mUnit.GroupID && group.unit is MovableUnit){
					// Each member's point is offset by its index distance times its own spacing.
					// Example: caller at index 0, member at index 2, spacing 10 gives a point 20
					// lower.
					indexTrans = group.unit.Index - _mUnit.Index;
					Vector3 tar = _point;
					tar.y -= indexTrans * group.separateDis;
					((MovableUnit)group.unit).AddPathPoint(tar);
				}
			}
		}
	}
	
	public void ClearPath(MovableUnit _mUnit)
	{
		if(_mUnit.GroupID< 0){
			_mUnit.ClearPath();
		}else{
			foreach(GroupInfo group in unitGroup)
			{
				if(group.groupID == _mUnit.GroupID && group.unit is MovableUnit){
					((MovableUnit)group.unit).ClearPath();
				}
			}	
		}
	}
	
	public void SetPathPoints(MovableUnit _mUnit, Vector3[] _path)
	{
		if(_mUnit.GroupID< 0){
			_mUnit.SetPathPoints(_path);
		}else{
			int indexTrans = 0;
			foreach(GroupInfo group in unitGroup)
			{
				if(group.groupID == _mUnit.GroupID && group.unit is MovableUnit){
					MovableUnit mu = (MovableUnit)group.unit;
					indexTrans = mu.Index - _mUnit.Index;
					
					// Each member gets its own copy of the path, shifted the same way as in
					// AddPathPoint.
					Vector3[] tarPath = new Vector3[_path.Length];
					for(int i=0;i<_path.Length;i++){
						tarPath[i] = _path[i];
						tarPath[i].y -= indexTrans * group.separateDis;
					}
					mu.SetPathPoints(tarPath);
				}
			}	
		}
	}

	public void StopMove(MovableUnit _mUnit)
	{
		if(_mUnit.GroupID< 0){
			_mUnit.StopMove();
		}else{
			foreach(GroupInfo group in unitGroup)
			{
				if(group.groupID == _mUnit.GroupID && group.unit is MovableUnit){
					((MovableUnit)group.unit).StopMove();
				}
			}	
		}
	}
	
	/// <summary>
	/// Changes only the given unit's speed, by the fence rate.
	/// </summary>
	public void GroupEnterSpeedArea(BasicUnit _unit){
		_unit.SpeedDown(EtceteraValue.fenceSpeedRate);
	}
	
	public void GroupExitSpeedArea(BasicUnit _unit){
		_unit.SpeedUp(EtceteraValue.fenceSpeedRate);
		
	}
	
	public void GroupStartMove(BasicUnit _unit){
		// Only a grouped unit at index 0 starts its other movable members.
		if(_unit.GroupID >=0 && _unit.Index == 0){
			List<BasicUnit> members = GetGroupMemember(_unit);
			for(int i=0 ;i<members.Count;i++){
				if(members[i] != _unit && members[i] is MovableUnit){
					((MovableUnit)members[i]).StartMove();
				}
			}
		}
	}

	public void GroupStartAttack(BasicUnit _unit){
		if(_unit.GroupID >=0 && _unit.Index == 0){
			List<BasicUnit> members = GetGroupMemember(_unit);
			for(int i=0 ;i<members.Count;i++)
			{
				// Members with the leader's unit code keep moving; other moving members switch to
				// idle.
				if(members[i] != _unit && members[i] is MovableUnit && members[i].UnitCode != _unit.UnitCode)
				{
					MovableUnit mUnit = (MovableUnit)members[i];
					if(mUnit.CurState == UnitState.Move)
					{
						mUnit.StartIdle();
					}
				}
			}
		}
	}
	
	private void OnUnitDestroy(BasicUnit _unit){
		Remove(_unit);
	}
		
}
