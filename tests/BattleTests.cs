using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>A normal mission from the mission map to the rewards, through the start's scenes.</summary>
public class BattleTests : GameTest {
	static readonly string[] MissionMap = { "tap btn_play", "wait 1", "tap btn_mission", "wait 1" };

	/// <summary>From the main menu: the mission map, the mission's attack button, the prepare panel.</summary>
	static string[] Prepare(string mission) {
		return MissionMap.Concat(new[] { "tap " + mission + "/btn_choose", "wait 1", "tap " + mission + "/btn_attack", "wait 1" }).ToArray();
	}

	/// <summary>A returning guest equips a rifleman for the mission and starts it; the fight begins after the loading scene.</summary>
	static string[] Start(string mission) {
		return Prepare(mission).Concat(new[] { "tap AE1", "wait 1", "tap btn_attack", "wait 5" }).ToArray();
	}

	/// <summary>Builds a rifleman every few seconds until the enemy camp falls, then the result screens.</summary>
	static string[] Win() {
		string[] build = Enumerable.Range(0, 20).SelectMany(i => new[] { "tap AE1/button", "wait 4" }).ToArray();
		return build.Concat(new[] { "wait 150" }).ToArray();
	}

	static int MissionState(JsonObject profile, string mission) {
		JsonNode m = JsonNode.Parse((string)profile["missionData"])[mission];
		return m == null ? -1 : (int)m["STA"];
	}

	[Fact]
	public void TheMapSelectsAnOpenMissionButNotALockedOne() {
		using (GameHost host = MainMenu(Concat(MissionMap, new[] { "tap 2/btn_choose", "tap 1/btn_choose", "wait 1" }))) {
			Assert.Equal("1", MissionManager.Instance.CurMission);
			Assert.True(GameHost.FindControl("1/btn_attack") != null);
			Assert.True(GameHost.FindControl("2/btn_attack") == null);
		}
	}

	[Fact]
	public void EquippingAndUnequippingAUnitIsSavedInPrefs() {
		using (GameHost host = MainMenu(Concat(Prepare("1"), new[] { "tap AE1", "wait 1" }))) {
			Assert.Equal(1, PrepareBatttleManager.Instance.TotalEquipedNum);
			Assert.Equal("AE1,", PlayerPrefs.GetString("EquipedData_USA"));
			host.Execute("tap 0/btn_cancel");
			Assert.Equal(0, PrepareBatttleManager.Instance.TotalEquipedNum);
			Assert.Equal("", PlayerPrefs.GetString("EquipedData_USA"));
		}
	}

