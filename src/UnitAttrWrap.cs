/*
 * Computes a unit code's stats at a given level as integers for display. It starts from
 * BasicAttrManager tables, adds per-level growth, and adds technology bonuses when includeTech is
 * set and a non-empty tech record exists. GetPlayerUnitAttr first derives the level from the
 * player's stored experience, and always uses side A. GetAttrValue maps the same attribute names
 * that GUIDataManager uses onto these fields. The int casts truncate each float result toward
 * zero.
 */
using UnityEngine;

public class UnitAttrWrap
{
    public string unitCode;
    public int hp;
    public int armor;
    public int avoid;
    public int atk;
    public int atkDist;
    public int crit;
    public int ammoAmount;
    /// <summary>
    /// Filled from the hit range, while atkDist holds the attack range.
    /// </summary>
    public int atkRange;
    public int medicRate;
    public int moveSpeed;
    public int buildCoin;
    public int buildTime;
    /// <summary>
    /// Receives the watcher-time value, which is later shown under WTCTIM.
    /// </summary>
    public float fogOn;
    public float warningTime;
    
    public UnitAttrWrap()
    {
    }
    
    public override string ToString()
    {
        return "[UnitAttr]: hp:" + this.hp + " armor:" + this.armor + " atk:" + this.atk;
    }

    public static UnitAttrWrap GetPlayerUnitAttr(string _unitCode,bool includeTech=true)
    {
        // The level comes from the player's stored experience for this code.
        int _unitExp = Player.GetUnitsExp(_unitCode);
        int _level = DataUtil.GetUnitLevel(_unitCode, _unitExp);
        return UnitAttrWrap.GetUnitAttr(true, _unitCode, _level,includeTech);
    }

