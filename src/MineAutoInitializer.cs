/*
 * Activates a mine placed directly in the scene: one frame after Start it snaps the position,
 * initializes the Mine with a fresh ID and default power, registers it with MineManager and then
 * removes this component.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Mine))]
public class MineAutoInitializer : MonoBehaviour {
	
	public bool isA = false;
	private Mine _mine = null;
	
	void Start () {
		StartCoroutine( _AutoInit() );
	
	}
	
	IEnumerator _AutoInit()
	{
		yield return null;
		
		this.transform.position = DataUtil.GetSuitablePos( this.transform.position );
		
		_mine = this.GetComponent<Mine>();
		_mine.Init( MineManager.Inst.MineID.ToString(), isA, Mine.MINE_POWER, "killer" );
		MineManager.Inst.RegistMine( _mine );
		
		GameObject.Destroy( this );
	}
}
