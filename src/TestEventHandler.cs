/// <summary>
/// Handler type with no parameters and no return value, used by the Started event in Interface1.
/// </summary>
public delegate void TestEventHandler();
