/// <summary>
/// Values are implied by position, so new members go at the end to keep older values the same.
/// </summary>
public enum OnSerializeTransform
{
	OnlyPosition,																							// backwards compatibility of these enum values!
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All,
}
