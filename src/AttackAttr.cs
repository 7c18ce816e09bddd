using UnityEngine;

/// <summary>
/// Attack stats for one unit, filled from UnitGeneralData.
/// </summary>
public class AttackAttr : ScriptableObject
{
	public float rate ;//射速
	public float apt = 1;//aptitude
	public int attackRange ; //attack distance
	public int hitRange ; // explosive distance
	public float attackPrecision ; // attack precision
	public int bulletCountPerInterval ;
	public float sparkOneBulletInterval ;// time between two bullets
	/// <summary>
	/// Indices: 0 soldiers, 1 armor, 2 aircraft.
	/// </summary>
	public float[] power ; // damage to soldiers, armor and aircraft
}
