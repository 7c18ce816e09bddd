/// <summary>
/// Names of game messages sent through Messenger; the message key is the member's name
/// (EGameMessage.TowerDeadEvent.ToString()).
/// </summary>
public enum EGameMessage
{
	// A tower was destroyed: the tower object's name and whether it was on side A.
	TowerDeadEvent,
}
