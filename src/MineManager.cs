/*
 * Singleton that creates, pools, tracks and network-syncs mines. A mine is taken from a queue of
 * deactivated objects or instantiated from the Bomb/Mine resource, initialized with an ID and
 * stored by side in one of two dictionaries keyed by UniqueID. RecycleMine and MineRealOnDestroy
 * remove entries again. Incoming network strings are parsed to create remote mines or to replay
 * sweeps and triggers on a mine found by ID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

public class MineManager : MonoBehaviour {
	/// <summary>
	/// Cap on active side A mines, checked by IsPlayerMineFull.
	/// </summary>
	const int MAX_PLAYER_CNT = 10;
	
	Queue<GameObject> mineQueue;
	GameObject mineRef;
	GameObject mineRoot;
	int mineID = 0;
	
	Dictionary<string, Mine> activeMineA;
	Dictionary<string, Mine> activeMineB;
	
	private static MineManager _inst = null;
	
	public static bool Exists
	{
		get { return _inst!=null; }
	}
	
	public static MineManager Inst
	{
		get{
			// Unity's object test treats a destroyed instance as missing; an existing manager is
			// found first, otherwise a new GameObject is made.
			if( !_inst )
			{
				_inst = FindObjectOfType(typeof(MineManager)) as MineManager;
				
				if( !_inst )
				{
					GameObject go = new GameObject("MineManager");
					_inst = go.AddComponent<MineManager> ();
				}
			}
			return _inst;
		}
	}
	
	void Awake()
	{
		this.mineRoot = this.gameObject;
		this.mineQueue = new Queue<GameObject>();
		this.mineRef = Resources.Load( "Bomb/Mine" ) as GameObject;
		
		this.activeMineA = new Dictionary<string, Mine>();
		this.activeMineB = new Dictionary<string, Mine>();
	}
	
	void OnDestroy()
	{
		this.mineRef = null;
		this.mineQueue.Clear();
		this.mineQueue = null;
		this.activeMineA.Clear();
		this.activeMineA = null;
		this.activeMineB.Clear();
		this.activeMineB = null;
		_inst = null;
	}
	
	public int MineID
	{
		// Each read increments first, so the first ID is 1 and no ID repeats within this instance.
		get { ++this.mineID; return this.mineID; }
	}
	
	public int PlayerMineNum()
	{
		return this.activeMineA.Count;
	}
	
	public bool IsPlayerMineFull()
	{
		return this.activeMineA.Count >= MAX_PLAYER_CNT;
	}
	
	Mine _NewMine( Vector3 _pos, Quaternion _rot )
	{
		_pos = DataUtil.GetSuitablePos( _pos );
		Mine mineComp = null;
		// Null entries left by destroyed pooled objects are dropped until a live one is found; an
		// empty queue falls through to Instantiate.
		while( this.mineQueue.Count > 0 )
		{
			GameObject obj = this.mineQueue.Dequeue ();
			if( obj != null )
			{
				obj.transform.position = _pos;
				obj.transform.rotation = _rot;
				obj.SetActive( true );
				
				mineComp = obj.GetComponent<Mine>();
				break;
			}
		}
		if( mineComp == null )
		{
			GameObject obj = GameObject.Instantiate(mineRef, _pos, _rot ) as GameObject;
			mineComp = obj.GetComponent<Mine>();
		}
		
		UnitsAudioHelper.PlayClip("mine", _pos, SoundType.build);
		
		return mineComp;
	}
	
	public Mine CreateMine( Vector3 _pos, Quaternion _rot, bool _isA = true )
	{
		Mine mineComp = _NewMine( _pos, _rot );
		
		mineComp.Init( MineID.ToString(), _isA, Mine.MINE_POWER, "killer" );
		
		RegistMine( mineComp );
		
		// Sent only in online mode and not single player.
		if( GlobalStateKeeper.Instance.IsInState( GameState.IS_ONLINE_MODE ) && !GlobalStateKeeper.Instance.IsInState( GameState.SINGLE_PLAYER ) )
		{
			NetworkManager_F.Instance.SendCreateMine( FormatCreateMessage( _pos, _rot, Mine.MINE_POWER, mineComp.UniqueID ) );
		}
		
		return mineComp;
	}
	
	public void RegistMine( Mine _mine )
	{
		if( _mine.IsA )
		{
			// Assigning through the indexer replaces any mine already stored under the same ID.
			activeMineA[ _mine.UniqueID ] = _mine;
		}
		else
		{
			activeMineB[ _mine.UniqueID ] = _mine;
		}
	}
	
	public void RecycleMine( Mine _mine )
	{
		GameObject obj = _mine.gameObject;
		
		// A mine already queued is not recycled twice.
		if( mineQueue.Contains( obj ) )
		{
			return ;
		}
		
		
		obj.SetActive(false);
		mineQueue.Enqueue( obj );
		// Parked under the manager's object while pooled.
		obj.transform.parent = mineRoot.transform;
		
		if( _mine.IsA )
		{
			activeMineA.Remove( _mine.UniqueID );
		}
		else
		{
			activeMineB.Remove( _mine.UniqueID );
		}
	}
	
	public void MineRealOnDestroy( Mine _mine )
	{
		if( _mine.IsA )
		{
			activeMineA.Remove( _mine.UniqueID );
		}
		else
		{
			activeMineB.Remove( _mine.UniqueID );
		}
	}
	
	private string FormatCreateMessage( Vector3 _pos, Quaternion _rot, int _power, string _uniqueID )
	{
		// Fields are pipe separated with one decimal in invariant culture:
		// x|y|rx|ry|rz|rw|power|id. Example: (12.34, 5) with identity rotation, power 800 and ID 7
		// gives 12.3|5.0|0.0|0.0|0.0|1.0|800|7.
		string ret = _pos.x.ToString("F1", CultureInfo.InvariantCulture) + "|" + _pos.y.ToString("F1", CultureInfo.InvariantCulture) + "|" + _rot.x.ToString("F1", CultureInfo.InvariantCulture) + "|" 
			+ _rot.y.ToString("F1", CultureInfo.InvariantCulture) + "|" + _rot.z.ToString("F1", CultureInfo.InvariantCulture) + "|" + _rot.w.ToString("F1", CultureInfo.InvariantCulture) + "|" 
			+ _power.ToString() + "|" + _uniqueID;
		
		return ret;
	}
	
	private Mine CreateMine_Remote( Vector3 _pos, Quaternion _rot, int _power, string _uniqueID )
	{
		Mine ret = _NewMine( _pos, _rot );
		
		// Mines created from a message always belong to side B here.
		ret.Init( _uniqueID, false, _power, "killer" );
		
		RegistMine( ret );
		
		return ret;
	}
	
	public void GetCreateMineMessage( string _data )
	{
		if( string.IsNullOrEmpty( _data ) )
		{
			return ;
		}
		
		string[] value = _data.Split( new char[]{ '|' } );
		// Fewer than eight fields or any unparsable number drops the message; z is set to 0.
		if( value.Length < 8 )
		{
			return ;
		}
		
		float px, py, rx, ry, rz, rw;
		int power;
		if( !float.TryParse(value[0], NumberStyles.Float, CultureInfo.InvariantCulture, out px) || !float.TryParse(value[1], NumberStyles.Float, CultureInfo.InvariantCulture, out py)
			|| !float.TryParse(value[2], NumberStyles.Float, CultureInfo.InvariantCulture, out rx) || !float.TryParse(value[3], NumberStyles.Float, CultureInfo.InvariantCulture, out ry)
			|| !float.TryParse(value[4], NumberStyles.Float, CultureInfo.InvariantCulture, out rz) || !float.TryParse(value[5], NumberStyles.Float, CultureInfo.InvariantCulture, out rw)
			|| !int.TryParse(value[6], out power) )
		{
			return ;
		}
		
		Vector3 pos = new Vector3( px, py, 0f);
		Quaternion rot = new Quaternion( rx, ry, rz, rw );
		CreateMine_Remote( pos, rot, power, value[7] );
	}
	
	public void SynMineSweep( string _data )
	{
		if( string.IsNullOrEmpty( _data ) )
		{
			return ;
		}
		
		string[] value = _data.Split( new char[]{ '|' } );
		if( value.Length < 2 )
		{
			return ;
		}
		
		// A flag of 1 looks the ID up in activeMineB and anything else in activeMineA; an unknown
		// ID is ignored.
		bool isA = (value[0] == "1");
		string uid = value[1];
		Mine _mine = null;
		
		if( isA )
			activeMineB.TryGetValue(uid, out _mine);
		else
			activeMineA.TryGetValue(uid, out _mine);
		
		if( _mine != null )
		{
			_mine.Remote_MineSweep();
		}
	}
	
	public void SynTriggerMine( string _data )
	{
		if( string.IsNullOrEmpty( _data ) )
		{
			return ;
		}
		
		string[] value = _data.Split( new char[]{ '|' } );
		if( value.Length < 3 )
		{
			return ;
		}
		
		bool isA = (value[0] == "1");
		string uid = value[1];
		string _unitName = value[2];
		
		Mine _mine = null;
		
		if( isA )
			activeMineB.TryGetValue(uid, out _mine);
		else
			activeMineA.TryGetValue(uid, out _mine);
		
		if( _mine!=null)
		{
			_mine.Remote_MineTrigger( _unitName );
		}
	}
	
}