    public static UnitAttrWrap GetUnitAttr(bool isA, string _unitCode, int _level, bool includeTech = true)
    {
        UnitAttrWrap unitAttrWrap = new UnitAttrWrap();
        BasicAttr basicAttr = BasicAttrManager.instance.GetBasicAttr(_unitCode);
        AttackAttr attackAttr = BasicAttrManager.instance.GetAttackAttr(_unitCode);
        LevelUpData levelUpData = BasicAttrManager.instance.GetLevelUpData(_unitCode);
        unitAttrWrap.unitCode = _unitCode;
        TechRecord techRecord = null;
        if (isA)
        {
            techRecord = TechnologyManager.Instance.GetTechRecord(_unitCode);
        }
        else
        {
            techRecord = TechnologyManager.Instance.GetOppositeTechRecord(_unitCode, _level);
        }
        float num = (float)basicAttr.HP;
        float num2 = (float)basicAttr.armor;
        float num3 = (float)basicAttr.avoid;
        // Uses the larger of the first two power entries, so power needs at least two elements.
        float num4 = (float)attackAttr.power[0] > (float)attackAttr.power[1] ? (float)attackAttr.power[0] : (float)attackAttr.power[1];
        float num7 = num4;
        float num8 = attackAttr.rate;
        float num9 = num8;
        float num11 = (float)basicAttr.cri;
        float num13 = attackAttr.attackRange;
        float num15 = attackAttr.hitRange;
        float num16 = attackAttr.bulletCountPerInterval;
        float num18 = (float)basicAttr.moveSpeed;
        int num20 = basicAttr.buildCoint;
        float num21 = basicAttr.coolingTime;
        float num22 = 3.0f;
        float num23 = EtceteraValue.watcherTime;
        float num24 = 0.0f;
        if (basicAttr.category == ArmyCategory.SOLDIERS)
        {
            num24 = EtceteraValue.medicRecoverRate;
        }
        else
        {
            num24 = EtceteraValue.repairRecoverRate;
        }
        // HP grows by levelUpData.hp percent of base HP per level: base 200 with hp 10 at level 3
        // gives 200 + 60 = 260.
        num += (float)basicAttr.HP * (float)_level * levelUpData.hp * 0.01f;
        // Armor, avoid and crit grow by flat amounts per level rather than by percentages.
        num2 += (float)_level * levelUpData.armor;
        num3 += (float)_level * levelUpData.avoid;
        // Attack grows by a percentage of the top power per level, the same way as HP.
        num7 += num4 * (float)_level * levelUpData.atk * 0.01f;
        num11 += (float)_level * levelUpData.cri;
        // Watcher time gains 1 per level.
        num23 += (float)_level * 1f;
        if (includeTech && techRecord != null && !techRecord.IsEmpty())
        {
            // HP1 is a percentage of base HP, not of levelled HP: base 200 with HP1 10 adds 20 at
            // any level.
            num += (float)basicAttr.HP * techRecord.GetExtraAttr(TechnologyType.HP1) * 0.01f;
            num2 += (float)techRecord.GetExtraAttr(TechnologyType.ARMOR);
            num3 += (float)techRecord.GetExtraAttr(TechnologyType.AVOID);
            int extraAttr = techRecord.GetExtraAttr(TechnologyType.ATK1);
            num7 += (float)extraAttr * num4 * 0.01f;
            // ATKSPEED adds a percentage of the base rate to num9, which only affects the non-air
            // attack product below.
            num9 += (float)techRecord.GetExtraAttr(TechnologyType.ATKSPEED) * attackAttr.rate * 0.01f;
            num11 += (float)techRecord.GetExtraAttr(TechnologyType.CRI1);
            num15 += num15 * (float)techRecord.GetExtraAttr(TechnologyType.HITRANGE) * 0.01f;
            num13 += num13 * (float)techRecord.GetExtraAttr(TechnologyType.ATKRANGE) * 0.01f;
            // ADDAMMO raises the displayed ammoAmount only; the air division below still uses the
            // base bulletCountPerInterval.
            num16 += (float)techRecord.GetExtraAttr(TechnologyType.ADDAMMO);
            if (basicAttr.category == ArmyCategory.SOLDIERS)
            {
                num24 += (float)techRecord.GetExtraAttr(TechnologyType.MEDIC);
            }
            else
            {
                num24 += (float)techRecord.GetExtraAttr(TechnologyType.REPAIR);
            }
            num18 += (float)basicAttr.moveSpeed * techRecord.GetExtraAttr(TechnologyType.SPEED) * 0.01f;
            // Build cost and build time fall by flat tech amounts. WARNING comes off 3.0 in
            // hundredths, so a bonus of 50 gives 2.5.
            num20 -= techRecord.GetExtraAttr(TechnologyType.BUILDCOST);
            num21 -= (float)techRecord.GetExtraAttr(TechnologyType.BUILDTIME);
            num22 -= (float)techRecord.GetExtraAttr(TechnologyType.WARNING) * 0.01f;
            num23 += (float)techRecord.GetExtraAttr(TechnologyType.WATCHER);
        }
        unitAttrWrap.hp = (int)num;
        unitAttrWrap.armor = (int)num2;
        unitAttrWrap.avoid = (int)num3;
        // Air units show attack per bullet: power 120 with 3 bullets per interval shows 40, and a
        // count of 0 is treated as 1.
        if (basicAttr.category == ArmyCategory.AIRFORCE)
        {
            float ammoFireRateScale = attackAttr.bulletCountPerInterval;
            if (ammoFireRateScale == 0.0f)
            {
                ammoFireRateScale = 1.0f;
            }
            unitAttrWrap.atk = (int)(num7 / ammoFireRateScale);
        }
        else
        {
            // Other units show power times rate: power 100 at rate 1.5 shows 150.
            unitAttrWrap.atk = (int)(num7 * num9);
        }

        unitAttrWrap.crit = (int)num11;
        unitAttrWrap.atkRange = (int)num15;
        unitAttrWrap.atkDist = (int)num13;
        unitAttrWrap.ammoAmount = (int)num16;
        unitAttrWrap.medicRate = (int)num24;
        unitAttrWrap.moveSpeed = (int)num18;
        unitAttrWrap.buildCoin = num20;
        unitAttrWrap.buildTime = (int)num21;
        unitAttrWrap.fogOn = num23;
        unitAttrWrap.warningTime = num22;
        return unitAttrWrap;
    }

    public static object GetAttrValue(UnitAttrWrap _unitAttr, string _attrName)
    {
        // An unknown name returns a boxed int 0. WRN and WTCTIM return floats and the rest return
        // ints, so callers must handle both types.
        object result = 0;
        switch (_attrName)
        {
            case "HP":
                result = _unitAttr.hp;
                break;
            case "ATK":
                result = _unitAttr.atk;
                break;
            case "AVD":
                result = _unitAttr.avoid;
                break;
            case "CRI":
                result = _unitAttr.crit;
                break;
            case "ARM":
                result = _unitAttr.armor;
                break;
            case "ATKRNG":
                {
                    float scale = GUIDataManager.Inst.GetHitRngScale(_unitAttr.unitCode);
                    // The hit range is scaled for display and then truncated: atkRange 200 with
                    // scale 1.5 shows 300.
                    result = (int)(_unitAttr.atkRange * scale);
                    break;
                }
            case "WRN":
                result = _unitAttr.warningTime;
                break;
            case "BLDCST":
                result = _unitAttr.buildCoin;
                break;
            case "MDC":
                result = _unitAttr.medicRate;
                break;
            case "SPD":
                result = _unitAttr.moveSpeed;
                break;
            case "WTCTIM":
                result = _unitAttr.fogOn;
                break;
        }
        return result;
    }
}
