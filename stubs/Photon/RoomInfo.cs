// Stand-in for the Photon networking plug-in: rooms as the lobby lists them and as the player in them sees them (offline; rooms are local)
using ExitGames.Client.Photon;

public class RoomInfo {
	protected bool isOpen = true;
	readonly Hashtable properties = new Hashtable();

	public RoomInfo(string name, bool open, bool visible, int maxPlayers, Hashtable customProperties) {
		this.name = name;
		isOpen = open;
		this.visible = visible;
		this.maxPlayers = maxPlayers;
		Merge(properties, customProperties);
	}

	public string name { get; private set; }

	public bool open { get { return isOpen; } }

	public bool visible { get; protected set; }

	// 0 means no limit.
	public int maxPlayers { get; private set; }

	public int playerCount { get; internal set; }

	public Hashtable customProperties { get { return properties; } }

	// Adds or replaces the given keys; a null value removes its key.
	internal static void Merge(Hashtable target, Hashtable props) {
		if (props == null || props == target)
			return;
		foreach (object key in props.Keys) {
			if (props[key] == null)
				target.Remove(key);
			else
				target[key] = props[key];
		}
	}
}

public class Room : RoomInfo {
	public Room(string name, bool open, bool visible, int maxPlayers, Hashtable customProperties)
		: base(name, open, visible, maxPlayers, customProperties) {
	}

	public new bool open {
		get { return isOpen; }
		set { isOpen = value; }
	}

	public new bool visible {
		get { return base.visible; }
		set { base.visible = value; }
	}

	public void SetCustomProperties(Hashtable propertiesToSet) {
		Merge(customProperties, propertiesToSet);
	}
}
