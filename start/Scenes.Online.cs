// The start's online battle scene (NetLevel01) and the main menu's online objects.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds the online battle scene; false for any other name.</summary>
	static bool BuildOnline(string name) {
		if (name != LoadingUtil.ONLINE_SCENE) return false;
		// The common battle objects: the opposite commander adds the robot or the remote player's commander itself.
		BattleCommon(800);
		return true;
	}

	/// <summary>
	/// Main_New's online objects: the Photon room manager (kept across scenes) and the room browser's quick-match
	/// entry (tap "fakeRoomItem/_btnJoin"), its template of a listed room, and its refresh and close buttons.
	/// </summary>
	static void MainNewOnline(OutUIMgr o) {
		if (UnityEngine.Object.FindObjectOfType(typeof(PhotonNetworkRoomManager)) == null) {
			GameObject room = new GameObject("PhotonNetworkRoomManager");
			room.AddComponent<PhotonView>();
			room.AddComponent<PhotonNetworkRoomManager>();
		}
		JoinRoomPanel join = o.joinRoomPanel;
		EngineHost.AddComponent<FakeRoomItem>(join.sliderArea.fakeRoomItem, null);
		join.sliderArea.sourceRoomItem = (GameObject)Resources.Load("Prefab/UI/Net/RoomItem");
		Button(join.transform, "btn_refresh", join, "OnRefreshTap");
		Button(join.transform, "btn_close", join, "OnCloseTap");
	}
}
