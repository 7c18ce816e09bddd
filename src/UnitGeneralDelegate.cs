/// <summary>
/// Handler type that receives one BasicUnit and returns nothing.
/// </summary>
public delegate void UnitGeneralDelegate(BasicUnit _unit);
