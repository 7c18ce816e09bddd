/*
 * Tracks which units stand inside speed zones and tells GroupManager when a unit first enters any
 * zone and when it has left all of them. Each zone keeps its own set of units, and the static set
 * holds every unit counted as inside at least one zone, so overlapping zones send one enter and
 * one exit per unit. Trigger callbacks and the unit-destroy event feed the same add and remove
 * path.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectSpeedArea : MonoBehaviour {

	/// <summary>
	/// Shared by every zone; ClearRecord empties only this set, not each zone's own set.
	/// </summary>
	private static HashSet<BasicUnit> unitsInSpeedArea = new HashSet<BasicUnit>();

	private HashSet<BasicUnit> exsitUnit = new HashSet<BasicUnit>();

	public static void ClearRecord ()
	{
		unitsInSpeedArea.Clear ();
	}

	public static bool IsInArea (BasicUnit _unit)
	{
		return unitsInSpeedArea.Contains (_unit);
	}

	void Awake ()
	{
		BoxCollider collider = GetComponent <BoxCollider> ();
		if (collider != null) {
			// Made a trigger so that the OnTrigger callbacks below fire.
			collider.isTrigger = true;
		}	
	 
		this.gameObject.layer = LayerManager.Ground_Layer;

		UnitManager2D.UnitDestroyEvent += OnUnitDestroy;
	}

	void OnDestroy ()
	{
		UnitManager2D.UnitDestroyEvent -= OnUnitDestroy;
	}

	void UnitEnter (BasicUnit _unit)
	{
		if (_unit.Category == ArmyCategory.ARMOR) { //兵塔不响应
			return;
		}

		// A unit already inside another zone is recorded here without a new enter, so overlapping
		// zones never send a second enter for it.
		if (exsitUnit.Add (_unit) && unitsInSpeedArea.Add (_unit)) {
			GroupManager.Instance.GroupEnterSpeedArea (_unit);
		}
	}

	private static bool InAnyArea (BasicUnit _unit)
	{
		// Example: a unit in zones A and B leaves A; A's set no longer holds it but B's still
		// does, so no exit is sent until it also leaves B.
		foreach (EffectSpeedArea area in FindObjectsOfType<EffectSpeedArea> ()) {
			if (area.exsitUnit.Contains (_unit)) {
				return true;
			}
		}
		return false;
	}

	void UnitExit (BasicUnit _unit)
	{
		if (exsitUnit.Remove (_unit) && !InAnyArea (_unit)) {
			GroupManager.Instance.GroupExitSpeedArea (_unit);
			unitsInSpeedArea.Remove (_unit);
		}
	}

	void OnTriggerEnter (Collider other)
	{
		BasicUnit _unit = other.GetComponent  <BasicUnit> ();
		// Units that are not yet ready are ignored on entry, but exit has no such check.
		if (_unit != null && _unit.IsReady) {
			UnitEnter (_unit);
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		BasicUnit _unit = other.GetComponent  <BasicUnit> ();
		if (_unit != null) {
			UnitExit (_unit);
		}
	}

	void OnUnitDestroy (BasicUnit _unit)
	{
		if (exsitUnit.Remove (_unit) && !InAnyArea (_unit)) {
			GroupManager.Instance.GroupExitSpeedArea (_unit);
			unitsInSpeedArea.Remove (_unit);
		}
	}
}
