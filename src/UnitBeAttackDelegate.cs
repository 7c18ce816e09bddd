/// <summary>
/// Handler for a unit being attacked, given the attacker's info and the unit that was hit.
/// </summary>
public delegate void UnitBeAttackDelegate(AttackerInfo2D attackerInfo, BasicUnit sufferer);
