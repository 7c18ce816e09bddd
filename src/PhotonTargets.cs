using ExitGames.Client.Photon;


/// <summary>
/// The buffered variants differ from All and Others only in also reaching players who join
/// afterwards.
/// </summary>
public enum PhotonTargets
{
	All,			// sends to all (including this one)
	Others,			// sends to "others" (not to self)
	MasterClient, // sends only to master
	AllBuffered,	// sends to all and is buffered for players joining later
	OthersBuffered,	// sends to Others and is buffered for players joining later
}
