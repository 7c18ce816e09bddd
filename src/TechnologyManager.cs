/*
 * A lazily created singleton holding technology configuration and tech records. Construction loads
 * unit tech definitions from the TechAttrData XML resource and each tech's value type from the
 * TehnologyValueType JSON resource. Local records in techRecordDic are imported from and exported
 * to a JSON object that maps unitCode to TechRecord's formatted string. remoteTechRecordDic holds
 * the opponent's records in the same format. Record lookups create and store an empty TechRecord
 * when none exists, so callers always get a record back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class TechnologyManager {
    private static TechnologyManager _inst;

    private Dictionary<string,_UnitTech> unitTechDic = new Dictionary<string, _UnitTech>();
    private Dictionary<TechnologyType,TechnologyValueType> techValueTypeDic = new Dictionary<TechnologyType, TechnologyValueType>();

    private Dictionary<string,TechRecord> techRecordDic = new Dictionary<string,TechRecord>();
    private Dictionary<string,TechRecord> remoteTechRecordDic = new Dictionary<string, TechRecord>();

    /// <summary>
    /// The first access runs the constructor, and with it both resource loads.
    /// </summary>
    public static TechnologyManager Instance{
        get{
            if ( _inst != null) {
                return _inst;
            } else {
                _inst = new TechnologyManager();
                return _inst;
            }
        }
    }

    private TechnologyManager() {
        LoadTechAttrFromXML();
        LoadTechValueTypeData();
    }

    public void Awake() {
	}

    #region load data from source
    void LoadTechAttrFromXML()	{
        unitTechDic.Clear();
		
		XmlDocument xmlDoc = new XmlDocument();
		string allText = Util.GetRecourceText("TechAttrData");
        xmlDoc.LoadXml(allText);
        
        // The document's first child node is taken as the root, so the text must begin with the
        // root element rather than a declaration or comment. Its children are unit nodes with a
        // name attribute; each holds tech nodes with name, _value, maxLevel, unlockLevel and price
        // attributes.
        XmlNode root = xmlDoc.ChildNodes[0];
		foreach(XmlNode _unitTechNode in  root.ChildNodes ){
            try {
				_UnitTech _unitTech = new _UnitTech();
				_unitTech.unitCode = _unitTechNode.Attributes["name"].Value;
				foreach(XmlNode _techNode in  _unitTechNode.ChildNodes ){
					string techName = _techNode.Attributes["name"].Value;
                    TechnologyType techType = this.AdaptConfigNameToTechnologyType( techName );

                    _Tech _tech = new _Tech();
                    _tech.techType = techType;
                    _tech._value = int.Parse( _techNode.Attributes["_value"].Value);
                    _tech._maxLevel = int.Parse( _techNode.Attributes["maxLevel"].Value);

                    // ParseLevelData then sets _maxLevel to the number of '|'-separated unlock
                    // levels, replacing the maxLevel attribute read just above.
                    _tech.ParseLevelData( _techNode.Attributes["unlockLevel"].Value, _techNode.Attributes["price"].Value);
				
                    _unitTech.AddTech(techType,_tech);
                    // The unit is stored inside the tech loop. A unit with no tech nodes is never
                    // stored, and one whose later tech fails keeps the techs added before the
                    // failure.
                    unitTechDic[_unitTech.unitCode] = _unitTech;
				}

            }catch {
                // A unit that fails to parse is logged, and the loop moves on to the next unit.
                Debug.LogError("Attr Data Parse Error :"+_unitTechNode.Attributes["name"].Value +"    "+_unitTechNode.ToString());
            }
			
		}

    }
    void LoadTechValueTypeData() {
        techValueTypeDic.Clear();

        string allText = Util.GetRecourceText("TehnologyValueType");

        Hashtable table = MiniJsonExtensions.hashtableFromJson(allText);
        foreach (DictionaryEntry pair in table) {
            TechnologyType techType = this.AdaptConfigNameToTechnologyType(  (string)pair.Key);
            string valueTypeStr = (string)pair.Value;
            // Only the string "N" maps to Numeric; any other value means Percentage. A key that
            // isn't a TechnologyType name falls back to HP1 and overwrites HP1's entry.
            TechnologyValueType valueType = valueTypeStr == "N" ? TechnologyValueType.Numeric : TechnologyValueType.Percentage;
    
			techValueTypeDic [techType] = valueType;

        }

    }
    #endregion

    #region public method
    private TechnologyType AdaptConfigNameToTechnologyType(string _name) {
        // Enum.Parse here is case-sensitive and also accepts numeric strings. Unknown names log an
        // error and return HP1, so callers can't tell a bad name from HP1.
        TechnologyType techType = TechnologyType.HP1;
        try {
            techType = (TechnologyType)System.Enum.Parse(typeof(TechnologyType), _name) ;
        }catch {
            Debug.LogError("AdaptConfigNameToTechnologyType ERROR : "+_name);
        }

        return techType;
    }
    public _UnitTech GetUnitTech(string _unitCode) {
        _UnitTech _tech = null;
        // Returns null and logs an error for an unknown unit code.
        unitTechDic.TryGetValue(_unitCode,out _tech);

        if( _tech == null){
            Debug.LogError(_unitCode+"   Technology is not exsit!!!");
        }

        return _tech;
	}

    /// <summary>
    /// this is for test
    /// </summary>
    /// <returns>The full record.</returns>
    /// <param name="_unitCode">_unit code.</param>
    /// <param name="_unitLevel">_unit level.</param>
    private TechRecord CreateFullRecord(string _unitCode,int _unitLevel) {//this is for Test
        TechRecord techRecord = new TechRecord( _unitCode );
        _UnitTech _unitTech = TechnologyManager.Instance.GetUnitTech( _unitCode );
        if(_unitTech !=null){
			foreach( var kv in _unitTech.TechDic){
                // Each tech gets the highest level the unit level unlocks. GetAdaptMaxTechLevel
                // counts leading unlock levels not above _unitLevel: unlock levels 1|5|10 at unit
                // level 6 give 2.
                techRecord.SetTechLevel(kv.Key, kv.Value.GetAdaptMaxTechLevel( _unitLevel) );
            }
            Debug.LogWarning("Create a CreateFullRecord for "+_unitCode);
        }

       

        return techRecord;
    }

    public TechnologyValueType GetTechValueType(TechnologyType _techType) {
        TechnologyValueType configedValueType = TechnologyValueType.Numeric;
        // When the type is missing from the table an error is logged, and the out argument holds
        // default(TechnologyValueType).
        if(!techValueTypeDic.TryGetValue(_techType,out configedValueType)){
            Debug.LogError("_techType :"+_techType+" >> did not config TechnologyValueType");
        }
        return configedValueType;
	}
    
    #endregion

    #region save/load data 
    /// <summary>
    /// When data logIn,upgrade the Die Technology to Data.
    /// </summary>
    /// <param name="_techData">_tech data.</param>
    public void ImportTechSystem(string _techData) {
        // Local records are cleared first; null or empty input leaves none. Each JSON key is a
        // unit code and each value a TechRecord string. The empty catch silently swallows parse
        // failures, keeping the records added before the failure.
        techRecordDic.Clear();

        try {
            Hashtable table = null;
            if(!string.IsNullOrEmpty(_techData)){
                table = MiniJsonExtensions.hashtableFromJson(_techData);
            }                            
            if( table != null) {
                foreach (DictionaryEntry pair in table) {
                    TechRecord newRecord= TechRecord.FormatFromString(pair.Key.ToString(),pair.Value.ToString());
                    techRecordDic.Add( newRecord.unitCode,newRecord);
                }
            }
        }
        catch {
        }
	}

    /// <summary>
    /// When logout , export Die Technology to Data 
    /// </summary>
    /// <returns>The tech system.</returns>
    public string ExportTechSystem() {
		/*
		 * Format:
		 * Hashtable : Key is unitCode Value is TechRecord that is string type for saving
		 * ( key =>   value= TechType:TechLevel~TechType:TechLevel )
		 */

        Hashtable table = new Hashtable();
        // Records without levels are skipped, so only unit codes with data appear, each mapped to
        // a string such as "2:3~5:1".
        foreach (TechRecord item in techRecordDic.Values) {
            if(item.IsEmpty()){
                continue;
            }

            table.Add(item.unitCode,TechRecord.FormatToString(item));
        }
        

        return MiniJsonExtensions.toJson(table);
	}

	#endregion

    #region interface for UI
     /// <summary>
     /// A missing unit gets a new empty record that is stored. Upgrades made on the returned object
     /// therefore stay in techRecordDic and reach ExportTechSystem.
     /// </summary>
     public TechRecord GetTechRecord(string _unitCode) {
        TechRecord record = null;
        if(!techRecordDic.TryGetValue(_unitCode,out record)){
            record = new TechRecord( _unitCode );
            techRecordDic.Add(_unitCode,record);
        }

        return record;
    }
    public bool IsAllTechCompleted(string _unitCode) {
        // An unknown unit logs an error through GetUnitTech and counts as not completed. A known
        // unit gets an empty record stored as a side effect of GetTechRecord.
        _UnitTech _unitTech = GetUnitTech( _unitCode );
        if(_unitTech == null)
        {
            return false;
        }

        TechRecord techRecord = GetTechRecord( _unitCode );
        return techRecord.IsAllTechFullLevel();
    }


    public int GetCompletedTechNum() {
        int num = 0;
        // Counts configured units whose every tech is at its maximum; each check may add empty
        // records to techRecordDic.
        foreach (KeyValuePair<string, _UnitTech> item in unitTechDic) {
            _UnitTech _unitTech = item.Value;
            if(_unitTech!=null && IsAllTechCompleted(_unitTech.unitCode)){
                num ++;
            }
        }

        return num;
    }

	#endregion


    #region for other's data record(Multiplayer Battle)
    public void ImportRemoteTechSystem(string _techData) {
        // Unlike the local import, only null input is skipped, so an empty string is handed to the
        // JSON parser. Any failure logs a warning and keeps the records added so far.
        ClearOppositeTechSys();

        try {
            Hashtable table = null;
            if(_techData != null){
                table = MiniJsonExtensions.hashtableFromJson(_techData);
            }
            if( table != null) {
                foreach (DictionaryEntry pair in table) {
                    TechRecord newRecord= TechRecord.FormatFromString(pair.Key.ToString(),pair.Value.ToString());
                    remoteTechRecordDic.Add( newRecord.unitCode,newRecord);
                }
            }
        }
        catch {
            Debug.LogWarning("ImportRemoteTechSystem Failed!!! 1");
        }
    }

    
    public  TechRecord GetOppositeTechRecord(string _unitCode,int _unitLevel) {
        TechRecord record = null;
        // Returns the opponent's stored record, or creates, stores and returns an empty one.
        if( !remoteTechRecordDic.TryGetValue(_unitCode,out record)){
            record = new TechRecord( _unitCode );
            remoteTechRecordDic.Add( _unitCode,record);
        }

        return record;
    }

    public void ClearOppositeTechSys() {
        remoteTechRecordDic.Clear();
    }

    public string ExportOppositeTechSystem() {
		/*
		 * Format:
		 * Hashtable : Key is unitCode Value is TechRecord that is string type for saving
		 * ( key =>   value= TechType:TechLevel~TechType:TechLevel )
		 */

        Hashtable table = new Hashtable();
        // Uses the same format as ExportTechSystem, drawn from the opponent's records.
        foreach (TechRecord item in remoteTechRecordDic.Values) {
            if(item.IsEmpty()){
                continue;
            }

            table.Add(item.unitCode,TechRecord.FormatToString(item));
        }
        

        return MiniJsonExtensions.toJson(table);
	}
    #endregion

}
