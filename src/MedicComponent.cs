using UnityEngine;

/// <summary>
/// Area effect that heals or repairs units in range. Soldiers use the medic rate and other
/// categories use the repair rate, plus tech bonuses. It tracks the units it started healing so it
/// can stop healing them.
/// </summary>
public class MedicComponent : AreaEffectComponent {
	
	private int medicValue;
	
	public override void Init(BasicUnit _owner){
		base.Init(_owner);
		// Only units of the owner's own category are affected.
		availableCategory.Add(owner.Category);
		
		if(_owner.Category == ArmyCategory.SOLDIERS){
			medicValue = (int)EtceteraValue.medicRecoverRate;
		}else{
			medicValue = (int)EtceteraValue.repairRecoverRate;
		}
		
		TechRecord tr = TechnologyManager.Instance.GetTechRecord(unitCode);
		if(tr!= null){
			if(!tr.IsEmpty()){
				if(_owner.Category == ArmyCategory.SOLDIERS){
					medicValue += tr.GetExtraAttr(TechnologyType.MEDIC);
				}else{
					medicValue += tr.GetExtraAttr(TechnologyType.REPAIR);
				}
			}
		}
	}
	
	protected override void OnUnitInArea(BasicUnit _bu){
		// Units already healing are neither healed again nor tracked, so they are not ended by
		// this component later.
		if(!_bu.IsHealing){
			_bu.InHeal(medicValue);
			nearUnits.Add(_bu);
		}
		
	}
	
	protected override void OnUnitOutArea(BasicUnit _bu){
		if(_bu.IsHealing && nearUnits.Contains(_bu)){
			_bu.OutHeal();
			nearUnits.Remove(_bu);
		}
	}
	
	public override void OnUnitDie(){
		base.OnUnitDie();
		
		// When the owner dies, healing ends for every unit this component started.
		foreach(BasicUnit bu in nearUnits){
			bu.OutHeal();
		}
	}
}
