/*
 * Static game-wide helpers. The static constructor loads a map from unit code to army category
 * from the UnitCategory XML. There is also a 3x3 search-priority table and a step function that
 * turns a fighting-capacity value into a health rate. The public int fields are mutable, while the
 * other numeric values are constants.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class GameEtceteraData
{
    public static int motionlessObjectState = 3331;
    public static int maxOneCostCps = 240;
    public static int minOneCostCps = 50;
    /// <summary>
    /// Fixed-point scale: 1.5f times float2LongFactor is 1500000, and long2FloatFactor turns it
    /// back.
    /// </summary>
    public const float float2LongFactor = 1000000.0f;
    public const float long2FloatFactor = 1.0f / 1000000.0f;
	public const float idle2DefenseTime = 3.0f;

	//兵种分类
	private static Dictionary<string, ArmyCategory> categoryDic;
	static GameEtceteraData()
	{
		LoadUnitCategoryData();
	}
	
	//攻击者 目标者 优先级
    private static int[][] searchPriority = new int[][] { new int[] { 1, 2, 3 },
														new int[] { 1, 2, 3 },
														new int[] { 1, 2, 3 }
													};
	public static int GetSearchPriority(ArmyCategory attackerCategory, ArmyCategory targetCategory)
	{
		return searchPriority[(int)attackerCategory][(int)targetCategory];
	}

    private static void LoadUnitCategoryData()
	{
		categoryDic = new Dictionary<string, ArmyCategory>();
		
		XmlDocument categoryDoc = new XmlDocument();
		string doc = Util.GetRecourceText("UnitCategory");
        categoryDoc.LoadXml(doc);           
		XmlNode categoryRoot = categoryDoc.DocumentElement;
		foreach (XmlNode categoryNode in categoryRoot.ChildNodes)
		{
			ArmyCategory category = ArmyCategory.SOLDIERS;
			// The name of the category element picks the category, and unrecognized names count as
			// SOLDIERS.
			switch (categoryNode.Name)
			{
			case "Soldier":
				category = ArmyCategory.SOLDIERS;
				break;
			case "Armor":
				category = ArmyCategory.ARMOR;
				break;
			case "AirForce":
				category = ArmyCategory.AIRFORCE;
				break;
			default :
				category = ArmyCategory.SOLDIERS;
				break;
			}
			foreach (XmlNode unitNode in categoryNode.ChildNodes)
			{
				// Skips comments and text nodes. An element without a code attribute throws, and a
				// repeated code keeps the last category read.
				if (unitNode.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				categoryDic[unitNode.Attributes["code"].Value] = category;
			}
		}
	}
	
	public static ArmyCategory GetUnitCategory(string _unitCode)
	{
		ArmyCategory category = ArmyCategory.SOLDIERS;
		// On a miss the error is logged and the method still returns rather than throwing.
		if (!categoryDic.TryGetValue(_unitCode, out category))
		{
            UnityEngine.Debug.LogError(_unitCode + "  did not config in UnitCategory.xml");
		}
		return category;
	}
	
	/// <summary>
	/// The thresholds are strict: 61 and up gives 1.0, 41 to 60 gives 0.9, 21 to 40 gives 0.8, 1 to
	/// 20 gives 0.7, and 0 or below gives 0.
	/// </summary>
	public static float GetHealthRate(int _fightCapacityValue)
	{
		if (_fightCapacityValue > 60)
		{
			return 1.0f;
		}
		if (_fightCapacityValue > 40)
		{
			return 0.9f;
		}
		if (_fightCapacityValue > 20)
		{
			return 0.8f;
		}
		if (_fightCapacityValue > 0)
		{
			return 0.7f;
		}
		return 0.0f;
	}
}
