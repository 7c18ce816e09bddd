/*
 * Tracks the live units of the two sides, A and B, in the 2D battle, through one MonoBehaviour
 * singleton that is found or created on demand. Units register by GameObject name into a per-side
 * dictionary and list while the game is IN_BATTLE. RemoveUnit takes them out again and records the
 * name in a per-side killed set that IsDestroyed reads. Registered searchers sit in one rotating
 * queue, and Update lets a share of them search for targets each frame while IS_IN_FIGHT. It also
 * relays unit events, toggles fog-of-war components per side, hands recycling to UnitFactory2D and
 * picks support target points from side A's positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//a 2d version of UnitManager .this one share many part of the origin version.

public class UnitManager2D : MonoBehaviour {
	
	public static UnitGeneralDelegate UnitStartedEndEvent;
	public static UnitGeneralDelegate UnitDestroyEvent;
	public static UnitBeAttackDelegate UnitBeAttackEvent;
	
	/// <summary>
	/// Keyed by GameObject name, so names must be unique per side while registered; the lists hold
	/// the same units in registration order.
	/// </summary>
	private Dictionary<string, BasicUnit> objectPoolA;
	private Dictionary<string, BasicUnit> objectPoolB;
	private List<BasicUnit> unitListA;
	private List<BasicUnit> unitListB;
	
	/// <summary>
	/// Names of units removed through RemoveUnit. ClearAllUnit empties these sets, so a lookup
	/// after that returns false.
	/// </summary>
	private HashSet<string> killedSetA;
	private HashSet<string> killedSetB;
	
	/// <summary>
	/// Round-robin queue for RunSearchCycle; each entry appears at most once, because both
	/// RegisterInSearchQueue overloads check Contains first.
	/// </summary>
	private LinkedList<SearchAble> waitSearchList;
	
	/// <summary>
	/// Answers from the killed sets only, so a name that was never registered or removed also
	/// returns false.
	/// </summary>
	public bool IsDestroyed( string gameObjName , bool isA )
	{
		if( isA )
		{
			return killedSetA.Contains( gameObjName );
		}
		else
		{
			return killedSetB.Contains( gameObjName );
		}
	}
	
	private Transform collectiveA = null;
	private Transform collectiveB = null;
    public void RegisterCollective( Transform _trans, bool _isA )
    {
        if( _isA )
        {
            collectiveA = _trans;
        }
        else
        {
            collectiveB = _trans;
        }
    }

    /// <summary>
    /// Creates and registers an empty GameObject named UnitCollectiveA or UnitCollectiveB on first
    /// use when nothing was registered for that side, so later calls get the same transform.
    /// </summary>
    public Transform GetCollective( bool _isA )
    {
        Transform trans = null;

        if( _isA )
        {
            trans = collectiveA;
        }
        else
        {
            trans = collectiveB;
        }

        if( trans == null  )
        {
            GameObject obj = new GameObject();
            trans = obj.transform;
            if( _isA )
            {
                obj.name = "UnitCollectiveA";
            }
            else
            {
                obj.name = "UnitCollectiveB";
            }
            
            RegisterCollective( obj.transform, _isA );
        }

        return trans;
    }
	

	/// <summary>
	/// Set to false in OnApplicationQuit so Instance stops creating objects while the application
	/// shuts down.
	/// </summary>
	private static bool isPlaying = true;
	
	/// <summary>
	/// Guards Init against running twice, since Instance calls Awake itself after AddComponent.
	/// </summary>
	private bool _awake;
	
	private static UnitManager2D _instance;
    public static UnitManager2D Instance
    {
        get
        {
            // After quit it returns whatever reference remains, which may be null, rather than
            // searching or creating.
            if (!isPlaying) {return _instance;}
            if (!_instance)
            {
                _instance = (UnitManager2D)FindObjectOfType(typeof(UnitManager2D));
                if (!_instance)
                {
                    var obj = new GameObject("UnitManager2D");
                    _instance = obj.AddComponent<UnitManager2D>();
                    _instance.Awake();
                }
            }
            return _instance;
        }
    }
	
	void Awake()
	{
		if(_awake)
		{
			return;
		}
		
		_awake=true;
		
		// A second manager destroys its own GameObject and leaves the existing instance in place.
		if(_instance != null && this != _instance )
		{
			Destroy(gameObject);
			return;
		}
		
		isPlaying = true;
		
		_instance = this;
		
		_instance.Init();
	}
	
	void Update()
	{
		if(GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
        {
            RunSearchCycle();
        }
	}

    void OnDestroy()
    {
        _instance = null;
    }
	
	void OnApplicationQuit()
	{
		isPlaying = false;
	}
	
	private void Init()
	{
		objectPoolA = new Dictionary<string, BasicUnit>();
		objectPoolB = new Dictionary<string, BasicUnit>();
		
		unitListA = new List<BasicUnit>();
		unitListB = new List<BasicUnit>();
		
		killedSetA = new HashSet<string>();
		killedSetB = new HashSet<string>();
		
		
		waitSearchList = new LinkedList<SearchAble>();
	}

	
	
	public Dictionary<string, BasicUnit> ObjectPoolA
	{
		get{ return objectPoolA; }
	}
	
	public Dictionary<string, BasicUnit> ObjectPoolB
	{
		get{ return objectPoolB; }
	}
	
	public List<BasicUnit> UnitListA
	{
		get{ return unitListA; }
	}
	
	
	
	public List<BasicUnit> UnitListB
	{
		get{ return unitListB; }
	}


	
	/// <summary>
	/// The name is read before LogoutInUnitPool removes the unit; afterwards it goes into the
	/// killed set of the unit's side.
	/// </summary>
	public void RemoveUnit( BasicUnit _bo )
	{
		
		string go =  _bo.gameObject.name;
		LogoutInUnitPool( _bo );
		// remove from objectPool
		if( _bo.IsA )
		{
			killedSetA.Add(go);
		}
		else
		{
			killedSetB.Add( go);
		}
	}
	
	public void ClearAllUnit()
	{
		// Units are copied first because RemoveUnit changes the dictionaries, which cannot be
		// modified while they are being enumerated.
		List<BasicUnit> all = new List<BasicUnit>();
		
		foreach( BasicUnit unitA in objectPoolA.Values )
		{
			all.Add(unitA);
		}
		
		foreach( BasicUnit unitB in objectPoolB.Values )
		{
			all.Add(unitB);
		}
		
		foreach( BasicUnit unitAB in all)
		{
			unitAB.enabled = false;
			RemoveUnit(unitAB);
		}
		 
		// Cleared after the loop, so the names RemoveUnit has just added are not kept.
		killedSetB.Clear();
		killedSetA.Clear();
		
		waitSearchList.Clear();

		objectPoolA.Clear();
		objectPoolB.Clear();
	}
	
	
	/// <summary>
	/// Outside IN_BATTLE the call is ignored. A name already registered on the same side makes
	/// Dictionary.Add throw.
	/// </summary>
	public void RegisterInUnitPool( BasicUnit _bo )
	{
		if( !GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) )
		{
			return;
		}
		if( _bo.IsA )
		{
			objectPoolA.Add( _bo.gameObject.name, _bo );
			unitListA.Add(_bo);
		}
		else
		{
			objectPoolB.Add( _bo.gameObject.name, _bo );
			unitListB.Add( _bo );
		}
	}
	
	// remove from the object pool
	private void LogoutInUnitPool( BasicUnit _bo )
	{
		string gameObjectName = _bo.gameObject.name;
		// remove from dictionary
		if( _bo.IsA )
		{
			objectPoolA.Remove( gameObjectName );
			unitListA.Remove(_bo);
		}
		else
		{
			objectPoolB.Remove( gameObjectName );
			unitListB.Remove(_bo);
		}
		
		waitSearchList.Remove( _bo );
	}
	
	public void RegisterInSearchQueue( BasicUnit _bo )
	{
		if( !GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) )
		{
			return;
		}
		
		// Contains walks the whole linked list, so each registration costs time in proportion to
		// the queue length.
		if( !waitSearchList.Contains( _bo ) )
		{
			waitSearchList.AddLast( _bo );
		}
	}
	
	public void RegisterInSearchQueue( SearchAble _searchAble )
	{
		if( !GlobalStateKeeper.Instance.IsInState( GameState.IN_BATTLE ) )
		{
			return;
		}
		if( !waitSearchList.Contains( _searchAble ) )
		{
			waitSearchList.AddLast( _searchAble );
		}
	}
	/// <summary>
	/// Each frame it handles about a quarter of the queue, rotating entries to the back. With 10
	/// entries maxSearchNum is 3, but because the check is searchCounter &gt; 3, up to 4 searches
	/// can run, and runnerLimit stops it after 10 visits. Entries that do not need a search still
	/// rotate without counting. Null entries are removed and not reinserted.
	/// </summary>
	private void RunSearchCycle()
	{
		int searchCounter = 0;
		int runnerCounter = 0;
		int maxSearchNum = Mathf.CeilToInt( waitSearchList.Count * 0.25f );
		int runnerLimit = waitSearchList.Count;
		if( maxSearchNum > 0 )
		{
			SearchAble unitNode = null;
			while( waitSearchList.Count > 0 )
			{
				
				if( searchCounter > maxSearchNum || runnerCounter >= runnerLimit )
				{
					break;
				}
				
				runnerCounter++;
				
				unitNode = waitSearchList.First.Value;
				
				// get one , remove 
				waitSearchList.RemoveFirst();
				
				if( unitNode == null )
				{
					continue;
				}
				
				if( unitNode.IsNeedSearch() )
				{
					searchCounter++;
					unitNode.SearchTarget();
				}
				// reinsert in note.
				waitSearchList.AddLast( unitNode );
			}
		}
		
	}
	
	
	/// <summary>
	/// Listeners run before the fog component is activated for the unit.
	/// </summary>
	public void DispatchUnitStartedEnd( BasicUnit _unit )
	{
		
		if( UnitStartedEndEvent != null )
		{
			UnitStartedEndEvent( _unit );
		}
		
		
		ActiveFogComponent(_unit);
	}
	
	public void DispatchUnitDestroy( BasicUnit _bo )
	{
		if( UnitDestroyEvent != null )
		{
			UnitDestroyEvent( _bo );
		}
		
		DisactiveFogComponent( _bo );
	}
	
	public void InternalDestroy( BasicUnit _bo )
	{
		UnitFactory2D.Instance.DestroyUnit( _bo );
	}
	
	public void DispatchUnitBeAttack( AttackerInfo2D attackerInfo, BasicUnit sufferer )
	{
		if( UnitBeAttackEvent != null )
		{
			UnitBeAttackEvent( attackerInfo, sufferer );
		}
	}
	
	/// <summary>
	/// Side A units reveal the fog with a range of 600 by 800. Side B units are rendered under the
	/// fog, and FogRendererUpdate is subscribed only when the component is first added, so a reused
	/// object is not subscribed twice.
	/// </summary>
	private void ActiveFogComponent( BasicUnit _unit )
	{
		if( _unit == null )
		{
			return;
		}
		
		if( _unit.IsA )
		{
			FOWRevealer revealer = _unit.gameObject.GetComponent<FOWRevealer>();
			if( revealer ==null )
			{
				revealer = _unit.gameObject.AddComponent<FOWRevealer>();
			}
			
			revealer.enabled = true;
			
			revealer.range.y = 800;
			revealer.range.x = 600;
			
		}
		else
		{
			FOWRenderers renderer = _unit.gameObject.GetComponent<FOWRenderers>();
			if( renderer == null )
			{
				renderer = _unit.gameObject.AddComponent<FOWRenderers>();
				renderer.RendererUpdate += _unit.FogRendererUpdate;
			}
			else
			{
				renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// A visible renderer is forced before it is disabled, so the unit is not left in the hidden
	/// state; both components stay on the object for later reuse.
	/// </summary>
	private void DisactiveFogComponent( BasicUnit _unit )
	{
		if( _unit == null )
		{
			return;
		}
		
		FOWRenderers renderer = _unit.gameObject.GetComponent<FOWRenderers>();
		FOWRevealer revealer = _unit.gameObject.GetComponent<FOWRevealer>();
		
		if( renderer != null && renderer.enabled )
		{
			if( !renderer.isVisible )
			{
				renderer.SetVisible(true);
			}
			renderer.enabled = false;
		}
		
		if( revealer != null && revealer.enabled )
		{
			revealer.enabled = false;
		}
	}
	
	/// <summary>
	/// Only units of type GeneralUnit on either side are switched to idle; others are skipped.
	/// </summary>
	public void AllStopMove()
	{
		foreach( BasicUnit unitA in objectPoolA.Values )
		{
			if( unitA is GeneralUnit )
			{
				((GeneralUnit)unitA).StartIdle();
			}
		}
		
		foreach( BasicUnit unitB in objectPoolB.Values )
		{
			if( unitB is GeneralUnit )
			{
				((GeneralUnit)unitB).StartIdle();
			}
		}
	}
	
	/// <summary>
	/// Excludes null units, units without a transform, AIRFORCE units and any unit code containing
	/// "B" or "C".
	/// </summary>
	private bool CanBeSuppurtAttack( BasicUnit _unit )
	{
		if( _unit == null || _unit.transform == null )
		{
			return false;
		}
		
		if( _unit.Category == ArmyCategory.AIRFORCE )
		{
			return false;
		}
		
		if( _unit.UnitCode.Contains( "B" ) || _unit.UnitCode.Contains( "C" ) )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Picks the eligible side-A position with the most eligible neighbours strictly within range,
	/// counting itself, and breaks ties by the larger x. For example, units at x 0, 50 and 300 with
	/// range 100 (sqrRange 10000) score 2, 2 and 1, so the result is x 50. With no eligible unit
	/// the point stays at GetOriBornPoint(true). The result is true when any unit qualified, or
	/// always for codes containing "F1".
	/// </summary>
	public bool GetSuportTarPoint( string _unitCode, out Vector3 _targetPoint )
	{
		bool found = false;
		AttackAttr attackAttr = BasicAttrManager.instance.GetAttackAttr( _unitCode );
		float sqrRange = attackAttr.attackRange * attackAttr.attackRange;
		
		// These codes use a fixed squared range of 10000, which is a distance of 100, instead of
		// their attack range.
		if( _unitCode.Contains( "F2" ) || _unitCode.Contains( "F4" ) || _unitCode.Contains( "F5" ) )
		{
			sqrRange = 10000f;
		}
		else if( _unitCode.Contains( "F1" ) )
		{
			found = true;
		}
		
		List<Vector3> positions = new List<Vector3>();
		foreach( BasicUnit unit in Instance.ObjectPoolA.Values )
		{
			if( CanBeSuppurtAttack( unit ) )
			{
				positions.Add( unit.transform.position );
				found = true;
			}
		}
		
		_targetPoint = BornPointMgr.Instance.GetOriBornPoint(true).position;
		
		int bestCount = 0;
		foreach( Vector3 center in positions )
		{
			int nearCount = 0;
			foreach( Vector3 other in positions )
			{
				if( (center - other).sqrMagnitude < sqrRange )
				{
					nearCount++;
				}
			}
			
			if( nearCount > bestCount || ( nearCount == bestCount && center.x > _targetPoint.x ) )
			{
				_targetPoint = center;
				bestCount = nearCount;
			}
		}
		
		return found;
	}
	
	/// <summary>
	/// Starts at the born point and moves to the eligible side-A unit furthest along x: the largest
	/// x on the Left site, the smallest x otherwise. A unit behind the born point never replaces
	/// it.
	/// </summary>
	public bool GetPlayerFrontPoint( string _unitCode, out Vector3 _targetPoint )
	{
		bool found = false;
		_targetPoint = BornPointMgr.Instance.GetOriBornPoint(true).position;
		BattleSite site = BattleManager.Inst.GetBattleSite(true);
		
		if( _unitCode.Contains( "F1" ) )
		{
			found = true;
		}
		
		foreach( BasicUnit unit in Instance.ObjectPoolA.Values )
		{
			if( !CanBeSuppurtAttack( unit ) )
			{
				continue;
			}
			
			found = true;
			Vector3 pos = unit.transform.position;
			if( site == BattleSite.Left )
			{
				if( pos.x > _targetPoint.x )
				{
					_targetPoint = pos;
				}
			}
			else if( pos.x < _targetPoint.x )
			{
				_targetPoint = pos;
			}
		}
		
		return found;
	}
	
	/// <summary>
	/// Returns the first unit in dictionary order whose screen position, taken 10 world units above
	/// its origin, lies within range pixels; it is not necessarily the nearest. Depths are made
	/// equal so that only the screen x and y distance counts.
	/// </summary>
	private BasicUnit DetectBasicUnit( Vector3 detectPositionOnScreen, float range, bool isA )
	{
		Dictionary<string, BasicUnit> pool = isA ? objectPoolA : objectPoolB;
		if( pool == null )
		{
			return null;
		}
		
		BasicUnit result = null;
		foreach( BasicUnit unit in pool.Values )
		{
			Vector3 screenPos = unit.transform.position;
			screenPos.y += 10f;
			screenPos = Camera.main.WorldToScreenPoint( screenPos );
			screenPos.z = detectPositionOnScreen.z;
			
			if( (screenPos - detectPositionOnScreen).sqrMagnitude < range * range )
			{
				result = unit;
				break;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Side B is searched first, then side A, within 50 pixels.
	/// </summary>
	private bool DestroyObjectNearPosition( Vector3 detectPositionOnScreen )
	{
		bool destroyed = false;
		float range = 50f;
		BasicUnit unit = DetectBasicUnit( detectPositionOnScreen, range, false );
		if( unit == null )
		{
			unit = DetectBasicUnit( detectPositionOnScreen, range, true );
		}
		
		if( unit != null )
		{
			destroyed = true;
			unit.ForceDestroy( "killer" );
		}
		
		return destroyed;
	}
	
	private void AddObjectHealthNearPosition( Vector3 detectPositionOnScreen )
	{
		float range = 50f;
		BasicUnit unit = DetectBasicUnit( detectPositionOnScreen, range, false );
		if( unit == null )
		{
			unit = DetectBasicUnit( detectPositionOnScreen, range, true );
		}
		
		if( unit != null )
		{
			// A health of 0 becomes 1 before doubling, so it ends at 2 rather than staying at 0.
			if( unit.Health == 0f )
			{
				unit.Health = 1f;
			}
			unit.Health *= 2f;
		}
	}
	
	private void ReduceObjectHealthNearPOsition( Vector3 detectPositionOnScreen )
	{
		float range = 50f;
		BasicUnit unit = DetectBasicUnit( detectPositionOnScreen, range, false );
		if( unit == null )
		{
			unit = DetectBasicUnit( detectPositionOnScreen, range, true );
		}
		
		if( unit != null )
		{
			// Deals a quarter of current health, so repeated use shrinks health geometrically and
			// never removes it in one hit.
			unit.BeAttack( unit.Health * 0.25f, "default" );
		}
	}

	
	#region debug
	
	private void TestChangeUnitUpdate()
	{
		
		if( Input.GetKeyDown( KeyCode.K ) )
		{
			DestroyObjectNearPosition(Input.mousePosition);
		}
		
		if( Input.GetKeyDown( KeyCode.H ) )
		{
			AddObjectHealthNearPosition(Input.mousePosition);
		}
		
		if( Input.GetKeyDown( KeyCode.L ) )
		{
			ReduceObjectHealthNearPOsition(Input.mousePosition);
		}
	}
	
	private void TestMakeExplosionUpdate()
	{
		// Holding 1 makes the A, B, D, E and F keys spawn their explosion type at the cursor.
		if( Input.GetKey( KeyCode.Alpha1 ) )
		{
			Vector3 worldPos =
	                Camera.main
	                .ScreenToWorldPoint(Input.mousePosition);
	        worldPos.z = 0.0f;
	        
	        if( Input.GetKeyDown( KeyCode.A ) )
	        {
	        	ExplosionManager.instance.MakeExpEffect( ExplosionType.BZA, worldPos, Quaternion.identity );
	        }
	        
	        if( Input.GetKeyDown(KeyCode.B) )
	        {
	        	ExplosionManager.instance.MakeExpEffect( ExplosionType.BZB, worldPos, Quaternion.identity );
	        }
	        
	        if( Input.GetKeyDown( KeyCode.D ) )
	        {
	        	ExplosionManager.instance.MakeExpEffect( ExplosionType.BZD, worldPos, Quaternion.identity ); 
	        }
	        if( Input.GetKeyDown( KeyCode.E ) )
	        {
	        	ExplosionManager.instance.MakeExpEffect( ExplosionType.BZE, worldPos, Quaternion.identity );
	        }
	        
	        if( Input.GetKeyDown( KeyCode.F ) )
	        {
	        	ExplosionManager.instance.MakeExpEffect( ExplosionType.FSA, worldPos, Quaternion.identity );
	        }
		}
	}
	
	private void TestGameEndUpdate()
	{
		// Holding LeftShift makes W force a win and L force a loss.
		if( Input.GetKey( KeyCode.LeftShift ) )
		{
			if( Input.GetKeyDown( KeyCode.W ) )
			{
				FightingManager.Inst.GameWin();
			}
			else if( Input.GetKeyDown( KeyCode.L ) )
			{
				FightingManager.Inst.GameLost();
			}
			else if( Input.GetKeyDown( KeyCode.S ) )
			{
			}
		}
	}
	
	
	
	private void ShowPlayerArmyData()
	{
		foreach( KeyValuePair<string,ArmySaveData> kv in Player.Instance.ArmyData )
		{
			Debug.Log(kv.Key+"                "+kv.Value);
		}
	}
	
	private void TestSynData()
	{
		Debug.Log("TestSynData" );
		Debug.Log( "ExportArmyDataToJson : " + Player.Instance.ExportArmyDataToJson()

		);
		Dictionary<string, string> testPara = new Dictionary<string, string>();
		
		testPara.Add( "Hehe", "Hehe 000000000" );
		
		testPara.Add( "gold", "123" );
		
		Player.Instance.PostPlayerData( testPara, OnSuccess, null, null, false );
	}
	
	/// <summary>
	/// Accepts only a Hashtable result and logs each key and value in it.
	/// </summary>
	private void OnSuccess( object result )
	{
		if( result.GetType() != typeof( System.Collections.Hashtable ) )
		{
			Debug.LogError("result type error");
			return ;
		}
		
		if( GameController.isDebugMode() )
			Debug.Log("User Date Create Success: ");
		
		var resultDict = (System.Collections.Hashtable)result;
		
		foreach( System.Collections.DictionaryEntry _DictionaryEntry in resultDict )
		{
			Debug.Log( _DictionaryEntry.Key.ToString() + "        " + _DictionaryEntry.Value.ToString() );
		}
	}
	
	private void TestCreateMineUpdate()
	{
		// M and N create a mine at the cursor, passing false and true respectively for the last
		// argument.
		if( Input.GetKeyDown( KeyCode.M ) )
		{
			Vector3 worldPos =
	                Camera.main.
	                ScreenToWorldPoint(Input.mousePosition);
	            
	                
	        MineManager.Inst.CreateMine( worldPos, Quaternion.identity, false );
		} 
		else if( Input.GetKeyDown( KeyCode.N ) )
		{
			Vector3 worldPos =
	                Camera.main
	                .ScreenToWorldPoint(Input.mousePosition);
	            MineManager.Inst.CreateMine( worldPos, Quaternion.identity, true );
		}
	}
	
	private void TestGetOriginalArmy()
	{
		if( Input.GetKeyDown( KeyCode.T ) )
		{
			Vector3 worldPos =
	                Camera.main
	                .ScreenToWorldPoint(Input.mousePosition);
	                
			UnitFactory2D.Instance.GetOriginalArmy("AT1", worldPos, Quaternion.identity);
		}
	}
	
	private void TestFortBlast()
	{
		if( Input.GetKeyDown( KeyCode.B ) )
		{
			Vector3 worldPos =
	                Camera.main
	                .ScreenToWorldPoint(Input.mousePosition);
	        worldPos.z = 0;
	        
	        FragmentManager.instance.BreakFragment("AB1",worldPos, Quaternion.identity);
		}
	}
	
	private void TestRequest()
	{
		if( Input.GetKeyDown( KeyCode.Alpha0 ) )
		{
			NetworkManager_F.Instance.SendTestRequest();
		}
	}
	
	#endregion
}
