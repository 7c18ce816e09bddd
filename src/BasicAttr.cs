/*
 * Loads per-unit configuration text through Util.GetRecourceText and serves it by unit code.
 * BasicAttr and AttackAttr instances hold each unit's base and attack stats. BasicAttrManager is a
 * lazy singleton whose constructor parses the XML and JSON resources into dictionaries. Its
 * getters read those dictionaries, substituting defaults, fallback entries or Resources assets
 * where a code is missing. LevelUpData carries five integer factors read per name from the
 * level-up XML.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base stats of one unit type, filled from UnitGeneralData by BasicAttrManager or loaded as a
/// default asset when a unit code has no entry.
/// </summary>
public class BasicAttr : ScriptableObject
{
	public int HP;
	public float moveSpeed;
	public ArmyCategory category;
	public float armor;
	public float avoid;
	public float cri ;

	public int buildCoint = 50;//build cost - deducted buildCoint
	public int buildScore = 1;//build your score corresponding to - get buildScore

	//cool-down time
	public float coolingTime = 3.0f;
}

/// <summary>
/// LoadUnitScaleData and LoadUnitGeneralData are public and may be called again. The scale loader
/// clears its dictionaries first, while the general loader clears only unitCategoryDic and
/// overwrites stat entries by code.
/// </summary>
public class BasicAttrManager
{
	#region attributeDefine
	Dictionary<string, BasicAttr> basicAttrDic;
	Dictionary<string, AttackAttr> attackAttrDic;

	#region unitCategoryDic
	private Dictionary<string, ArmyCategory> unitCategoryDic = new Dictionary<string, ArmyCategory>();
	#endregion

	#region unicodeList
	List<string> unitCodeList_USA;
	List<string> unitCodeList_UK ;
	List<string> unitCodeList_DE ;

	/// <summary>
	/// Returns the manager's own list, so changes a caller makes to it change the order
	/// GetUnitIndex sees.
	/// </summary>
	public List<string> UnitCodeList_USA
	{
		get
		{
			return unitCodeList_USA;
		}
	}

	public List<string> UnitCodeList_UK
	{
		get
		{
			return unitCodeList_UK;
		}
	}
	public List<string> UnitCodeList_DE
	{
		get
		{
			return unitCodeList_DE;
		}
	}
	#endregion

	Dictionary<string, LevelUpData> levelUpFactorDic;
	/// <summary>
	/// Holds both per-unit factors read by GetInGameLevelUpData and named values read by
	/// GetInGameAttr; unknown keys yield 100 from the first getter and 0.1 from the second.
	/// </summary>
	Dictionary<string, float> InGameLevelUpFactorDic;
	Dictionary<string, Cost> unitExpandCostDic ;
	Dictionary<string, Cost> unitUnlockCostDic ;
	Dictionary<string, float> unitScaleDic ;
	Dictionary<string, Vector2> unitPosDic ;// mc position
	#endregion

	#region properties
	static BasicAttrManager _instance = null;
	/// <summary>
	/// The first access runs the constructor, which reads and parses every configuration resource
	/// before returning.
	/// </summary>
	public static BasicAttrManager instance
	{
		get
		{
			if( null == _instance )
			{
				_instance = new BasicAttrManager();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Replaced wholesale by LoadCmdLevelUpData; keys are level numbers written as strings.
	/// </summary>
	Hashtable cmdLevelUpData ;
	#endregion
	
	/// <summary>
	/// All dictionaries are created before the loaders run, since each loader clears and fills
	/// them.
	/// </summary>
	BasicAttrManager()
	{
		basicAttrDic = new Dictionary<string, BasicAttr>();
		attackAttrDic = new Dictionary<string, AttackAttr>();
		unitCodeList_USA = new List<string>();
		unitCodeList_UK = new List<string>();
		unitCodeList_DE = new List<string>();

		levelUpFactorDic = new Dictionary<string, LevelUpData>();
		InGameLevelUpFactorDic = new Dictionary<string, float>();
		unitExpandCostDic = new Dictionary<string, Cost>() ;
		unitUnlockCostDic = new Dictionary<string, Cost>() ;
		unitScaleDic = new Dictionary<string, float>();
		unitPosDic = new Dictionary<string, Vector2>();
		unitCategoryDic = new Dictionary<string, ArmyCategory>();
		cmdLevelUpData = new Hashtable();
		LoadLevelUpData();
		LoadUnitCodeList();
		LoadUnitCostData();
		LoadUnitGeneralData();
		LoadInGameLevelUpData();
		LoadCmdLevelUpData();
		
		LoadUnitScaleData();
	}

	public void Awake()
	{
		
	}

	public void LoadUnitScaleData()
	{
		unitScaleDic.Clear();
		unitPosDic.Clear();
		System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
		string fullPath_UnitScaleData = Util.GetRecourceText("UnitScaleData");
		xmlDoc.LoadXml(fullPath_UnitScaleData);	
		
		// XmlDocument counts a declaration or leading comment as a child node, so the text must
		// start with the root element for index 0 to select it.
		System.Xml.XmlNode rootNode = xmlDoc.ChildNodes[0];
		
		string unitCode;
		float unitScale = 1.0f;
		Vector2 unitPos = Vector2.zero;
		// Each entry needs code, scale, x and y attributes; Dictionary.Add throws if a code
		// repeats. Vector2 is a struct, so reusing unitPos still stores a separate copy per code.
		foreach (System.Xml.XmlNode oneUnit in rootNode.ChildNodes)
		{
			unitCode = oneUnit.Attributes["code"].Value;
			unitScale = float.Parse(oneUnit.Attributes["scale"].Value, System.Globalization.CultureInfo.InvariantCulture);
			unitPos.x = float.Parse(oneUnit.Attributes["x"].Value, System.Globalization.CultureInfo.InvariantCulture);
			unitPos.y = float.Parse(oneUnit.Attributes["y"].Value, System.Globalization.CultureInfo.InvariantCulture);
			
			unitScaleDic.Add(unitCode,unitScale);
			unitPosDic.Add(unitCode,unitPos);
		}
	}
	
	/// <summary>
	/// Unlisted codes get 1.0 here and Vector2.zero from GetUnitPos.
	/// </summary>
	public float GetUnitModelScale(string unitCode)
	{
		if(unitScaleDic.ContainsKey(unitCode))
		{
			return unitScaleDic[unitCode];
		}
		else
		{
			return 1.0f;
		}
	}
	
	public Vector2 GetUnitPos(string unitCode)
	{
		if(unitPosDic.ContainsKey(unitCode))
		{
			return unitPosDic[unitCode];
		}
		else
		{
			return Vector2.zero;
		}		
	}
	
	#region loadData
	/// <summary>
	/// Each JSON value is one string of up to 17 fields in the positional order of nodeNameArr.
	/// Extra fields are ignored, and missing trailing fields leave the instance defaults (apt 1,
	/// buildCoint 50, coolingTime 3, the rest zero). buildScore is not part of the format and stays
	/// 1.
	/// </summary>
	public void LoadUnitGeneralData()
	{
		unitCategoryDic.Clear();

		string fullPath_UnitGeneralData= Util.GetRecourceText("UnitGeneralData");
		Hashtable hashtableUnitGeneralData = (Hashtable)fullPath_UnitGeneralData.hashtableFromJson();
		string recoverSpace = @"\s+";
		System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(recoverSpace);
		string[] nodeNameArr = new string[]{ "atkRate", "bulletCount" , "bulletInterval" , "atkRange" ,"hitRange" ,"apt" 
			,"toSoldierHit","toArmorHit","toAirHit","hp","speed","buildCost" , "coolTime" ,"category","armor","avoid","cri"  };
		foreach(DictionaryEntry item in hashtableUnitGeneralData)
		{
			string unitCode = item.Key.ToString() ;
			string unitGeneralStr =item.Value.ToString() ;
			// Whitespace runs become commas and edge commas are trimmed, so " 1.5  3 0.2 " yields
			// 1.5, 3 and 0.2, assigned to rate, bulletCountPerInterval and sparkOneBulletInterval.
			unitGeneralStr = reg1.Replace(unitGeneralStr,",");
			unitGeneralStr = unitGeneralStr.TrimStart(new char[]{','});
			unitGeneralStr = unitGeneralStr.TrimEnd(new char[]{','});
			string[] generalAttrs = unitGeneralStr.Split(new char[]{','});
			
			AttackAttr atkAttr =(AttackAttr) ScriptableObject.CreateInstance(typeof(AttackAttr)) ;
			BasicAttr basicAttr = (BasicAttr)ScriptableObject.CreateInstance(typeof(BasicAttr));
			// A fresh three-slot array per unit; the toSoldierHit, toArmorHit and toAirHit fields
			// fill slots 0, 1 and 2.
			atkAttr.power = new float[3];
			for(int i=0 ; i< generalAttrs.Length ; i++)
			{
				if(i >= nodeNameArr.Length)
					break;
				string generalAttr = generalAttrs[i];
				switch(nodeNameArr[i])
				{
				case "atkRate":
					atkAttr.rate = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "bulletCount":
					atkAttr.bulletCountPerInterval = int.Parse(generalAttr);
					break;
				case "bulletInterval":
					atkAttr.sparkOneBulletInterval = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "atkRange":
					atkAttr.attackRange = int.Parse(generalAttr);
					break;
				case "hitRange":
					atkAttr.hitRange = int.Parse(generalAttr);
					break;
				case "apt":
					atkAttr.apt = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "toSoldierHit":
					atkAttr.power[0]=float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "toArmorHit":
					atkAttr.power[1]=float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "toAirHit":
					atkAttr.power[2] =float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "hp":
					basicAttr.HP = int.Parse(generalAttr);
					break;
				case "speed":
					basicAttr.moveSpeed = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "buildCost":
					// Cost is read as a float and truncated, so 49.9 becomes 49.
					basicAttr.buildCoint =(int)(float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture)) ;
					break;
				case "coolTime":
					basicAttr.coolingTime = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "category":

					// A category string other than these three leaves the category unchanged.
					switch(generalAttr){
					case "soldier":
						basicAttr.category =  ArmyCategory.SOLDIERS;
						break;
					case "armor":
						basicAttr.category =  ArmyCategory.ARMOR;
						break;
					case "airforce":
						basicAttr.category =  ArmyCategory.AIRFORCE;
						break;
					}
					break;
				case "armor":
					basicAttr.armor = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "avoid":
					basicAttr.avoid = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "cri":
					basicAttr.cri = float.Parse(generalAttr, System.Globalization.CultureInfo.InvariantCulture);
					break;
				}
				// Written after every field, so once the loop ends it holds the unit's parsed
				// category, or the default if none was given.
				unitCategoryDic[unitCode]=basicAttr.category;
			}
			basicAttrDic[unitCode] = basicAttr;
			attackAttrDic[unitCode] = atkAttr;
		}

	}



	#endregion

	/// <summary>
	/// Reads a JSON object of names to numbers, converted with the invariant culture.
	/// </summary>
	void LoadInGameLevelUpData()
	{
		InGameLevelUpFactorDic.Clear();
		string fullPath_LevelupData = Util.GetRecourceText("InGameLevelUp");
		
		Hashtable hashtableLevelUpData = (Hashtable)fullPath_LevelupData.hashtableFromJson();
		foreach(DictionaryEntry item in hashtableLevelUpData)
		{
			string name = item.Key.ToString() ;
			float num =System.Convert.ToSingle(item.Value, System.Globalization.CultureInfo.InvariantCulture);
			InGameLevelUpFactorDic.Add( name , num );
		}
	}
	
	public float GetInGameLevelUpData(string _unitCode)
	{
		if(InGameLevelUpFactorDic.ContainsKey(_unitCode))
		{
			return InGameLevelUpFactorDic[_unitCode];
		}
		return 100 ;
	}
	public float GetInGameAttr(string _attrCode)
	{
		if(InGameLevelUpFactorDic.ContainsKey(_attrCode))
		{
			return InGameLevelUpFactorDic[_attrCode];
		}
		return 0.1f ;
		
	}


	/// <summary>
	/// Clears the old table and then replaces it with the parsed one, so nothing from an earlier
	/// load remains.
	/// </summary>
	void LoadCmdLevelUpData()
	{
		cmdLevelUpData.Clear();
		string fullPath_LevelupData = Util.GetRecourceText("CmdLevelData");
		
		cmdLevelUpData = (Hashtable)fullPath_LevelupData.hashtableFromJson();
	}
	
	/// <summary>
	/// Levels below 1 are read as level 1, and a level absent from the table yields int.MaxValue.
	/// Values must be JSON strings because of the string cast; for example,
	/// GetTotalCmdExpAtLevel(0) looks up key "1" and parses its string.
	/// </summary>
	public int GetTotalCmdExpAtLevel( int curLevel )
	{
		int totalExp = int.MaxValue;
		
		if(curLevel < 1)
			curLevel = 1;
		if(cmdLevelUpData.Contains(curLevel.ToString()))
			totalExp =int.Parse( (string)cmdLevelUpData[curLevel.ToString()] );
		return totalExp;
	}
	
	
	

	/// <summary>
	/// Each entry needs name, hp, armor, avoid, atk and cri attributes, the five numbers parsed as
	/// integers; a repeated name makes Add throw.
	/// </summary>
	void LoadLevelUpData()
	{
		levelUpFactorDic.Clear();
		System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
		string fullPath_LevelupData = Util.GetRecourceText("LevelUpData");
		xmlDoc.LoadXml(fullPath_LevelupData);
		
		System.Xml.XmlNode rootNode = xmlDoc.ChildNodes[0];
		foreach (System.Xml.XmlNode levelUpData in rootNode.ChildNodes)
		{
			string name = levelUpData.Attributes["name"].Value;
			int hp = int.Parse(levelUpData.Attributes["hp"].Value);
			int armor = int.Parse(levelUpData.Attributes["armor"].Value);
			int avoid = int.Parse(levelUpData.Attributes["avoid"].Value);
			int atk = int.Parse(levelUpData.Attributes["atk"].Value);
			int cri = int.Parse(levelUpData.Attributes["cri"].Value);
			LevelUpData temp = new LevelUpData(hp, armor, avoid, atk,cri);
			levelUpFactorDic.Add(name, temp);
		}
	}
	


	/// <summary>
	/// A missing code logs an error and returns the entry named AE1 without storing it, so the
	/// error repeats on each call; AE1 must be present or the lookup throws.
	/// </summary>
	public LevelUpData GetLevelUpData(string _unitCode)
	{
		LevelUpData ret = null;
		if(!levelUpFactorDic.TryGetValue( _unitCode , out ret ) )
		{
			UnityEngine.Debug.LogError("GetLevelUpData "+_unitCode+" failed!  , Here used AE1 instead!");
			ret = levelUpFactorDic["AE1"];
		}
		return ret ;

	}

	/// <summary>
	/// A missing code logs an error once, then the default asset is cached under that code, so
	/// later calls return it silently.
	/// </summary>
	public BasicAttr GetBasicAttr( string _unitCode)
	{
		BasicAttr ret = null;
		if(!basicAttrDic.TryGetValue(_unitCode, out ret) )
		{
			Debug.LogError("There is no "+_unitCode+"  config in UnitGeneralData.txt  file ,Use Resources/Data/Army/BasicAttribute/defaultBasicAttr Instead ");
			ret = (BasicAttr)Resources.Load("Data/Army/BasicAttribute/defaultBasicAttr");
			basicAttrDic[_unitCode] = ret;
		}
		return ret;
	}

	/// <summary>
	/// Same fallback-and-cache scheme as GetBasicAttr, using the default attack asset.
	/// </summary>
	public AttackAttr GetAttackAttr( string _unitCode )
	{
		AttackAttr ret = null;
		if(!attackAttrDic.TryGetValue(_unitCode , out ret ) )
		{
			Debug.LogError("There is no "+_unitCode+"  config in UnitGeneralData.txt file ,Use  Resources/Data/Army/AttackAttribute/defaultAtkAttr Instead !!");
			ret = (AttackAttr)Resources.Load("Data/Army/AttackAttribute/defaultAtkAttr");
			attackAttrDic[_unitCode] = ret;
		}

		return ret ;
	}

	/// <summary>
	/// Goes through GetBasicAttr, so an unknown code returns the default asset's cost.
	/// </summary>
	public int GetBuildCoint( string _unitCode)
	{
		return GetBasicAttr(_unitCode).buildCoint ;

	}

	public int GetBuildScore( string _unitCode )
	{
		return GetBasicAttr(_unitCode).buildScore ;
	}

	/// <summary>
	/// The root's first three children list unit codes for USA, UK and DE in that order; each list
	/// keeps document order, which becomes the index GetUnitIndex returns.
	/// </summary>
	void LoadUnitCodeList()
	{
		unitCodeList_USA.Clear();
		System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
		string fullPath_UnitCodeOrder = Util.GetRecourceText("UnitCodeOrder");
		xmlDoc.LoadXml(fullPath_UnitCodeOrder);
		
		System.Xml.XmlNode rootNode = xmlDoc.ChildNodes[0];
		System.Xml.XmlNode USA_ORDERNode = rootNode.ChildNodes[0];
		string unitCode = null ;
		foreach (System.Xml.XmlNode unitCodes in USA_ORDERNode.ChildNodes)
		{
			unitCode = unitCodes.Attributes["code"].Value;
			unitCodeList_USA.Add(unitCode);
		}

		unitCodeList_UK.Clear();
		System.Xml.XmlNode UK_ORDERNode = rootNode.ChildNodes[1];
		foreach (System.Xml.XmlNode unitCodes in UK_ORDERNode.ChildNodes)
		{
			unitCode = unitCodes.Attributes["code"].Value;
			unitCodeList_UK.Add(unitCode);
		}


		unitCodeList_DE.Clear();
		System.Xml.XmlNode DE_ORDERNode = rootNode.ChildNodes[2];
		foreach (System.Xml.XmlNode unitCodes in DE_ORDERNode.ChildNodes)
		{
			unitCode = unitCodes.Attributes["code"].Value;
			unitCodeList_DE.Add(unitCode);
		}


	}


	/// <summary>
	/// Finds the code's position in its country's list; codes not listed yield int.MaxValue, which
	/// sorts after any real index.
	/// </summary>
	public int GetUnitIndex( string _unitCode )
	{
		Country country = DataUtil.GetCountryFromUnitCode(_unitCode) ;
		List<string> uintCodeList = GetCodeList(country);
		for(int i=0 ;i< uintCodeList.Count ; i++ )
		{
			if(uintCodeList[i] == _unitCode)
				return i ;
		}

		return int.MaxValue ;
	}

	/// <summary>
	/// Any country other than UK or DE gets the USA list.
	/// </summary>
	public List<string> GetCodeList(Country _country)
	{
		List<string> ret = null ;
		switch(_country)
		{
		case Country.USA:
			ret = unitCodeList_USA;
			break;
		case Country.UK:
			ret = unitCodeList_UK;
			break;
		case Country.DE:
			ret = unitCodeList_DE;
			break;
		default:
			ret = unitCodeList_USA;
			break;
		}
		return ret ;
	}

	   
	/// <summary>
	/// Reads cost entries only from the root's first child. Coin "G" maps to CostType value 0 and
	/// any other string to 1; for expCoin G and expCost 200 the expand cost is Cost((CostType)0,
	/// 200).
	/// </summary>
	void LoadUnitCostData()
	{
		unitExpandCostDic.Clear();
		unitUnlockCostDic.Clear();
		System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
		string fullPath_CostNumData= Util.GetRecourceText("ArmyCostData");
		xmlDoc.LoadXml(fullPath_CostNumData);
		System.Xml.XmlNode rootNode = xmlDoc.ChildNodes[0];
		System.Xml.XmlNode USA_Node = rootNode.ChildNodes[0];
		
		foreach (System.Xml.XmlNode oneUnit in USA_Node.ChildNodes )
		{
			string code = oneUnit.Attributes["code"].Value;
			int expCost = int.Parse(oneUnit.Attributes["expCost"].Value);
			string expCoin = oneUnit.Attributes["expCoin"].Value;

			CostType costType = (CostType)(expCoin=="G"?0:1);
			Cost expVoucher = new Cost( costType ,expCost);
			unitExpandCostDic[code] = expVoucher ;

			int unlockCost = int.Parse(oneUnit.Attributes["unlCost"].Value);
			string unlockCoin = oneUnit.Attributes["unlCoin"].Value;
			costType = (CostType)(unlockCoin=="G"?0:1);

			Cost unlockVoucher = new Cost(costType , unlockCost) ;
			unitUnlockCostDic[code] = unlockVoucher;
			
		}

	}

	/// <summary>
	/// Both cost getters index directly, so a code missing from the cost data throws
	/// KeyNotFoundException.
	/// </summary>
	public Cost GetExpandCost(string _unitCode)
	{
		return unitExpandCostDic[_unitCode];
	}

	public Cost GetUnlockCost(string _unitCode)
	{
		return unitUnlockCostDic[_unitCode];
	}


	/// <summary>
	/// On a miss, TryGetValue overwrites ret with default(ArmyCategory), so the SOLDIERS
	/// initializer is not what is returned; an error is logged.
	/// </summary>
	public ArmyCategory GetUnitCategory(string _unitCode)
	{
		ArmyCategory ret = ArmyCategory.SOLDIERS;
		if(!unitCategoryDic.TryGetValue(_unitCode , out ret))
		{
			Debug.LogError("GetUnitCategory : "+_unitCode+"  ERROR!");
		}
		return ret;
	}
}

/// <summary>
/// Five integer factors for one name from LevelUpData, passed to the constructor in the order hp,
/// armor, avoid, atk, cri.
/// </summary>
public class LevelUpData
{
	public int hp;
	public int armor;
	public int avoid;
	public int atk;
	public int cri ;
	
	public LevelUpData( int hp , int armor , int avoid , int atk , int cri)
	{
		this.avoid = avoid;
		this.hp = hp;
		this.atk = atk;
		this.armor = armor;
		this.cri = cri;
	}

	public override string ToString()
	{
		return string.Format("[LevelUpData] :  hp:" + hp + " armor:" + armor + " avoid:" + avoid + " atk:" + atk + " cri:" + cri );
	}
}
