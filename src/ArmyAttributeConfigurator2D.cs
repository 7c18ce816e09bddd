/*
 * Builds a unit's runtime combat stats when it is configured, using its code, level and side. It
 * starts from level- and tech-adjusted values given by UnitAttrWrap.GetUnitAttr. It then adds the
 * rate, range, speed and crit values from the BasicAttrManager tables, plus further technology
 * bonuses. The tech record depends on the side: an IsA unit uses its own record, and any other
 * unit uses an opposing record built for its level. ConfigAttribute writes every derived field
 * onto the unit, then calls SetLayer last to put the unit's GameObject on its side's physics
 * layer.
 */
using UnityEngine;

public class ArmyAttributeConfigurator2D
{
    public static void ConfigAttribute(BasicUnit _unit)
    {
        int level = _unit.Level;

        AttackAttr attackAttr = BasicAttrManager.instance.GetAttackAttr(_unit.UnitCode);

        LevelUpData levelUpData = BasicAttrManager.instance.GetLevelUpData(_unit.UnitCode);
        BasicAttr basicAttr = BasicAttrManager.instance.GetBasicAttr(_unit.UnitCode);
        
        // The wrap already includes level growth and tech bonuses for hp, armor and avoid, so only
        // the values read from attackAttr and basicAttr get tech added below.
        var wrap = UnitAttrWrap.GetUnitAttr(_unit.IsA, _unit.UnitCode, level);

        _unit.AttackAttribute = attackAttr;
        _unit.BasicAttribute = basicAttr;

        //基本属性
        float health = (float)(wrap.hp * EtceteraValue.healthRate);
        float armor = (float)wrap.armor;
        float avoid =(float)wrap.avoid;
        float atkRange = attackAttr.attackRange;
        float moveSpeed = basicAttr.moveSpeed;

        _unit.Category = basicAttr.category;
        // Base crit plus per-level gain: cri 5, a level-up cri of 1 and level 3 give 8. The CRI1
        // tech bonus is added further down.
        _unit.CriRate = (int)basicAttr.cri + levelUpData.cri * level;
        float dmage = attackAttr.rate;
        float fixedapt = attackAttr.apt;

        TechRecord techRecord = null;
        if (_unit.IsA)
        {
            techRecord = TechnologyManager.Instance.GetTechRecord(_unit.UnitCode);
        }
        else
        {
            techRecord = TechnologyManager.Instance.GetOppositeTechRecord(_unit.UnitCode, level);
        }
        // With no record or an empty one, this whole block is skipped, and SweepMine, ExtraProtect
        // and the attack ratios are not written by this method.
        if (techRecord != null && !techRecord.IsEmpty())
        {
            //额外的移动加成

            moveSpeed += techRecord.GetExtraAttr(TechnologyType.SPEED);
            //额外的攻击范围百分比

            atkRange += atkRange * techRecord.GetExtraAttr(TechnologyType.ATKRANGE) * 0.01f;
            
            //扫雷

            if (techRecord.GetExtraAttr(TechnologyType.SWEEPMINE) > 0)
            {
                // Any positive SWEEPMINE bonus sets the same fixed value, whatever its size.
                // Without one the field is reset to 0.
                _unit.SweepMine = 999999;
            }
            else
            {
                _unit.SweepMine = 0;
            }

            //攻速

            int addSpd = techRecord.GetExtraAttr(TechnologyType.ATKSPEED);
            // ATKSPEED is a percentage of the rate: rate 2 with addSpd 50 becomes 3, so
            // AttackInterval below becomes 1/3.
            dmage += dmage * addSpd * 0.01f;

            _unit.CriRate += techRecord.GetExtraAttr(TechnologyType.CRI1);//暴击率 
            _unit.ExtraProtect = techRecord.GetExtraAttr(TechnologyType.EXTRAPRO);//额外防御
            
            //攻击效果
            _unit.AddAtkRatio(techRecord.GetExtraAttr(TechnologyType.ATK1));
            _unit.AddAtkRatio(techRecord.GetExtraAttr(TechnologyType.ATK2SOL),ArmyCategory.SOLDIERS);
            _unit.AddAtkRatio(techRecord.GetExtraAttr(TechnologyType.ATK2ARM), ArmyCategory.ARMOR);
            _unit.AddAtkRatio(techRecord.GetExtraAttr(TechnologyType.ATK2AIR), ArmyCategory.AIRFORCE);

        }

        // Turns armor into a multiplier: armor 0 gives 1, armor 100 gives 0.5, and larger
        // non-negative armor approaches 0.
        _unit.FixedArmor = 100.0f / (armor + 100.0f);




        // avoid is a percentage, so 15 becomes 0.15.
        _unit.AvoidRate = avoid * 0.01f;

        _unit.Health = _unit.MaxHealth = health;
        
        // The default stands only when the rate is exactly zero, which avoids a division by zero.
        _unit.AttackInterval = float.MaxValue;

        if (dmage != 0.0f)
        {
            _unit.AttackInterval = 1.0f / dmage;
        }

        _unit.FixedAPT = fixedapt;

        _unit.FixedAtkRange = atkRange;

        _unit.NormalSpeed = moveSpeed;

        //layer
        SetLayer(_unit);
    }

    /// <summary>
    /// A units go to LayerManager.A_Layer and all others to B_Layer.
    /// </summary>
    static void SetLayer(BasicUnit _unit)
    {
        if (_unit.IsA)
        {
            _unit.gameObject.layer = LayerManager.A_Layer;
        }
        else
        {
            _unit.gameObject.layer = LayerManager.B_Layer;
        }
    }
}
