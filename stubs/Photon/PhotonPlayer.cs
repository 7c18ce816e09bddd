// Stand-in for the Photon networking plug-in: a player; only the local one exists (offline; nobody else joins)
using ExitGames.Client.Photon;

public class PhotonPlayer {
	readonly Hashtable properties = new Hashtable();

	public PhotonPlayer(int id, string name) {
		ID = id;
		this.name = name;
	}

	// -1 outside a room, the actor number inside one.
	public int ID { get; internal set; }

	public string name { get; set; }

	public Hashtable customProperties { get { return properties; } }

	// The local player is master of any room it is in, as nobody else is there.
	public bool isMasterClient { get { return this == PhotonNetwork.player && PhotonNetwork.room != null; } }

	public void SetCustomProperties(Hashtable propertiesToSet) {
		RoomInfo.Merge(properties, propertiesToSet);
	}

	public override string ToString() {
		return "#" + ID.ToString("00") + " '" + name + "'";
	}
}
