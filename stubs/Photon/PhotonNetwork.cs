// Stand-in for the Photon networking plug-in: the static entry point (offline; connecting is instant, rooms are local, nobody else joins)
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork {
	static PeerState state = PeerState.PeerCreated;
	static Room currentRoom;
	static readonly List<Room> rooms = new List<Room>();
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
	static readonly Queue<Action> pending = new Queue<Action>();
	static PhotonHandler handler;

	// While false, answers and callbacks wait (the scripts stop it during a scene load).
	public static bool isMessageQueueRunning { get; set; } = true;

	public static PhotonLogLevel logLevel { get; set; }

	public static int sendRate { get; set; } = 20;

	public static int sendRateOnSerialize { get; set; } = 10;

	// The plug-in's own offline mode is never switched on; this stand-in plays a connected client instead.
	public static bool offlineMode { get { return false; } }

	public static bool connected { get { return state != PeerState.PeerCreated && state != PeerState.Disconnected; } }

	public static ConnectionState connectionState { get { return connected ? ConnectionState.Connected : ConnectionState.Disconnected; } }

	public static PeerState connectionStateDetailed { get { return state; } }

	public static Room room { get { return currentRoom; } }

	public static PhotonPlayer player { get { return localPlayer; } }

	public static PhotonPlayer[] playerList { get { return new PhotonPlayer[] { localPlayer }; } }

	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }

	public static bool isMasterClient { get { return localPlayer.isMasterClient; } }

	public static string playerName {
		get { return localPlayer.name; }
		set { localPlayer.name = value; }
	}

	public static double time { get { return Time.time; } }

	// For the start and tests: back to a fresh, unconnected client (e.g. after EngineHost.Reset).
	public static void Reset() {
		state = PeerState.PeerCreated;
		currentRoom = null;
		rooms.Clear();
		pending.Clear();
		handler = null;
		localPlayer.ID = -1;
		localPlayer.name = string.Empty;
		localPlayer.customProperties.Clear();
		isMessageQueueRunning = true;
		PhotonView.lastViewID = 0;
	}

	public static int GetPing() {
		return 0;
	}

	public static void SendOutgoingCommands() {
	}

	// Connects and enters the lobby at once; the callbacks follow on the next frame.
	public static void ConnectUsingSettings(string gameVersion) {
		if (connected) {
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return;
		}
		state = PeerState.JoinedLobby;
		Post("OnConnectedToPhoton");
		Post("OnJoinedLobby");
		Post("OnReceivedRoomListUpdate");
	}

	public static void Disconnect() {
		if (!connected)
			return;
		rooms.Clear();
		currentRoom = null;
		localPlayer.ID = -1;
		state = PeerState.Disconnected;
		Post("OnDisconnectedFromPhoton");
	}

	// Only rooms this process made exist; a room goes away when its last player leaves.
	public static RoomInfo[] GetRoomList() {
		return rooms.FindAll(r => r.open && r.visible).ToArray();
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby) {
		if (!InLobby("CreateRoom"))
			return;
		if (string.IsNullOrEmpty(roomName))
			roomName = Guid.NewGuid().ToString();
		if (rooms.Exists(r => r.name == roomName)) {
			Post("OnPhotonCreateRoomFailed");
			return;
		}
		Join(new Room(roomName, isOpen, isVisible, maxPlayers, customRoomProperties), true);
	}

	public static void JoinRoom(string roomName) {
		if (!InLobby("JoinRoom"))
			return;
		Room found = rooms.Find(r => r.name == roomName && CanJoin(r));
		if (found == null)
			Post("OnPhotonJoinRoomFailed");
		else
			Join(found, false);
	}

	public static void JoinRandomRoom() {
		if (!InLobby("JoinRandomRoom"))
			return;
		Room found = rooms.Find(r => r.visible && CanJoin(r));
		if (found == null)
			Post("OnPhotonRandomJoinFailed");
		else
			Join(found, false);
	}

	// Back to the lobby at once; OnLeftRoom and the lobby callbacks follow on the next frame.
	public static void LeaveRoom() {
		if (currentRoom == null) {
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return;
		}
		currentRoom.playerCount--;
		if (currentRoom.playerCount <= 0)
			rooms.Remove(currentRoom);
		currentRoom = null;
		localPlayer.ID = -1;
		state = PeerState.JoinedLobby;
		Post("OnLeftRoom");
		Post("OnJoinedLobby");
		Post("OnReceivedRoomListUpdate");
	}

	// Only the local player is ever in a room, so there is nobody to kick.
	public static void CloseConnection(PhotonPlayer kickPlayer) {
		if (kickPlayer == localPlayer)
			Debug.LogError("CloseConnection: You can't close your own connection.");
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
		if (currentRoom == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) {
			Debug.LogError("PhotonNetwork.Instantiate() can not instantiate a prefab named " + prefabName + ": Resources.Load() found none.");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>())
			view.viewID = PhotonView.NewViewID();
		return go;
	}

	static bool InLobby(string operation) {
		if (state == PeerState.JoinedLobby)
			return true;
		Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Current state: " + state);
		return false;
	}

	static bool CanJoin(Room r) {
		return r.open && (r.maxPlayers <= 0 || r.playerCount < r.maxPlayers);
	}

	// Enters the room on the next frame, unless the client disconnected or left meanwhile.
	static void Join(Room target, bool created) {
		state = PeerState.Joining;
		pending.Enqueue(() => {
			if (state != PeerState.Joining)
				return;
			if (created)
				rooms.Add(target);
			target.playerCount++;
			currentRoom = target;
			localPlayer.ID = target.playerCount;
			state = PeerState.Joined;
			if (created)
				Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		EnsureHandler();
	}

	static void Post(string callback) {
		pending.Enqueue(() => Send(callback));
		EnsureHandler();
	}

	static void EnsureHandler() {
		if (handler != null)
			return;
		GameObject go = new GameObject("PhotonMono");
		UnityEngine.Object.DontDestroyOnLoad(go);
		handler = go.AddComponent<PhotonHandler>();
	}

	// Runs what was queued before this frame; called each frame by the hidden handler.
	internal static void DispatchPending() {
		for (int n = pending.Count; n > 0 && isMessageQueueRunning; n--)
			pending.Dequeue()();
	}

	// Calls a Photon callback by name on every object that has a behaviour, once per object.
	static void Send(string callback) {
		HashSet<GameObject> reached = new HashSet<GameObject>();
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour))) {
			UnityEngine.MonoBehaviour behaviour = found as UnityEngine.MonoBehaviour;
			if (behaviour != null && reached.Add(behaviour.gameObject))
				behaviour.gameObject.SendMessage(callback, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
