/*
 * Runs the two-player matchmaking flow over Photon. It connects, creates or joins a room,
 * publishes the local player as JSON in its custom properties, tracks one opponent and loads the
 * battle scene. The local player is a lazily built VirtualPlayer. The opponent slot is filled
 * either from another peer's custom properties or with a generated robot. After a room is created,
 * a countdown coroutine waits for a peer and substitutes a robot (entering the ROBOT state) if
 * none arrives. Ready changes are broadcast through Remote_Ready so every client runs
 * RefreshOtherPlayer, where the master client starts the game once both sides are ready.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Manager for the NetworkPlayer and RoomProperty; 
/// Just only exits once
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class PhotonNetworkRoomManager : Photon.MonoBehaviour
{
	#region SINGLETON PATTERN

	/// <summary>
	/// Cached singleton; OnDestroy resets it to null so the next access searches the scene again.
	/// </summary>
	static private PhotonNetworkRoomManager _instance = null;

	/// <summary>
	/// Instance of the Photon Network Room
	/// </summary>
	static public PhotonNetworkRoomManager inst
	{
		get
		{
			if (_instance == null)
			{
				// On a cache miss the scene is searched; if nothing is found a message is logged
				// and null is returned, so callers receive null rather than an exception.
				_instance = FindObjectOfType(typeof(PhotonNetworkRoomManager)) as PhotonNetworkRoomManager;
				if (_instance == null)
				{
					Debug.Log ("Could not locate a PhotonNetworkRoomManager object. You have to have exactly one PhotonNetworkRoomManager in the scene.");
				}
			}
			return _instance;
		}
	}
	#endregion region

	#region VARIABLE

	/// <summary>
	/// Set true only by TimingSur when it fills the opponent slot with a robot; while true,
	/// RefreshOtherPlayer keeps the robot instead of rescanning players and OnPhotonPlayerConnected
	/// drops newcomers.
	/// </summary>
	[SerializeField]
	private bool
		robotRoom;

	//Room's state property
	private string roomName = "RTT3DRoom";

	public int playerMaxNum = 2;

	/// <summary>
	/// Reused across CreateRoom calls, so keys written by an earlier call keep their values unless
	/// overwritten.
	/// </summary>
	private ExitGames.Client.Photon.Hashtable roomProperty = new ExitGames.Client.Photon.Hashtable ();

	/// <summary>
	/// Passed to CreateRoom as the property names shown in the lobby; each one matches a key
	/// CreateRoom writes into roomProperty.
	/// </summary>
	private string[] listToLobby = new string[]{
		"RoomStatus",
		"PlayerCurID",
		"OwnerName",
		"OwnerLevel",
		"OwnerCountry"
	};

	private VirtualPlayer selfVirtualPlayer { get; set; }

	private VirtualPlayer otherPlayer { get; set; }

	private bool isReady;

	#endregion

	#region INTERFACE

	/// <summary>
	/// Built from Player.Instance on first read, including exported tech system and a random map;
	/// later reads return the same object, which RefreshSelfInfo updates in place.
	/// </summary>
	public VirtualPlayer Myself {
		get{ 
			if (selfVirtualPlayer == null) {
				selfVirtualPlayer = new VirtualPlayer (Player.Instance);
				selfVirtualPlayer.TechSys = TechnologyManager.Instance.ExportTechSystem ();
				selfVirtualPlayer.GenerateRandomMap ();
			}
			return selfVirtualPlayer; 
		}
	}

	public VirtualPlayer OtherPlayer{ 
		set{ otherPlayer = value; }
		get{ return otherPlayer;} 
	}

	public string RoomName{
		set{ roomName = value; }
		get{ return roomName;}
	}
	
	#endregion
	
	#region MAIN
	void Awake ()
	{
		// Keeps the manager alive across scene loads, so Photon callbacks still reach it after
		// StartGame loads the battle level.
		GameObject.DontDestroyOnLoad (this);
	}

	void Start ()
	{
	}

	void OnDestroy ()
	{
		_instance = null;
	}

	#endregion

	#region Photon Logic

	public void ConnectToPhoton ()
	{
		Debug.Log ("Connect to Photon");
		PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
		PhotonNetwork.ConnectUsingSettings ("22.0");
		PhotonNetwork.playerName = Myself.PlayerName;
	}

	/// <summary>
	/// Refreshes self info, stamps the ID, then stores Myself as JSON under "VirtualPlayer" in the
	/// local player's custom properties, the key RefreshOtherPlayer reads on every client.
	/// </summary>
	private void SetPlayerCustomProperties (int ID)
	{
		RefreshSelfInfo ();
		Myself.setID (ID.ToString ());

		ExitGames.Client.Photon.Hashtable pro = PhotonNetwork.player.customProperties;
		if (pro.ContainsKey ("VirtualPlayer")) {
			pro ["VirtualPlayer"] = Myself.ToString ();
		} else {
			pro.Add ("VirtualPlayer", Myself.ToString ());
		}
		PhotonNetwork.player.SetCustomProperties (pro);
	}

	private void RefreshSelfInfo ()
	{
		if (Player.Instance != null) {
			Myself.PlayerName = Player.Instance.playerName;
			Myself.Level = Player.Instance.Level;
			Myself.Country = Player.Instance.Country;
			Myself.RankCredit = Player.Instance.RankCredit;
		}
		Myself.TechSys = TechnologyManager.Instance.ExportTechSystem ();
		Myself.GenerateRandomMap ();
	}

	/// <summary>
	/// PlayerCurID is only added when missing, so a counter left from an earlier call persists; the
	/// owner fields are overwritten from Player.Instance each time.
	/// </summary>
	public void CreateRoom ()
	{
		robotRoom = false;
		if (roomProperty.ContainsKey ("RoomStatus")) {
			roomProperty ["RoomStatus"] = RoomStatus.Wait;
		} else {
			roomProperty.Add ("RoomStatus", RoomStatus.Wait);
		}

		if (!roomProperty.ContainsKey ("PlayerCurID")) {
			roomProperty.Add ("PlayerCurID", "0");
		}

		if (roomProperty.ContainsKey ("OwnerName")) {
			roomProperty ["OwnerName"] = Player.Instance.playerName;
		} else {
			roomProperty.Add ("OwnerName", Player.Instance.playerName);
		}

		if (roomProperty.ContainsKey ("OwnerLevel")) {
			roomProperty ["OwnerLevel"] = Player.Instance.Level.ToString ();
		} else {
			roomProperty.Add ("OwnerLevel", Player.Instance.Level.ToString ());
		}

		if (roomProperty.ContainsKey ("OwnerCountry")) {
			roomProperty ["OwnerCountry"] = Player.Instance.Country;
		} else {
			roomProperty.Add ("OwnerCountry", Player.Instance.Country);
		}

		Myself.TechSys = TechnologyManager.Instance.ExportTechSystem ();

		// Unity's int Range excludes the maximum, so names run from "RTT2D_Room1" to
		// "RTT2D_Room999998".
		roomName = "RTT2D_Room" + UnityEngine.Random.Range (1, 999999);

		// Room name and properties are already updated, but no room is created while joining,
		// joined, on a game server or already inside a room.
		if (PhotonNetwork.connectionStateDetailed == PeerState.Joining || PhotonNetwork.connectionStateDetailed == PeerState.Joined || PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToGameserver)
			return;

		if (PhotonNetwork.room != null)
			return;

		PhotonNetwork.CreateRoom (roomName, true, true, playerMaxNum, roomProperty, listToLobby);
		OutUIMgr.Instance.GoToConnectingPanel (false);	
	}

	public void JoinRoom (RoomInfo room)
	{
		Debug.Log ("Join Room");
		JoinRoom (room.name);
	}

	/// <summary>
	/// Same guards as CreateRoom, plus an empty name is ignored; the RoomInfo overload forwards
	/// here by name.
	/// </summary>
	public void JoinRoom (string roomName)
	{
		Debug.Log ("Join Room");
		if (PhotonNetwork.connectionStateDetailed == PeerState.Joining || PhotonNetwork.connectionStateDetailed == PeerState.Joined || PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToGameserver)
			return;
		
		if (PhotonNetwork.room != null)
			return;

		if (roomName == string.Empty)
			return;

		PhotonNetwork.JoinRoom (roomName);
		OutUIMgr.Instance.GoToConnectingPanel (false);
	}

	public void JoinRandRoom ()
	{
		Debug.Log ("Join Rand Room");
		PhotonNetwork.JoinRandomRoom ();
	}

	/// <summary>
	/// Stops the countdown first so no robot can be substituted after leaving, and sends the RPC
	/// before PhotonNetwork.LeaveRoom so peers are told while this client is still in the room.
	/// </summary>
	public void LeaveRoom ()
	{
		StopAllCoroutines ();
		
		photonView.RPC ("Remote_LeftRoom", PhotonTargets.Others, "I'm leaving ......");
		otherPlayer = null;
		robotRoom = false;
		PhotonNetwork.LeaveRoom ();
	}

	/// <summary>
	/// Does nothing outside a room. Closing the room blocks further joins; this side prepares the
	/// battle with true while peers receive Remote_StartGame and pass false. A robot match has no
	/// peer to notify.
	/// </summary>
	public void StartGame (string levelName)
	{
		if (PhotonNetwork.room != null) {
			PhotonNetwork.room.open = false;
			StopAllCoroutines ();

			BattleManager.Inst.PrepareNetBattle (GameController.NetworkMode.Photon, true);

			bool isRobot = GlobalStateKeeper.Instance.IsInState (GameState.ROBOT);

			if (!isRobot)
				photonView.RPC ("Remote_StartGame", PhotonTargets.Others, levelName);

			LoadingUtil._inst.LoadScene (levelName);
		}
	}

	/// <summary>
	/// The RPC targets All, including this client, so every side reruns RefreshOtherPlayer with the
	/// republished ready flag.
	/// </summary>
	public void SetIsReady (bool isReady)
	{
		this.isReady = isReady;
		Myself.IsReady = isReady;

		ExitGames.Client.Photon.Hashtable pro = PhotonNetwork.player.customProperties;
		if (pro.ContainsKey ("VirtualPlayer")) {
			pro ["VirtualPlayer"] = Myself.ToString ();
		} else {
			pro.Add ("VirtualPlayer", Myself.ToString ());
		}
		PhotonNetwork.player.SetCustomProperties (pro);

		photonView.RPC ("Remote_Ready", PhotonTargets.All, string.Empty);
	}

	/// <summary>
	/// Unless in a robot room, the opponent is rebuilt as the first other player that already has a
	/// "VirtualPlayer" property; players without one are skipped, leaving OtherPlayer null.
	/// </summary>
	public void RefreshOtherPlayer ()
	{
		if (!robotRoom) {
			OtherPlayer = null;
			foreach (PhotonPlayer p in PhotonNetwork.playerList) {
				object obj = p.customProperties ["VirtualPlayer"];
				if (obj == null)
					continue;
				if (p != PhotonNetwork.player) {
					OtherPlayer = new VirtualPlayer (obj.ToString ());
					break;
				}
			}
		}

		if (OtherPlayer != null) {
			// A robot room is closed so no real player can join alongside the robot.
			if (robotRoom && PhotonNetwork.room != null)
				PhotonNetwork.room.open = false;
			// Only the master client triggers the start, so with both players ready the game is
			// started from one side only.
			if (Myself.IsReady && OtherPlayer.IsReady && PhotonNetwork.player.isMasterClient && NetWaitingPanel.Instance != null)
				NetWaitingPanel.Instance.StartGame ();
		}

		if (NetWaitingPanel.Instance != null)
			NetWaitingPanel.Instance.Show (Myself, OtherPlayer);
	}

	/// <summary>
	/// Returns the current counter and writes counter plus one back, e.g. "3" returns 3 and stores
	/// "4"; if the key is missing, 0 is returned and nothing is written.
	/// </summary>
	private int GeneratePlayerID ()
	{
		int idInt = 0;
		ExitGames.Client.Photon.Hashtable pro = PhotonNetwork.room.customProperties;
		if (pro.ContainsKey ("PlayerCurID")) {
			idInt = int.Parse (pro ["PlayerCurID"].ToString ());
			int tt = idInt + 1;
			pro ["PlayerCurID"] = tt.ToString ();
			PhotonNetwork.room.SetCustomProperties (pro);
		}
		return idInt;
	}

	/// <summary>
	/// Counts down in whole seconds and only acts when time is under 50. For example, 30 closes the
	/// room after 27 ticks (time 3) and creates the robot after 30; leaving the room breaks out
	/// with time above zero, so no robot is made.
	/// </summary>
	IEnumerator TimingSur (float time)
	{
		if (time < 50) {
			while (time > 0) {
				yield return new WaitForSeconds (1f);
				if (PhotonNetwork.room == null) {
					break;
				}
				time--;

				if (time <= 3 && PhotonNetwork.room != null) {
					PhotonNetwork.room.open = false;
				}
			}
			if (time <= 0 && otherPlayer == null) {
				RefreshSelfInfo ();
				VirtualPlayer robotPlayer = CreateRobotPlayer ();
				AddVirtualPlayer (robotPlayer);
				robotRoom = true;
				GlobalStateKeeper.Instance.EnterState (GameState.ROBOT);
				RefreshOtherPlayer ();
			}
		}
	}

	/// <summary>
	/// Cloned from Myself's JSON so the robot shares the tech system and map. Level is the player's
	/// level plus -3..3, clamped to 1..60, so a level-2 player rolling -3 gives 1. Country follows
	/// frame parity, and the robot is ready so a start can follow at once.
	/// </summary>
	VirtualPlayer CreateRobotPlayer ()
	{
		VirtualPlayer robotPlayer = new VirtualPlayer (Myself.ToString ());

		robotPlayer.PlayerName = RobotDataManager.Inst.GetRandomName ();
		int level = Player.Instance.Level + UnityEngine.Random.Range (-3, 4);
		if (level < 1)
			level = 1;
		else if (level > 60)
			level = 60;
		robotPlayer.Level = level;
		if (Time.frameCount % 2 == 0) {
			robotPlayer.Country = Country.USA;
		} else {
			robotPlayer.Country = Country.DE;
		}
		robotPlayer.setID (Myself.ID + "virtual");
		robotPlayer.IsReady = true;
		return robotPlayer;
	}

	public void StartTiming ()
	{
		// Reseeds Unity's global random generator, which affects every later UnityEngine.Random
		// call; the int Range yields 30 to 49 seconds.
		UnityEngine.Random.seed = Time.frameCount;
		StartCoroutine (TimingSur (UnityEngine.Random.Range (30, 50)));
	}

	private void AddVirtualPlayer (VirtualPlayer player)
	{
		otherPlayer = player;
	}

	[RPC]
	public void Remote_Ready (string str)
	{
		RefreshOtherPlayer ();
	}

	/// <summary>
	/// Ignored once in battle; otherwise this side prepares as the non-starting side, stops the
	/// countdown and loads the same level.
	/// </summary>
	[RPC]
	public void Remote_StartGame (string levelName)
	{
		if (GlobalStateKeeper.Instance.IsInState (GameState.IN_BATTLE)) {
			return;
		}
			
		BattleManager.Inst.PrepareNetBattle (GameController.NetworkMode.Photon, false);
		Debug.Log ("Remote_StartGame: " + levelName);
		StopAllCoroutines ();

		LoadingUtil._inst.LoadScene (levelName);
	}

	/// <summary>
	/// Runs on existing members when a peer joins; robot rooms ignore it, otherwise the ROBOT state
	/// is left and the opponent rescanned.
	/// </summary>
	[RPC]
	private void Remote_JoinedRoom (string str)
	{
		if (robotRoom)
			return;
		robotRoom = false;
		GlobalStateKeeper.Instance.ExitState (GameState.ROBOT);
		RefreshOtherPlayer ();
	}

	[RPC]
	private void Remote_LeftRoom (string str)
	{
		RefreshOtherPlayer ();
	}
	
	#endregion

	#region Photon Callback

	public void OnConnectedToPhoton ()
	{
		robotRoom = false;
		GlobalStateKeeper.Instance.ExitState (GameState.ROBOT);
	}

	/// <summary>
	/// Skipped while in the ROBOT state; the UI returns to main with an error box only when the
	/// pending scene is "Main_New".
	/// </summary>
	private void OnFailedToConnectToPhoton ()
	{
		if (GlobalStateKeeper.Instance.IsInState (GameState.ROBOT))
			return;
		robotRoom = false;
		RemotePlayerManager.Inst.SetRemoteConnect (false);

		if (LoadingUtil.toLoadScene == "Main_New") {
			UIManager.instance.blockInput = false;
			if (OutUIMgr.Instance != null) {
				OutUIMgr.Instance.GotoMain ();
				OutUIMgr.Instance.ShowConnectFailedBox ();
			}
		}
	}

	private void OnJoinedLobby ()
	{
		UIManager.instance.blockInput = false;
		JoinRoomPanel.Instance.Refresh ();
		OutUIMgr.Instance.GotoJoinRoomPanel ();
	}

	private void OnLeftLobby ()
	{
		Debug.Log ("On Left Lobby");
	}

	private void OnReceivedRoomList ()
	{

	}

	private void OnReceivedRoomListUpdate ()
	{
		if (JoinRoomPanel.Instance != null)
			JoinRoomPanel.Instance.Refresh ();
	}

	/// <summary>
	/// In a robot room the newcomer's connection is closed; otherwise the countdown stops so no
	/// robot replaces the real opponent.
	/// </summary>
	private void OnPhotonPlayerConnected (PhotonPlayer player)
	{
		if (robotRoom) {
			PhotonNetwork.CloseConnection (player);
			return;
		}

		StopAllCoroutines ();
		RemotePlayerManager.Inst.SetRemoteConnect (true);
	}

	/// <summary>
	/// Restarts the countdown that eventually substitutes a robot.
	/// </summary>
	private void OnCreatedRoom ()
	{
		StopAllCoroutines ();
		StartTiming ();
	}

	private void OnPhotonCreateRoomFailed ()
	{
		OutUIMgr.Instance.ShowInfoBox ("CONNECTION FAILED!", "Create room failed!".ToUpper (), "OK", string.Empty);
	}

	private void OnPhotonJoinRoomFailed ()
	{
		OutUIMgr.Instance.ShowInfoBox ("CONNECTION FAILED!", "Join room failed!".ToUpper (), "OK", string.Empty);
	}

	private void OnPhotonMaxCccuReached ()
	{
		Debug.LogError ("OnPhotonMaxCccuReached");
	}

	private void OnDisconnectedFromPhoton ()
	{
		RemotePlayerManager.Inst.SetRemoteConnect (false);
		if (LoadingUtil.toLoadScene == "Main_New" && OutUIMgr.Instance != null) {
			UIManager.instance.blockInput = false;
			OutUIMgr.Instance.GotoMain ();
		}
	}

	/// <summary>
	/// Takes an ID from the room counter before publishing properties, and sets them before the
	/// Remote_JoinedRoom RPC that makes peers rescan.
	/// </summary>
	private void OnJoinedRoom ()
	{
		robotRoom = false;

		if (OutUIMgr.Exit ()) {
			OutUIMgr.Instance.GotoRoomPrepare ();
			JoinRoomPanel.Instance.OnDismiss ();
		}

		SetPlayerCustomProperties (GeneratePlayerID ());	
		RemotePlayerManager.Inst.SetRemoteConnect (true);
		photonView.RPC ("Remote_JoinedRoom", PhotonTargets.Others, "I comming ......");
		NetWaitingPanel.Instance.JoinedRoom (false);
	}

	private void OnLeftRoom ()
	{
		robotRoom = false;
		Debug.Log ("OnLeftRoom");
		StopAllCoroutines ();
	}

	/// <summary>
	/// In battle, the room is only closed while waiting for the other player to start in a
	/// non-robot match. Outside battle, the master client restarts the countdown so a robot can
	/// fill the slot, and every client rescans.
	/// </summary>
	private void OnPhotonPlayerDisconnected (PhotonPlayer player)
	{		
		Debug.Log ("OnPhotonPlayerDisconnected");
		RemotePlayerManager.Inst.SetRemoteConnect (false);

		bool isInBattle = GlobalStateKeeper.Instance.IsInState (GameState.IN_BATTLE);

		if (isInBattle) {
			bool isWaitOtherPlayer = GlobalStateKeeper.Instance.IsInState (GameState.WAIT_OTHER_PLAYER_START);
			bool isRobot = GlobalStateKeeper.Instance.IsInState (GameState.ROBOT);
			if (isWaitOtherPlayer && !isRobot && PhotonNetwork.room != null) {
				PhotonNetwork.room.open = false;
			}
			
			Debug.Log ("Oh no , Remote is run away!!!  PhotonPlayerDisconnectedInBattle!");
		} else {
			if (PhotonNetwork.player.isMasterClient) {
				if (OutUIMgr.Exit ()) {
					NetWaitingPanel.Instance.ClearShow ();
				}
				StopAllCoroutines ();
				StartTiming ();
				
			}
			RefreshOtherPlayer ();
		}
	}
	#endregion
}
