/*
 * A rifleman gets a MedicComponent after initializing and notifies it on death, if it exists.
 */
using UnityEngine;

public class MedicMan : RifleMan
{
    MedicComponent mc;
    protected override void InitCompleted ()
	{
		base.InitCompleted ();
		if (mc == null)
			mc = gameObject.AddComponent<MedicComponent> ();
		mc.Init (this);
	}

    public override void StartDie()
    {
        // The null check allows death before InitCompleted has added the component.
        if(mc!=null)
            mc.OnUnitDie();
        base.StartDie();
    }
}
