/// <summary>
/// Byte-sized matchmaking choice; FillRoom is 0, so an unset field holds FillRoom.
/// </summary>
public enum MatchmakingMode : byte
{
	FillRoom, 
	SerialMatching, 
	RandomMatching
}
