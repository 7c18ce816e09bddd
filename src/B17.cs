/*
 * A B17 bomber deactivates its movement component when recycled, and on equip it reuses or adds an
 * MC_Aircraft and starts it toward targetPoint.
 */
using UnityEngine;

public class B17 : BomberAircraft
{
    public override void Regression ()
    {
        base.Regression ();
        if (moveComponent != null)
            moveComponent.Inactivate ();
    }

    protected override void EquipMoveComponent()
    {
        moveComponent = GetComponent<MC_Aircraft>();
        if (moveComponent == null)
            moveComponent = gameObject.AddComponent<MC_Aircraft>();
		// The call passes no extra argument, unlike the B25 (800) and the B29 (100).
		moveComponent.StartMove(targetPoint, curMoveDirection,this);
	}
}
