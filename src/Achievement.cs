/*
 * Holds one achievement's config: three star thresholds, three matching rewards, a name and
 * descriptions.
 */
using UnityEngine;

public class Achievement
{
	public int[] starCapacitys;
	public int[] rewards;
	public string name;
	public string[] descriptions;

	/// <summary>
	/// Only the two tier arrays are sized here, to three slots each; name and descriptions stay
	/// null until filled.
	/// </summary>
	public Achievement()
	{
		starCapacitys = new int[3];
		rewards = new int[3];
	}
}
