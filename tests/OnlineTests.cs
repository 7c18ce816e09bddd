using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Online play through the start: a guest reaches the main menu, chooses online PvP over Photon (nobody else
/// ever joins, so the room manager's robot fills the seat) or over Google Play games (never signed in).
/// </summary>
public class OnlineTests : GameTest {
	/// <summary>Photon PvP with a rifleman: connect, the room browser's quick match creates a room and the wait begins.</summary>
	static readonly string[] QuickMatch = { "tap btn_play", "wait 1", "tap btn_photon", "wait 1", "tap AE1", "wait 1",
		"tap btn_attack", "wait 2", "tap fakeRoomItem/_btnJoin", "wait 1" };

	GameHost Run(params string[] commands) {
		return MainMenu(commands);
	}

	static void Do(GameHost host, params string[] commands) {
		foreach (string c in commands) host.Execute(c);
	}

	static int Figure(JsonObject profile, string name) {
		JsonNode n = profile[name];
		return n == null ? 0 : int.Parse(n.ToString());
	}

	static bool InState(int state) {
		return GlobalStateKeeper.Instance.IsInState(state);
	}

	// ---- Photon PvP, robot fallback ----

	[Fact]
	public void APhotonRoomWaitsMeetsTheRobotAndTheResultIsPostedAsOnline() {
		using (GameHost host = Run(QuickMatch)) {
			Assert.NotNull(PhotonNetwork.room);
			Assert.Equal("FINDING MATCHES...", GameHost.TextOf("NetWaitingPanel(Clone)/titleText"));
			Assert.Null(PhotonNetworkRoomManager.inst.OtherPlayer);
			Do(host, "wait 36");
			// The countdown ran out: the robot sits in the room, ready, under a name from the robot name list.
			VirtualPlayer robot = PhotonNetworkRoomManager.inst.OtherPlayer;
			Assert.True(InState(GameState.ROBOT));
			Assert.True(robot.IsReady);
			Assert.Equal(robot.PlayerName, GameHost.TextOf("NetWaitingPanel(Clone)/otherCard/playerName"));
			Assert.Equal("CONNECTING...", GameHost.TextOf("NetWaitingPanel(Clone)/titleText"));
			Do(host, "wait 10");
			Assert.Equal("[NetLevel01] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<AI_Robot>());
			Assert.True(Logged(host, "the fight starts"));
			Do(host, Enumerable.Range(0, 15).SelectMany(i => new[] { "tap AE1/button", "wait 4" }).ToArray());
			Assert.True(Logged(host, "player AE1 enters"));
			Do(host, "tap btn_pause", "tap btn_Quit", "wait 8");
			Assert.True(Logged(host, "the fight ends: DEFEATED!"));
			Do(host, "tap btn_ok", "wait 5", "tap btn_home", "wait 5");
			Assert.Equal("Main_New", host.Scene);
		}
		JsonObject p = ServerProfile();
		Assert.Equal(1, Figure(p, "loseOnline"));
		Assert.Equal(1, Figure(p, "totalOnline"));
		Assert.Equal(0, Figure(p, "totalOffline"));
		Assert.True(Figure(p, "silver") > 3000);
	}

	/// <summary>A mission surrendered, then in the same run a Photon battle against the robot: it ends and is posted as online.</summary>
	[Fact]
	public void AnOnlineBattleAfterAMissionInTheSameRunEndsAndIsPostedAsOnline() {
		string[] mission = { "tap btn_play", "wait 1", "tap btn_mission", "wait 1", "tap 1/btn_choose", "wait 1", "tap 1/btn_attack",
			"wait 1", "tap AE1", "wait 1", "tap btn_attack", "wait 8" };
		string[] surrender = { "tap btn_pause", "tap btn_Quit", "wait 8", "tap btn_ok", "wait 5", "tap btn_home", "wait 5" };
		string[] online = { "tap btn_play", "wait 1", "tap btn_photon", "wait 1", "tap btn_attack", "wait 2", "tap fakeRoomItem/_btnJoin", "wait 47" };
		using (GameHost host = Run(Concat(mission, surrender, online, surrender))) {
			Assert.Equal(2, host.Log.Count(l => l.Contains("the fight ends: DEFEATED!")));
			Assert.Equal("Main_New", host.Scene);
		}
		JsonObject p = ServerProfile();
		Assert.Equal(1, Figure(p, "loseOffline"));
		Assert.Equal(1, Figure(p, "loseOnline"));
		Assert.Equal(1, Figure(p, "totalOnline"));
	}

	/// <summary>The robot plays a nation of its own, a level within three of the player's: the battle's enemy is that nation.</summary>
	[Fact]
	public void TheRobotOpponentIsNearThePlayersLevelAndTheBattleFightsItsNation() {
		using (GameHost host = Run(QuickMatch.Concat(new[] { "wait 46" }).ToArray())) {
			VirtualPlayer robot = RemotePlayerManager.Inst.RemotePlayer;
			Assert.Same(PhotonNetworkRoomManager.inst.OtherPlayer, robot);
			Assert.InRange(robot.Level, 1, Player.Instance.Level + 3);
			Assert.Equal(robot.Country, GlobalStateKeeper.Instance.OppositeCountry);
			Assert.True(InState(GameState.IS_ONLINE_MODE | GameState.PHOTON));
			Assert.True(Logged(host, "enemy " + (robot.Country == Country.USA ? "A" : "G") + "B1 enters"));
		}
	}

	/// <summary>A countdown drawn near the top of its range (46 s, as a join a few frames later draws) still ends in the robot.</summary>
	[Fact]
	public void ACountdownDrawnFromTheTopOfItsRangeStillBringsTheRobot() {
		string[] lateJoin = QuickMatch.Take(8).Concat(new[] { "wait 0.1" }).Concat(QuickMatch.Skip(8)).ToArray();
		using (GameHost host = Run(lateJoin.Concat(new[] { "wait 48" }).ToArray())) {
			Assert.True(InState(GameState.ROBOT));
			Assert.True(PhotonNetworkRoomManager.inst.OtherPlayer.IsReady);
		}
	}

	/// <summary>A short stay in the background during the robot battle pauses it; the battle goes on.</summary>
	[Fact]
	public void AShortBackgroundStayInTheRobotBattleDoesNotEndIt() {
		using (GameHost host = Run(QuickMatch.Concat(new[] { "wait 46", "pause 2", "wait 2" }).ToArray())) {
			Assert.Equal("NetLevel01", host.Scene);
			Assert.False(Logged(host, "the fight ends"));
		}
	}

	/// <summary>Leaving the room before the countdown ends stops it: no robot is added afterwards.</summary>
	[Fact]
	public void LeavingTheRoomBeforeTheRobotComesCancelsIt() {
		using (GameHost host = Run(QuickMatch.Concat(new[] { "wait 5", "tap NetWaitingPanel(Clone)/backBtn", "wait 50" }).ToArray())) {
			Assert.Null(PhotonNetwork.room);
			Assert.False(InState(GameState.ROBOT));
			Assert.Null(PhotonNetworkRoomManager.inst.OtherPlayer);
			Assert.Equal("Main_New", host.Scene);
		}
	}

	// ---- Google Play games PvP ----

	[Fact]
	public void GooglePlayPvPWithoutSignInAsksToSignInAndOpensNoRoom() {
		int failures = 0;
		Action<string> failed = e => failures++;
		GPGManager.SignInFailed += failed;
		try {
			using (GameHost host = Run("tap btn_play", "wait 1", "tap btn_GameCenter", "wait 1", "tap AE1", "wait 1", "tap btn_attack", "wait 1")) {
				Assert.Equal(GameController.NetworkMode.GooglePlay, GameController.Instance.networkMode);
				Assert.NotNull(GameHost.FindControl("GCPvP(Clone)/btn_auto"));
				failures = 0;
				Do(host, "tap btn_auto", "wait 2");
				// Not signed in: the game asks the plug-in to sign in, which fails; no room, no waiting, no battle.
				Assert.Equal(1, failures);
				Assert.Contains("Google Play games: Not signed in: Google Play games services are not available", host.Log);
				Assert.Null(NetWaitingPanel.Instance);
				Assert.False(GPGSController.inst._isConnected);
				Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			}
		} finally {
			GPGManager.SignInFailed -= failed;
		}
	}
}
