/*
 * A rifleman gets an AttackGainComponet once it has finished initializing, and notifies that
 * component when it dies.
 */
using UnityEngine;

public class Commander : RifleMan
{
    AttackGainComponet ac;
    protected override void InitCompleted ()
	{
		base.InitCompleted ();
		if (ac == null)
			ac = gameObject.AddComponent<AttackGainComponet> ();
		ac.Init (this);
	}

	public override void StartDie ()
	{
        // This assumes InitCompleted has already run, because ac is only assigned there.
        ac.OnUnitDie();
		base.StartDie ();
	}
}