	[Fact]
	public void AttackLoadsTheMissionSceneThroughLoading() {
		using (GameHost host = MainMenu(Start("1"))) {
			Assert.Equal("[1] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<OppositeCommander2D>());
			Assert.Null(UnityEngine.Object.FindObjectOfType<Loading>());
			Assert.True(Logged(host, "player AB1 enters"));
			Assert.True(Logged(host, "enemy GB1 enters"));
			Assert.True(Logged(host, "the fight starts"));
		}
	}

	[Fact]
	public void BuiltUnitsAndEnemyWavesFightAndDie() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "tap AE1/button", "tap btn_speedUp", "wait 40" }))) {
			Assert.True(Logged(host, "player AE1 enters"));
			Assert.True(Logged(host, "game speed x2"));
			Assert.True(Logged(host, "enemy GE1 enters"));
			Assert.True(Logged(host, "GE1 destroyed") || Logged(host, "player AE1 destroyed"));
			Assert.Equal(2f, Time.timeScale);
		}
	}

	/// <summary>The player's one rifleman on the field.</summary>
	static BasicUnit Rifleman() {
		return UnitManager2D.Instance.ObjectPoolA.Values.Single(u => u.UnitCode == "AE1");
	}

	[Fact]
	public void ATwoFingerSwipeOrdersTheUnitsOnScreen() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "tap AE1/button", "wait 5" }))) {
			// The rifleman walks right towards the enemy; a swipe to the left turns it back.
			float x = Rifleman().transform.position.x;
			host.Execute("swipe Left");
			host.Execute("wait 2");
			Assert.True(Rifleman().transform.position.x < x - 40);
		}
	}

	[Fact]
	public void DraggingAUnitGivesItAPathEndingAtItsTargetCircle() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "tap AE1/button", "wait 5" }))) {
			// The rifleman is dragged from where it shows on the screen to (600, 350), the field's (-276, 30).
			Vector3 at = Camera.main.WorldToScreenPoint(Rifleman().transform.position);
			host.Execute(string.Format("drag {0:0} {1:0} 600 350", at.x, at.y));
			TargetCircle circle = UnityEngine.Object.FindObjectsOfType<TargetCircle>().Single();
			Assert.True(circle.gameObject.activeInHierarchy);
			Assert.True((circle.transform.position - new Vector3(-276, 30, 0)).magnitude < 0.5f);
			Vector3 from = Rifleman().transform.position;
			host.Execute("wait 3");
			Vector3 to = Rifleman().transform.position;
			Assert.True(to.x > from.x && to.y > from.y);
		}
	}

	[Fact]
	public void ALongDragMovesTheCameraItsFullWay() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "drag 900 500 100 500", "wait 2" }))) {
			// The view follows the finger a field unit a screen pixel, from x=-396 up to the field's right edge (x=395).
			Assert.InRange(Camera.main.transform.position.x, 393f, 397f);
		}
	}

	[Fact]
	public void ABoughtFighterIsEquippedAndCalledInWhereItIsReleased() {
		// A level-8 guest (exp set in the server's store) is offered the bundle with the fighter AF5; the test pays for it.
		GuestWith("exp", 1900);
		using (GameHost host = StartTests.Run(data, "wait 3", "tap btn_push", "wait 1")) {
			GoogleIAB.TestCompleteNextPurchase("order-af5", "signature");
			foreach (string c in Concat(new[] { "tap BundlePackUI/btn_buy", "wait 2" }, Prepare("1"),
				new[] { "tap AF5", "wait 1", "tap btn_attack", "wait 25" })) host.Execute(c);
			Assert.Equal(1, Player.GetUnitCapacity("AF5"));
			// Screen point (700, 300) with the camera at x=-396 is the field's (-176, -20); the fighter comes in from the left.
			host.Execute("release AF5/button 700 300");
			Assert.True(Logged(host, "player calls AF5 at x=-176 y=-20"));
			Assert.True(Logged(host, "player AF5 enters"));
		}
	}

	[Fact]
	public void AWinPaysTheRewardsStoresThemAndOpensTheNextMission() {
		using (GameHost host = MainMenu(Concat(Start("1"), Win(), new[] { "wait 10", "tap btn_ok", "wait 5" }))) {
			// The result screen's silver counter ends on the reward.
			Assert.Equal("200", GameUIMgr.Instance.gameEndUI.Text_SilverAdd.Text);
			foreach (string c in new[] { "tap btn_home", "wait 5" }) host.Execute(c);
			Assert.True(Logged(host, "enemy GB1 destroyed"));
			Assert.True(Logged(host, "the fight ends: VICTORY!"));
			Assert.Equal("[Main_New] country=USA gold=30 silver=3200 exp=50 level=1", host.Status());
			Assert.NotNull(OutUIMgr.Instance);
		}
		JsonObject p = ServerProfile();
		Assert.Equal(3200, (int)p["silver"]);
		Assert.Equal(50, (int)p["exp"]);
		Assert.Equal(1, (int)p["winOffline"]);
		Assert.Equal(2, MissionState(p, "1"));
		using (GameHost host = StartTests.Run(data, Concat(new[] { "wait 3" }, MissionMap, new[] { "tap 2/btn_choose", "wait 1" }))) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=3200 exp=50 level=1", host.Status());
			Assert.Equal(MissionStateType.Completed, MissionManager.Instance.GetMissionRecord("1").GetMissionState());
			Assert.Equal(MissionStateType.Open, MissionManager.Instance.GetMissionRecord("2").GetMissionState());
			Assert.Equal(MissionStateType.Close, MissionManager.Instance.GetMissionRecord("3").GetMissionState());
			Assert.True(GameHost.FindControl("2/btn_attack") != null);
		}
	}

	[Fact]
	public void PauseResumeSurrenderAndPlayAgain() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "tap btn_pause", "wait 1" }))) {
			Assert.Equal(0f, Time.timeScale);
			host.Execute("tap btn_Resume");
			Assert.Equal(1f, Time.timeScale);
			foreach (string c in new[] { "tap btn_pause", "tap btn_Quit", "wait 8", "tap btn_ok", "wait 5" }) host.Execute(c);
			Assert.True(Logged(host, "the fight ends: DEFEATED!"));
			Assert.Equal("[1] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			host.Log.Clear();
			foreach (string c in new[] { "tap btn_playAgain", "wait 10" }) host.Execute(c);
			Assert.True(Logged(host, "the fight starts"));
		}
		JsonObject p = ServerProfile();
		Assert.Equal(1, (int)p["loseOffline"]);
		// A loss records no mission result: mission 1 is still to be won.
		Assert.NotEqual(2, MissionState(p, "1"));
	}

	[Fact]
	public void ThePausePanelsMaskKeepsTheBuildCardFromBuilding() {
		using (GameHost host = MainMenu(Concat(Start("1"), new[] { "tap btn_pause", "tap AE1/button", "wait 1" }))) {
			// The mask lies between the camera and the build bar: the card takes no tap until a tap on the mask resumes.
			Assert.Null(GameHost.FindControl("AE1/button"));
			Assert.False(Logged(host, "player AE1 enters"));
			foreach (string c in new[] { "tap btn_mask", "wait 1", "tap AE1/button" }) host.Execute(c);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Logged(host, "player AE1 enters"));
		}
	}

	[Fact]
	public void TheResultScreensButtonsWaitOutOfReachUntilTheFightEnds() {
		using (GameHost host = MainMenu(Start("1"))) {
			StringWriter shown = new StringWriter();
			host.Out = shown;
			host.Execute("tap btn_ok");
			host.Execute("wait 1");
			// The result screen is parked off screen: its OK button is there, but no finger reaches it.
			Assert.True(GameUIMgr.Instance.gameEndUI.gameObject.activeInHierarchy);
			Assert.StartsWith("No control btn_ok", shown.ToString());
			Assert.DoesNotContain(host.Log, l => l.Contains("Exception"));
			Assert.Equal("[1] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
		}
	}

	/// <summary>The debris flying now: FragmentManager's active pieces.</summary>
	static MeshFilter[] FlyingPieces() {
		return FragmentManager.instance.GetComponentsInChildren<MeshFilter>();
	}

	[Fact]
	public void TheFallenCampBreaksIntoDebrisThatFliesApartAndReturnsToThePool() {
		using (GameHost host = MainMenu(Start("1"))) {
			for (int i = 0; i < 20; i++) {
				host.Execute("tap AE1/button");
				host.Execute("wait 4");
			}
			for (int i = 0; i < 400 && !Logged(host, "enemy GB1 destroyed"); i++) host.Execute("wait 0.5");
			Assert.True(Logged(host, "enemy GB1 destroyed"));
			// Three blasts (the camp's centre, 50 above and 50 below), each cutting its 12-triangle mesh into a left and a
			// right half of six triangles that fly off to their own side.
			MeshFilter[] pieces = FlyingPieces();
			Assert.Equal(6, pieces.Length);
			Assert.All(pieces, p => Assert.Equal(18, p.mesh.triangles.Length));
			float campX = UnityEngine.Object.FindObjectsOfType<Fort>().Single(f => !f.IsA).transform.position.x;
			Assert.Equal(3, pieces.Count(p => p.transform.position.x < campX));
			host.Execute("wait 2");
			Assert.Empty(FlyingPieces());
		}
	}
}
