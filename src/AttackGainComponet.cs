/*
 * Gives an attack power-up to allied armor and soldier units inside the owner's area, and removes
 * it when they leave or the owner dies, tracking boosted units in nearUnits.
 */
using UnityEngine;

/// <summary>
/// 提高单位攻击力的技能管理类
/// </summary>
public class AttackGainComponet : AreaEffectComponent {
	#region Public Methods
	
	public override void Init(BasicUnit _owner)
	{
		base.Init(_owner);
		
		availableCategory.Add(ArmyCategory.ARMOR);
		availableCategory.Add(ArmyCategory.SOLDIERS);
	}

	protected override void OnUnitInArea(BasicUnit _bu)
	{
		// Units already powered up are left alone and not recorded, so OnUnitOutArea never removes
		// a boost this component did not give.
		if(!_bu.IsPowerUp)
		{
            _bu.InPowerUp(EtceteraValue.cmdPowerAddRate);
            nearUnits.Add(_bu);
		}
	}
	
	protected override void OnUnitOutArea(BasicUnit _bu)
	{
        if (_bu.IsPowerUp && nearUnits.Contains(_bu))
		{
			_bu.OutPowerUp();
            nearUnits.Remove(_bu);
		}
	}
	public override void OnUnitDie ()
	{
		base.OnUnitDie ();
        foreach (BasicUnit bu in nearUnits)
        {
            bu.OutPowerUp();
        }
	}
	#endregion
}
