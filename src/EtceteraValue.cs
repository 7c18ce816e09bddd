/*
 * Holds game-wide tuning values. Most readonly statics are filled once by the static constructor
 * from the EtceteraValue JSON resource, which MiniJSON decodes into a Hashtable. The public
 * GetInt, GetFloat and GetString read that table, so other code can fetch keys that have no field
 * here. Field initializers such as defenceATKRate = 0f are replaced by the constructor. A missing
 * key or an unparsable value makes the static constructor throw, which C# reports as a
 * TypeInitializationException the first time the class is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class EtceteraValue
{
	// Other Etc Value


    public const float warningTime = 3f;
	/// <summary>
	/// A static readonly field can be assigned only in its initializer or in the static constructor
	/// below.
	/// </summary>
	public static readonly float unitSearchInterval;
	public static readonly float confirmTargetInterval;
	public static readonly float recoverHpInterval ;
	public static readonly float healthRecoverRate ;
	public static readonly float medicRecoverRate ;
	public static readonly float repairRecoverRate ;
	public static readonly float watcherTime ;
	public static readonly int maxRoomCnt ;
	public static readonly float attackCRIRatio  ;
	public static readonly float autoInitDelay ;
	public static readonly int maxExpandUnitNum ;
	public static readonly int synTransRate ;
	public static readonly int swoopedHeight;
	public static readonly int arriveCampDis;
	/// <summary>
	/// A const, so unlike IGLevUpATKRate it is never read from the data.
	/// </summary>
	public const float IGLevUpDEFRate = 0.0f; 
	public static readonly float IGLevUpATKRate;
	/// <summary>
	/// This and the next two initializers are overwritten by the static constructor.
	/// </summary>
	public static readonly float defenceATKRate = 0f;
	public static readonly float defenceAvoidRate = 0f;
	public static readonly float fenceSpeedRate = 0f;
	public static readonly float healthRate;
	public static readonly float addBuildCoinIntervel ;
	public static readonly int addBuildCoinAmount;
	public static readonly float addBuildCoinMul ;
	
	public static readonly List<string> powerKiller;
	
	/// <summary>
	/// These four zero initializers are also replaced by loaded values.
	/// </summary>
	public static readonly int cmdLevelWeight = 0;
	public static readonly int onlineLimitTime = 0;
	public static readonly float onlineAddCoinInterval = 0;
	public static readonly int onlineAddCoinAmount = 0;
	
	//for wave
	public static readonly float createNormalTimeRatio;
	public static readonly float createSupportTimeRatio;
	public static readonly int amountOneWave;
	
	public static readonly float buildMineTime;
	public static readonly float killCoinRate;

    /// <summary>
    /// Compile-time constants that are not read from the data file.
    /// </summary>
    public const float EXPLO_NEAR = 0.16f;
    public const float EXPLO_NEAR_SUPER = 0.16f;
    public const float EXPLO_OUT_HURT = 0.30f;
    public const float EXPLO_INNER_OUT = 0.50f;
	//for Thrower
	public static readonly float flameSustainTime; 
	public static readonly float flameSustainHurtRate; 
	
	//for Stealth
	public static readonly float assistRange = 0.0f;
	
	//for cmd power add
	public static readonly float cmdPowerAddRate;
	
	/// <summary>
	/// Kept after loading so the public getters can read keys that have no field.
	/// </summary>
	private static Hashtable dataTable;
	
	static EtceteraValue()
	{
        string d = Util.GetRecourceText("EtceteraValue");

        // The cast throws if the decoded root is not a JSON object.
        dataTable = (Hashtable)MiniJSON.jsonDecode(d);
		
		unitSearchInterval = EtceteraValue.GetFloat("unitSearchInterval");
		confirmTargetInterval = EtceteraValue.GetFloat("confirmTargetInterval");
		recoverHpInterval = EtceteraValue.GetFloat("recoverHpInterval");
		healthRecoverRate = EtceteraValue.GetFloat("healthRecoverRate");
		medicRecoverRate = EtceteraValue.GetFloat("medicRecoverRate");
		repairRecoverRate = EtceteraValue.GetFloat("repairRecoverRate");
		watcherTime = EtceteraValue.GetFloat("watcherTime");
		maxRoomCnt = EtceteraValue.GetInt("maxRoomCnt");
		attackCRIRatio = EtceteraValue.GetFloat("attackCRIRatio");
		autoInitDelay = EtceteraValue.GetFloat("autoInitDelay");
		maxExpandUnitNum = EtceteraValue.GetInt("maxExpandUnitNum");
		synTransRate = EtceteraValue.GetInt("synTransRate");
		swoopedHeight = EtceteraValue.GetInt("swoopedHeight");
		arriveCampDis = EtceteraValue.GetInt("arriveCampDis");
		defenceATKRate = EtceteraValue.GetFloat("defenceATKRate");
		defenceAvoidRate = EtceteraValue.GetFloat("defenceAvoidRate");
		fenceSpeedRate = EtceteraValue.GetFloat("fenceSpeedRate");
		healthRate = EtceteraValue.GetFloat("healthRate");
		addBuildCoinIntervel = EtceteraValue.GetFloat("addBuildCoinIntervel");
		addBuildCoinAmount = EtceteraValue.GetInt("addBuildCoinAmount");
		addBuildCoinMul = EtceteraValue.GetFloat("addBuildCoinMul");
		
		string[] powerKillerStr = null;
        string powerKillerString = EtceteraValue.GetString("powerKiller");
		
        // Split keeps spaces and empty parts: "A,,B" gives three entries, one of them empty.
        powerKillerStr = powerKillerString.Split(',');
		
		powerKiller = new List<string>();
		foreach (string killer in powerKillerStr)
		{
			powerKiller.Add(killer);
		}
		
		cmdLevelWeight = EtceteraValue.GetInt("cmdLevelWeight");
		onlineLimitTime = EtceteraValue.GetInt("onlineLimitTime");
		onlineAddCoinInterval = EtceteraValue.GetFloat("onlineAddCoinInterval");
		onlineAddCoinAmount = EtceteraValue.GetInt("onlineAddCoinAmount");
		
		createNormalTimeRatio = EtceteraValue.GetFloat("createNormalTimeRatio");
		createSupportTimeRatio = EtceteraValue.GetFloat("createSupportTimeRatio");
		amountOneWave = EtceteraValue.GetInt("amountOneWave");
		
		buildMineTime = EtceteraValue.GetFloat("buildMineTime");
		killCoinRate = EtceteraValue.GetFloat("killCoinRate");
		
		flameSustainTime = EtceteraValue.GetFloat("flameSustainTime");
		flameSustainHurtRate = EtceteraValue.GetFloat("flameSustainHurtRate");
		
		assistRange = EtceteraValue.GetFloat("assistRange");
		
		cmdPowerAddRate = EtceteraValue.GetFloat("cmdPowerAddRate");
		
		IGLevUpATKRate = EtceteraValue.GetFloat("IGLevUpATKRate");
	}
	
	public static int GetInt( string _key )
	{
        // The (string) cast means each value in the JSON must be a string such as "3", not a bare
        // number. A missing key gives null, and int.Parse throws.
        return int.Parse( (string) dataTable[_key] );
	}
	
	public static float GetFloat( string _key )
	{
        // float.Parse uses the invariant culture, so the data uses a dot as the decimal
        // separator.
        return float.Parse( (string) dataTable[_key], CultureInfo.InvariantCulture );
    }

    public static string GetString(string _key)
    {
        // A missing key returns null.
        return (string) dataTable[_key];
    }
}
