/*
 * A trigger heals living soldiers while they stay inside its collider. It keeps a list so that it
 * can stop healing them when it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Doctor : MonoBehaviour {
	List<GeneralUnit> healingLists = new List<GeneralUnit>();
	void OnTriggerEnter (Collider other)
	{
		GeneralUnit gu = other.GetComponent<GeneralUnit> ();
		// Only soldiers that are not dying start healing. Units that leave stop healing whatever
		// their state.
		if (gu != null && gu.Category == ArmyCategory.SOLDIERS && gu.CurState!=UnitState.Die) {
			gu.InHeal (0);
			healingLists.Add (gu);
		}
	}

	void OnTriggerExit (Collider other)
	{
		GeneralUnit gu = other.GetComponent<GeneralUnit> ();
		if (gu != null && gu.Category == ArmyCategory.SOLDIERS) {
			gu.OutHeal ();
			healingLists.Remove (gu);
		}
	}

	/// <summary>
	/// Units still inside when the healer disappears would otherwise never receive OutHeal.
	/// </summary>
	void OnDestroy ()
	{
		foreach (GeneralUnit gu in healingLists) {
			// Entries can be destroyed objects, so each one is checked before use.
			if(gu!=null)
				gu.OutHeal ();
		}
		healingLists.Clear ();
		healingLists = null;
	}
}
