/*
 * Asset holding the tuning for one endless-mode mission. It lists normal and support enemy codes
 * with per-index starting weights, change periods and increments. It also holds schedules for
 * enemy level, spawn intervals and amounts. The initializers only give the starting values of a
 * new asset.
 */
using UnityEngine;

public class EndlessWaveData : ScriptableObject
{
	public string missionID;
	public int waveTime = 60;
	
	/// <summary>
	/// enemy, initPro, waveToChangePro and proAdd line up by index, as do the four s_ arrays.
	/// </summary>
	public string[] enemy = new string[] {"GE1","GE2","GZ2","GT1"};
	public float[] initPro = new float[] {40f, 40f, 10f, 10f};
	public float[] waveToChangePro = new float[] { 1f, 1f, 1f, 1f };
	public float[] proAdd = new float[] { -0.5f, -0.5f, 0.25f, 0.75f };
	
	public string[] s_enemy = new string[] {"GF2", "GF3"};
	public float[] s_initPro = new float[] { 100f, 50f };
	public float[] s_waveToChangePro = new float[] { 3f, 3f };
	public float[] s_proAdd = new float[] { -2.5f, 2.5f };
	
	public int enemyLevel = 2;
	public int waveToChangeLevel = 15;
	//for all waves
	public int levelAdd = 1;
	
	//create NORMAL interval
	public int createNormalInterval = 11;
	public int waveToChangeInterval = 10;
	public int intervalAdd = -1;
	
	//NORMAL amount
	public int enemyAmount = 1;
	public int amountRange = 1;
	public int waveToChangeAmount = 20;
	public int amountAdd = 1;
	
	//create SUPPORT interval
	public int supportInitIntervel = 90; //S线出兵间隔 秒
	public int waveToChangeSupportIntervel = 2;
	public int supportIntervalAdd = -1;

}
