/*
 * A pooled land mine that reacts, once Init activates it, to opposing units touching its trigger
 * collider. A unit facing the mine whose TriggerMine returns above 0 sweeps it from within 120
 * units; otherwise a unit inside the detection box takes full damage and nearby enemies take
 * splash before the explosion. Update checks once a second for enemies within 100 units, switching
 * to a fast red animation and a warning sound at most every two seconds. Events caused by IsOA
 * units are sent over the network, Remote_ methods replay them, and every removal goes through
 * InternalDestroy back to MineManager.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class Mine : MonoBehaviour
{
	public const int MINE_POWER = 800;
	public const int EXPLO_RANGE = 120;
	
	/// <summary>
	/// 活动范围，同间距离
	/// </summary>
	public const int DETECT_RANGE_SQR = 1600;	//	40 * 40
	public const int DETECT_RANGE = 40;
	
	private const float detectInterval = 1f;
	/// <summary>
	/// Sprite frame rates: 1 with no enemy near, 8 in danger; curFPS equal to dangerFPS also gates
	/// the warning sound.
	/// </summary>
	private const float normalFPS = 1f;
	private const float dangerFPS = 8f;
	private const float nearRange = 100f;
	
	private const float warningInterval = 2f;
	
	private bool isA = false;

	private PackedSprite _sprite;
	private Transform _transform;

	private float lastDetectTime = 0f;
	private float lastWarningTime = 0f;
	private int power = MINE_POWER;
	private string uniqueID = null;
	/// <summary>
	/// False until Init and again after InternalDestroy; all detection and trigger handling is
	/// skipped while false.
	/// </summary>
	private bool isActive = false;

	private string owner = "killer";
	
	private float curFPS = normalFPS;
	
	public bool IsA
	{
		get { return this.isA; }
	}
	
	public string UniqueID
	{
		get { return this.uniqueID; }
	}
	
	void Awake()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		if( col != null )
		{
			// Forces the collider to act as a trigger so units pass through and raise the
			// OnTrigger callbacks.
			col.isTrigger = true;
		}
		
		this.gameObject.layer = LayerManager.Ground_Layer;
		
		this._sprite = this.gameObject.GetComponent<PackedSprite>();
		this._transform = this.transform;
	}
	
	void Update()
	{
		if( isActive )
		{
			if( Time.time - lastDetectTime > detectInterval )
			{
				DetectedEnemy();
				lastDetectTime = Time.time;
				
				// The sound is checked only on detection ticks and only in danger mode, so it
				// plays at most once per two seconds.
				if( Time.time - lastWarningTime > warningInterval && curFPS == dangerFPS )
				{
					lastWarningTime = Time.time;
					
					UnitsAudioHelper.PlayClip("mine", base.transform.position, SoundType.fire);
				}
			}
		}
	}
	
	void OnDestroy()
	{
		if( MineManager.Exists )
		{
			MineManager.Inst.MineRealOnDestroy( this );
		}
	}
	
	public void Init( string _ID, bool _isA, int _power, string _owner )
	{
		this.uniqueID = _ID;
		this.isA = _isA;
		this.power = _power;
		this.owner = _owner;
		
		// {{ init variables.
		this.curFPS = normalFPS;
		// }}
		
		if( _isA )
		{
			this._sprite.PlayAnim("green");
		}
		else
		{
			this._sprite.PlayAnim("red");
		}
		this._sprite.SetFramerate( this.curFPS );
		
		// Resetting both timers makes the first detection come a second after Init.
		lastDetectTime = Time.time;
		lastWarningTime = Time.time;
		isActive = true;
		
		// The GameObject is renamed to the mine's ID.
		this.name = uniqueID;
	}
	
	private void Clearance()
	{
		InternalDestroy();
	}
	
	private void DetectedEnemy()
	{
		// Scans the opposing side's list; the first enemy within 100 units in XY ends the scan.
		List<BasicUnit> BA = isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;
		BasicUnit unit = null;
		Vector3 dis = Vector3.zero;
		bool IsEnemyInRange = false;
		
		for( int i=0; i<BA.Count; i++ )
		{
			unit = BA[i];
			if( unit != null )
			{
				dis = this._transform.position - unit.transform.position;
				dis.z = 0f;
				if( dis.sqrMagnitude < nearRange*nearRange)
				{
					IsEnemyInRange = true;
					break;
				}
			}
		}
		
		if( IsEnemyInRange )
		{
			/// change animation;
			if( this.curFPS == normalFPS )
			{
				this.curFPS = dangerFPS;
				this._sprite.PlayAnim( "red" );
				this._sprite.SetFramerate( this.curFPS );
			}
		}
		else
		{
			if( this.curFPS == dangerFPS )
			{
				this.curFPS = normalFPS;
				if( isA )
				{
					this._sprite.PlayAnim( "green" );
				}
				else
				{
					this._sprite.PlayAnim( "red" );
				}
				this._sprite.SetFramerate( this.curFPS );
			}
		}
		
	}
	
	private void UnitEnter( BasicUnit _unit )
	{
		// Own-side units and IsONA units are ignored.
		if( _unit.IsA == this.isA )
		{
			return ;
		}
		
		if (_unit.IsONA) return;
		
		bool b1 = false;
		// True when the unit faces the mine. Example: mine x 50, unit x 20 facing RIGHT gives x 30
		// > 0, so true.
		float x = this._transform.position.x - _unit.transform.position.x;
		b1 = (( x > 0 && _unit.FaceDirection == UnitDirection.RIGHT ) 
			|| ( x < 0 && _unit.FaceDirection == UnitDirection.LEFT ));
		
		// A facing unit whose TriggerMine returns above 0 sweeps the mine without damage, but only
		// within 120 units (14400 squared); beyond that nothing happens.
		if ( b1 && _unit.TriggerMine() > 0)
		{
			Vector3 p1 = _unit.transform.position;
		    p1.z = 0f;
		    Vector3 p2 = base.transform.position;
			p2.z = 0f;
			if (Vector3.SqrMagnitude(p1 - p2) > 14400f) return;
			if( _unit.IsOA ) {
				NetworkManager_F.Instance.SendMineSweep( this );
				AchievementMgr.Inst.AddAchievementCount("amine", 1);
			}
			
			InternalDestroy();
		}
		else
		{
			// Otherwise the unit must be within 40 in x and 24 in y to set the mine off.
			Vector3 p = _unit.transform.position;
			p.z = 0f;
			Vector3 center = base.transform.position;
			center.z = 0f;
			
			if(Mathf.Abs( p.x - center.x ) > DETECT_RANGE || Mathf.Abs( p.y - center.y ) > DETECT_RANGE*0.6f )
			{
				return ;
			}
			
			if( _unit.IsOA )
			{
				NetworkManager_F.Instance.SendTriggerMine( this, _unit.gameObject.name );
			}
			
			MakeHurt( _unit );
			MineExplode();
		}
	}
	
	private void UnitExit( BasicUnit _unit )
	{
	}
	
	void OnTriggerEnter( Collider other )
	{
		if( isActive )
		{
			BasicUnit unit = other.GetComponent<BasicUnit>();
			if( unit != null )
			{
				UnitEnter( unit );
			}
		}
	}
	
	void OnTriggerStay( Collider other )
	{
		// Repeats the enter check every frame, so a unit already inside that later meets the range
		// or facing rules still reacts.
		if( isActive )
		{
			BasicUnit unit = other.GetComponent<BasicUnit>();
			if( unit != null )
			{
				UnitEnter( unit );
			}
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		if( isActive )
		{
			BasicUnit unit = other.GetComponent<BasicUnit>();
			if( unit != null )
			{
				UnitExit( unit );
			}
		}
	}
	
	void InternalDestroy()
	{
		// The guard makes repeat calls harmless; a mine is recycled at most once per activation.
		if( !isActive ) return ;
		isActive = false;
		
		MineManager.Inst.RecycleMine( this );
	}
	
	private void MakeHurt( BasicUnit triggerUnit)
	{
		if( triggerUnit != null )
		{
			triggerUnit.BeAttack( (float)power, owner );
		}
		
		// make other enemy near center hurt.
		List<BasicUnit> BA = isA ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;
		
		// init data	
		heartList.Clear();
		critHeartList.Clear();
		
		Vector3 dis;
		// Splash has two zones: within 48 units (0.16 of 120 squared) takes full power, else a box
		// within 120 in x and 72 in y takes 30 percent. Example: power 800 gives 800 and 240. The
		// triggering unit is skipped, having been hit above.
		float scope = (float) (EXPLO_RANGE*EXPLO_RANGE);
		float crit_scope = scope * 0.16f;
		float sqrt_scope = Mathf.Sqrt(scope);
		int count = BA.Count;
		
		Vector3 p;
		for (int i = 0; i < count; i ++) {
			BasicUnit unit = BA[i];
            if (unit == null || unit == triggerUnit) continue;
			
			p = unit.transform.position;
		    dis = unit.transform.position - _transform.position;
		    dis.z = 0f;
		    if (dis.sqrMagnitude < crit_scope) {
				critHeartList.Add(unit);
		    } else if (Mathf.Abs(p.x - base.transform.position.x) < sqrt_scope) {
				if ((Mathf.Abs(p.y - base.transform.position.y) < sqrt_scope * 0.6f)) {
					heartList.Add(unit);
				}
			}
        }
		
        for (int i = 0; i < critHeartList.Count; i ++) {
			if (critHeartList[i] != null) critHeartList[i].BeAttack((float) power, owner);
		}
        for (int j = 0; j < heartList.Count; j ++) {
			if (heartList[j] != null) heartList[j].BeAttack(power * 0.3f, owner);
		}
	}
	private void MineExplode()
	{
		UnitsAudioHelper.PlayClip("mine", 
			base.transform.position, SoundType.bomb);
		ExplosionManager.instance.MakeExpEffect(ExplosionType.BZB, 
			base.transform.position + Vector3.back, base.transform.rotation);
		InternalDestroy();
	}

	public void Remote_MineSweep()
	{
		InternalDestroy();
	}
	
	public void Remote_MineTrigger( string _triggerUnit )
	{
		// Looks the unit up by name in the opposing pool; if it is not found, splash still applies
		// and the mine still explodes.
		BasicUnit triggerUnit = null;
		if( isA )
			UnitManager2D.Instance.ObjectPoolB.TryGetValue( _triggerUnit, out triggerUnit );
		else
			UnitManager2D.Instance.ObjectPoolA.TryGetValue( _triggerUnit, out triggerUnit );
		
		if( triggerUnit != null )
		{
			triggerUnit.TriggerMine();
		}
		
		MakeHurt( triggerUnit );
		MineExplode();
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere( this.transform.position, 48 );
		
		Gizmos.DrawWireCube(this.transform.position, new UnityEngine.Vector3(240, 144, 1f));		// warning area
		
		Gizmos.DrawWireCube(this.transform.position, new UnityEngine.Vector3(80, 48, 1f));		// detection area
	}
	/// <summary>
	/// Reusable buffers cleared on each MakeHurt call; targets are collected first and damaged
	/// after the scan.
	/// </summary>
	private List<BasicUnit> heartList = new List<BasicUnit>();
    private List<BasicUnit> critHeartList = new List<BasicUnit>();
}
