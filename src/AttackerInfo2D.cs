/*
 * Holds per-attack data taken from a unit: code, level, attack attributes and hit range with the
 * tech bonus applied, plus crit, avoid and power-up flags that callers set. GetRealPower turns
 * this into damage per bullet against a given army category.
 */
using UnityEngine;

public class AttackerInfo2D {

	public BasicUnit attacker;
	public int level;
	public bool isCRI;
	public bool isAvoid;
	
	public float powerUpValue;
	
	private AttackAttr attackAttr;
	private string attackerCode;
	
	private float fixedHitRange;
	
	private bool isFlamer;
	
	private LevelUpData levelupData;
	
	public AttackerInfo2D(BasicUnit _attacker){
		attacker = _attacker;
		attackAttr = _attacker.AttackAttribute;
		level = _attacker.Level;
		attackerCode = _attacker.UnitCode;
		fixedHitRange = attackAttr.hitRange;
		
		levelupData = BasicAttrManager.instance.GetLevelUpData(attackerCode);
		
		// Side A reads its own tech record and the other side reads the opposite record for this
		// level. A percent bonus then widens the range. Example: 100 with 20 percent gives 120.
		TechRecord tr = attacker.IsA?TechnologyManager.Instance.GetTechRecord(attackerCode):TechnologyManager.Instance.GetOppositeTechRecord(attackerCode, attacker.Level);
		if(tr!=null){
			if(!tr.IsEmpty()){
				int valPercent = tr.GetExtraAttr(TechnologyType.HITRANGE);
				this.fixedHitRange += fixedHitRange * valPercent * 0.01f;
			}
		}
		
		powerUpValue = 0;
		
		if(attackerCode.Contains("E7") || attackerCode.Contains("T2")){
			// Codes containing "E7" or "T2" are marked as flamers.
			isFlamer = true;
		}else{
			isFlamer = false;
		}
		
	}
	
	public string AttackerCode{
		get{return this.attackerCode;}
	}
	
	public bool IsFlamer{
		get{return this.isFlamer;}
	}
	
	public bool IsA(){
		return attacker.IsA;
	}

	public float GetHitRange(){
		return this.fixedHitRange;
	}
	
	public float GetSqrHitRange(){
		return this.fixedHitRange * this.fixedHitRange;
	}
	
	/// <summary>
	/// Example: power 100, level 2 and level-up atk 5 add 10. An AtkAddRatio of 10 adds 10, and a
	/// powerUpValue of 0.5 adds 50, for 170. Two bullets per interval give 85 per bullet, which is
	/// then scaled by the crit ratio when isCRI is set.
	/// </summary>
	public float GetRealPower(ArmyCategory _enemyCategory){
		float attPower = attackAttr.power[(int)_enemyCategory];
		
		float realPower = attPower;
		
		if(attacker != null){
			realPower += attPower * level * levelupData.atk * 0.01f;
			
			realPower += attPower * attacker.AtkAddRatio[(int)_enemyCategory] * 0.01f; 
			
			realPower += attPower * powerUpValue;
		}
		
		realPower /= attackAttr.bulletCountPerInterval;
		
		if(isCRI){
			realPower *= EtceteraValue.attackCRIRatio;
		}
		
		return realPower;
	}
	
	public float GetAtkCountPerInterval(){
		
		return attackAttr.bulletCountPerInterval;
	}
}
