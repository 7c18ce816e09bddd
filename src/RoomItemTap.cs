/// <summary>
/// Handler type for a tap on a room item, which is passed that room's RoomInfo.
/// </summary>
public delegate void RoomItemTap(RoomInfo _roomInfo);
