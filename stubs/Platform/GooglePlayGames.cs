// Stand-in for the Google Play games services plug-in: nobody is signed in, so sign-in and rooms fail.
using System;
using UnityEngine;

namespace GooglePlayV5 {
}

public class GPGManager : MonoBehaviour {
	static GPGManager inst;

	// The plug-in's object; one is made and kept across scenes if no scene supplied it.
	public static GPGManager _inst {
		get {
			if (inst == null) {
				GameObject go = new GameObject("GPGManager");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<GPGManager>();
			}
			return inst;
		}
	}

	public static event Action<string> SignInFailed;
	public static event Action<GPGPlayerInfo> PlayerInfoReceived;
	public static event Action RoomJoinedOrCreated;
	public static event Action<string> RoomCreatedFailed;
	public static event Action<string> RoomConnectedFailed;
	public static event Action<string> JoinedRoomFailed;
	public static event Action<int> PeersConnected;
	public static event Action<int> PeersDisconnected;
	public static event Action<int> PeerDeclined;
	public static event Action<int> PeerLeft;
	public static event Action LeftRoom;
	public static event Action DisconnectedFromRoom;
	public static event Action<string, string> RealTimeMessageReceived;

	void Awake() {
		inst = this;
	}

	public bool IsSignedIn() { return false; }

	public void SignIn() { FailSignIn(); }

	public void ConnectToGooglePlayGames() { FailSignIn(); }

	// Not signed in: no player.
	public GPGPlayerInfo getPlayerDetails() { return null; }

	public void StartQuickGame(int minOpponents, int maxOpponents) { FailRoom(); }

	public void InvitePlayersGame(int minOpponents, int maxOpponents) { FailRoom(); }

	public void ShowInvitationsInbox() { FailSignIn(); }

	public void ShowAchievements() { }

	public void UnlockAchievement(string id) { }

	// Not in a room: no participants, and leaving has nothing to report.
	public string GetOwnParticipantID() { return string.Empty; }

	public string[] GetParticipantIDs() { return new string[0]; }

	public void LeaveRoom() { }

	public void SendReliableRealTimeMessage(string data, string participantId) { }

	public void SendUnreliableRealTimeMessage(string data, string participantId) { }

	public void SendUnreliableRealTimeMessageToAll(string data) { }

	// Each failure is printed, as the plug-in's own sign-in screen would show it.
	static void FailSignIn() {
		Fail("Not signed in: Google Play games services are not available", () => SignInFailed);
	}

	static void FailRoom() {
		Fail("Not signed in: no room can be created", () => RoomCreatedFailed);
	}

	static void Fail(string message, Func<Action<string>> handlers) {
		Debug.Log("Google Play games: " + message);
		PlatformCallbacks.NextFrame(() => handlers()?.Invoke(message));
	}
}

public class GPGPlayerInfo {
	public string playerID;
	public string playerName;
}
