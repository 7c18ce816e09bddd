/// <summary>
/// The values 0 to 2 are written out, so All keeps the value 2 even if the members are reordered.
/// </summary>
public enum OnSerializeRigidBody
{
	OnlyVelocity = 0,
	OnlyAngularVelocity = 1,
	All = 2,
}
