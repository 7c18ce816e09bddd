/*
 * A B29 uses the three-bomb spread pattern, deactivates its movement component when recycled, and
 * flies with MC_Aircraft, passing 100 to StartMove.
 */
using UnityEngine;

public class B29 : BomberAircraftThree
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
		moveComponent.StartMove(targetPoint, curMoveDirection,this,100);
	}
}
