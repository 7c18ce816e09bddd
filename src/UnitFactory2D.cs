/*
 * Builds, recycles and reuses unit GameObjects for the 2D battle through one lazily created shared
 * instance. A unit code becomes a Resources path made of its country's directory plus the prefab
 * name from UnitNameManager. Loaded prefabs are cached per unit code, and a common directory
 * serves as the fallback. GetOriginalArmy first reuses an inactive object from the per-code queue
 * that DestroyUnit fills, and instantiates only when no usable one is queued. The CreateUnit and
 * CreateNetUnit overloads wrap that call, name the object and run BasicUnit.Init; ClearUnitPool
 * empties both the queues and the prefab cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitFactory2D 
{
	/// <summary>
	/// Raised by DestroyUnit after the unit has been reset and deactivated, with the recycled unit
	/// as argument.
	/// </summary>
	public static UnitGeneralDelegate OnUnitRecycle;
	
	private int sequenceID = 0;
	/// <summary>
	/// Each read increments before returning, so after construction or ResetSequenceID the reads
	/// yield 1, 2, 3 and so on; CreateUnit uses it to give each locally created object a distinct
	/// name.
	/// </summary>
	public int SequenceID
	{
		get
		{
			sequenceID++;
			return sequenceID;
		}
	}
	
	public void ResetSequenceID()
	{
		sequenceID = 0;
	}
	
	private static UnitFactory2D _instance = null;
	public static UnitFactory2D Instance 
	{
		get
		{
			if( _instance == null )
			{   
				_instance = new UnitFactory2D();  
			}
			return _instance;
		}
	}

	// the prefab located at folder , which is different by country .
	private Dictionary<Country, string> countryResourcePath;
    /// <summary>
    /// Keyed by unit code rather than by path. A failed load is stored as null too, so that code
    /// keeps returning null without reloading until ClearUnitPool runs.
    /// </summary>
    private Dictionary<string, GameObject> existPrefab;

	// this is not the prefix , is must be accessable.
	private string commonPrefabPath = "Army2D/Common/";
	
	/// <summary>
	/// Inactive objects waiting for reuse, keyed by unit code; DestroyUnit fills it and
	/// GetOriginalArmy drains it.
	/// </summary>
	private Dictionary<string, Queue<GameObject>> unitPool;
	
	/// <summary>
	/// Private, so the only instance comes from Instance. A country missing from this map makes
	/// GetPrefabFullPath log an error and return null.
	/// </summary>
	private UnitFactory2D()
	{
		countryResourcePath = new Dictionary<Country, string>();
		existPrefab = new Dictionary<string, GameObject>();
		countryResourcePath.Add( Country.USA, "Army2D/USA/" );
		countryResourcePath.Add( Country.UK, "Army2D/USA/" );
		countryResourcePath.Add( Country.DE, "Army2D/DE/" );
		countryResourcePath.Add( Country.RUS, "Army2D/USA/" );

		if( unitPool == null )
		{
			unitPool = new Dictionary<string, Queue<GameObject>>();
		}
	}
	
	
	
	/// <summary>
	/// Returns the country directory plus the prefab name. It returns null, with a logged error,
	/// when the country has no directory or UnitNameManager has no name for the code.
	/// </summary>
	private string GetPrefabFullPath( string _unitCode )
	{
		
		Country country = DataUtil.GetCountryFromUnitCode( _unitCode );
		
		string prefabDir = null;
		string prefabName = null;
		// 装查是否有对应的资源
		if( countryResourcePath.TryGetValue( country , out prefabDir ) )
		{
			prefabName = UnitNameManager.Inst.GetPrefabName(_unitCode);
			if(prefabName == null)
			{
				Debug.LogError( " *******************    load error     " + country + "      " + _unitCode + "        not exist!!" );
			}
			else
			{
				prefabName = prefabDir + prefabName;
			}
		}
		else
		{
			Debug.LogError( " *******************    load error     " + country +"  prefab Dir not exist" );
		}
		
		return prefabName;
	}
	
	/// <summary>
	/// On a cache miss it tries the full path, then commonPrefabPath plus the bare prefab name, and
	/// caches whatever resulted, null included. A null code skips loading and returns null.
	/// </summary>
	private GameObject GetPrefab( string _unitCode, string _fullPath )
	{
		GameObject prefab = null;
		if( _unitCode != null && !this.existPrefab.TryGetValue( _unitCode , out prefab) )
		{
			prefab = (GameObject)Resources.Load( _fullPath );
			if( prefab == null )
			{
				// get the common prefab name.
				string prefabName = UnitNameManager.Inst.GetPrefabName(_unitCode);
				if( prefabName != null)
				{
					string commonPath = commonPrefabPath + prefabName;
					prefab = (GameObject)Resources.Load( commonPath );
					if(prefab == null)
					{
						Debug.LogError(commonPath + "       not exsit!!!");
					}
				}
			}
			
			this.existPrefab.Add( _unitCode, prefab );
			
		}
		
		return prefab;
	}
	
	private GameObject InstantiatePrefab( string _unitCode, string _fullPath, Vector3 _initPos, Quaternion _rot )
	{
		GameObject result = null;
		
		GameObject prefab = GetPrefab(_unitCode, _fullPath);
		
		if( prefab == null )
		{
			Debug.LogError( _fullPath + "             is not exsit !!!" + Time.time );
		}
		else
		{
			result = (GameObject)Object.Instantiate( prefab, _initPos, _rot );
			
		}
		
		return  result;
	}
	
	
	
	/// <summary>
	/// The object is queued under the unit's UnitCode, so that code must already be set;
	/// PreLoadUnitResource calls SetUnitCode first for this reason. Invokes and coroutines are
	/// stopped before Regression resets the unit and the object is deactivated.
	/// </summary>
	public void DestroyUnit( BasicUnit _unit )
	{
		Queue<GameObject> pool = null;
		unitPool.TryGetValue( _unit.UnitCode , out pool );
		if( pool == null )
		{
			pool = new Queue<GameObject>();
			unitPool[ _unit.UnitCode ] = pool;
		}
		
		_unit.CancelInvoke();
		_unit.StopAllCoroutines();

		
		pool.Enqueue( _unit.gameObject );
		_unit.Regression();
		_unit.gameObject.SetActive(false);
		if( OnUnitRecycle != null )
		{
			OnUnitRecycle( _unit );
		}
	}

	public GameObject GetOriginalArmy( string _unitCode, Vector3 _initPos, Quaternion _rot )
	{
		GameObject result = null;
		Queue<GameObject> pool = null;
		unitPool.TryGetValue( _unitCode , out pool );
		if( pool != null )
		{
			// Entries that compare equal to null are dropped, and the loop moves on to the next
			// one until a live object is found or the queue is empty.
			while( pool.Count > 0 )
			{
				result = pool.Dequeue();
				if( result != null )
				{
					result.transform.position = _initPos;
					result.transform.rotation = _rot;
					result.SetActive(true);
					// Unity does not run Start again when an object is reactivated, so it is sent
					// as a message; DontRequireReceiver avoids an error when no component defines
					// it.
					result.SendMessage("Start",SendMessageOptions.DontRequireReceiver);
					result.SetActive(true);
					break;
				}
			}
		}
		
		if( result == null )
		{
			result = NewOriginalArmy(_unitCode, _initPos, _rot);
		}
		
		return result;
	}
	
	public GameObject NewOriginalArmy( string _unitCode, Vector3 _initPos, Quaternion _rot )
	{

		string prefabName = GetPrefabFullPath( _unitCode );
		
		GameObject result = InstantiatePrefab( _unitCode, prefabName, _initPos, _rot );
		
		return result;
	}
	
	/// <summary>
	/// Warms the pool: the object is built at (0, 1000, 0), tagged with its code and recycled at
	/// once, so the next GetOriginalArmy for that code reuses it. The returned object is already
	/// inactive.
	/// </summary>
	public GameObject PreLoadUnitResource ( string _unitCode )
	{
		GameObject result = NewOriginalArmy( _unitCode, Vector3.up * 1000, Quaternion.identity );
		
		if(result != null)
		{
			BasicUnit unit = result.GetComponent<BasicUnit>();
			unit.SetUnitCode(_unitCode);
			DestroyUnit( unit );
		}
		else
		{
			Debug.LogError("GetOriginalArmy :" +_unitCode + "   ERROR!  " );
		}
		
		return result;
	}
	
	public BasicUnit CreateUnit( string _unitCode, bool _isA, int _unitLevel, Vector3 _pos, Quaternion _rot, Vector3 _tarPos )
	{
		GameObject army = GetOriginalArmy( _unitCode , _pos, _rot);
		
		if( army == null )
		{
			Debug.LogError("CreateUnit :" + _unitCode+ " ERROR "  );
			return null;
		}
		// The sequence name is also what the online branch below passes to the network call.
		army.name = this.SequenceID.ToString();
		
		
		
		BasicUnit unitNode = army.GetComponent<BasicUnit>();
		
		unitNode.Init( _unitCode, _isA, _unitLevel, _tarPos);
		
		// Unlike the overload without a target, this one sends nothing in tutorial mode.
		if( GlobalStateKeeper.Instance.IsInState( GameState.IS_ONLINE_MODE ) && !GlobalStateKeeper.Instance.IsInState( GameState.IS_TUTORIAL_MODE ) )
		{
			NetworkManager_F.Instance.SendCreateUnitWithTarPos( _unitCode, _unitLevel,
																		_pos, _tarPos, 
																		army.name );
		}
		return unitNode;
	}

	public BasicUnit CreateUnit( string _unitCode, bool _isA, int _unitLevel, Vector3 _pos, Quaternion _rot )
	{
		GameObject army = GetOriginalArmy( _unitCode , _pos, _rot);
		
		if( army == null )
		{
			Debug.LogError("CreateUnit :" + _unitCode+ " ERROR "  );
			return null;
		}
		army.name = this.SequenceID.ToString();
		
		
		
		BasicUnit unitNode = army.GetComponent<BasicUnit>();
		
		unitNode.Init( _unitCode, _isA, _unitLevel);
		
		if( GlobalStateKeeper.Instance.IsInState( GameState.IS_ONLINE_MODE )  )
		{
			NetworkManager_F.Instance.SendCreateUnit( _unitCode, _unitLevel, _pos, army.name );
		}
		
		return unitNode;
	}
	
	/// <summary>
	/// Builds a unit announced over the network: it is always side B (isA false) and keeps the
	/// given unique name instead of a sequence number.
	/// </summary>
	public BasicUnit CreateNetUnit( string _unitCode, string _uniqueName, int _unitLevel, Vector3 _initPos )
	{
		// 这里需要纠正X坐标到战场范围
		if( GlobalStateKeeper.Instance.IsInState( GameState.IS_TUTORIAL_MODE ) )
		{
			// Only x is replaced, by the born point from GetOriBornPoint(false); y and z stay as
			// received.
			Transform orBorn = BornPointMgr.Instance.GetOriBornPoint(false);
			_initPos.x = orBorn.position.x;
		}
		GameObject army = GetOriginalArmy( _unitCode , _initPos, Quaternion.identity);
		
		if( army == null )
		{
			Debug.LogError("CreateNetUnit :" + _unitCode+ " ERROR "  );
			return null;
		}
		army.name = _uniqueName;
		
		BasicUnit unitNode =  army.GetComponent<BasicUnit>();
		
		unitNode.Init( _unitCode, false, _unitLevel );
		
		return unitNode;
	}
	
	public BasicUnit CreateNetUnit( string _unitCode, string _uniqueName, int _unitLevel, Vector3 _initPos, Vector3 _tarPos )
	{
		// 这里需要纠正X坐标到战场范围
		if( GlobalStateKeeper.Instance.IsInState( GameState.IS_TUTORIAL_MODE ) )
		{
			Transform orBorn = BornPointMgr.Instance.GetOriBornPoint(false);
			_initPos.x = orBorn.position.x;
		}
		GameObject army = GetOriginalArmy( _unitCode , _initPos, Quaternion.identity);
		
		if( army == null )
		{
			Debug.LogError("CreateNetUnit :" + _unitCode+ " ERROR "  );
			return null;
		}
		
		army.name = _uniqueName;
		
		BasicUnit unitNode =  army.GetComponent<BasicUnit>();
		
		unitNode.Init( _unitCode, false, _unitLevel, _tarPos );
		
		return unitNode;
	}
	
	/// <summary>
	/// Drops only the queue references and the prefab cache; no queued object is destroyed here,
	/// and later requests load prefabs from Resources again.
	/// </summary>
	public void ClearUnitPool()
	{
		foreach( Queue<GameObject> queue in unitPool.Values )
		{
			queue.Clear();
		}
		
		unitPool.Clear();
		
		existPrefab.Clear();
	}
}
