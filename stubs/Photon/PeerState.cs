// Stand-in for the Photon networking plug-in: the detailed connection states this offline stand-in passes through
public enum PeerState {
	PeerCreated,
	JoinedLobby,
	ConnectedToGameserver,
	Joining,
	Joined,
	Disconnected
}
