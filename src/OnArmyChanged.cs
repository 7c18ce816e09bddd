/// <summary>
/// Handler type for army changes, which receives the affected army's code as a string.
/// </summary>
public delegate void OnArmyChanged(string armyCode);
