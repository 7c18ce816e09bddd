/// <summary>
/// Handler type with no parameters, the same shape as Callback and TestEventHandler.
/// </summary>
public delegate void VoidEventDelegate();
