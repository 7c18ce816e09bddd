using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>The tutorial and the other offline modes (endless, time limit, resource limit), through the start.</summary>
public class ModesTests : GameTest {
	static readonly string[] Tutorial = Guest.Concat(new[] { "tap AskTutorialsPanel(Clone)/btn_continue", "wait 10" }).ToArray();

	/// <summary>From the main menu (MainMenu): the mission map, the challenge, a rifleman equipped, the fight started.</summary>
	static string[] Start(string mission) {
		return new[] { "tap btn_play", "wait 1", "tap btn_mission", "wait 1", "tap " + mission + "/btn_choose", "wait 1",
			"tap " + mission + "/btn_attack", "wait 1", "tap AE1", "wait 1", "tap btn_attack", "wait 8" };
	}

	/// <summary>Taps the rifleman's card once a second.</summary>
	static string[] Build(int seconds) {
		return Enumerable.Range(0, seconds).SelectMany(i => new[] { "tap AE1/button", "wait 1" }).ToArray();
	}

	/// <summary>
	/// The whole tutorial: soldier dragged to the trench, field drag, scout plane, fighter strikes until the enemy rifleman
	/// is dead, soldiers again, the two-finger swipe, the assault until the enemy camp falls, then HOME.
	/// </summary>
	static string[] WholeTutorial() {
		// The soldier stops short of the trench at x=-500 (screen x 376, the camera at x=-396) and is dragged into it (x=-350).
		return Concat(Tutorial, new[] { "tap btn_2", "wait 5", "tap AE1/button", "wait 20", "drag 376 320 526 320", "wait 10",
				"drag 800 300 100 300", "wait 2", "drag 800 300 100 300", "wait 2", "drag 800 300 100 300", "wait 5", "tap AF1/button", "wait 32" },
			// The fighter strafes from 168 short of its aim point, 21 a round, 2 rounds: aimed at x=-14 (screen x 70, the camera
			// at x=396) they fall either side of the rifleman at x=-150. A lost fighter is ready again at once (TeachingManager),
			// so a strike is called every 9 s until the rifleman is dead; once the step is over the card is frozen.
			Enumerable.Repeat(new[] { "release AF5/button 70 330", "wait 9" }, 12).SelectMany(c => c).ToArray(),
			// More soldiers gather at the line before the swipe sends them all forward.
			new[] { "tap AE1/button", "wait 10" }, Build(8).Select(c => c == "wait 1" ? "wait 3" : c).ToArray(), new[] { "swipe Right", "wait 10" },
			Build(30).Select(c => c == "wait 1" ? "wait 3" : c).ToArray(),
			new[] { "wait 90", "tap btn_1", "wait 5" });
	}

	[Fact]
	public void ContinuingPlaysTheTutorialToItsEndAndGoesHome() {
		using (GameHost host = StartTests.Run(data, WholeTutorial())) {
			Assert.True(Logged(host, "tutorial panel \"Welcome, Commander!"));
			foreach (string step in new[] { "Tap the soldier card", "Drag your soldier to the defence position", "Drag the battlefield",
				"Train a scout plane", "Call in a fighter", "Train more soldiers", "Swipe with two fingers", "Attack! Destroy the enemy base!" })
				Assert.True(Logged(host, "message \"" + step), step);
			Assert.True(Logged(host, "player AF5 enters"));
			Assert.True(Logged(host, "enemy GE1 destroyed at x=-150"));
			Assert.True(Logged(host, "enemy GB1 destroyed"));
			Assert.True(Logged(host, "tutorial panel \"TUTORIAL COMPLETE\" [HOME = btn_1]"));
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.False(GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE));
			Assert.True(PersistentDataHelper.isRealyPlayTutorial());
			// Home from the tutorial: the menu guide starts, recorded at once so it runs only this time; its pointer is on PLAY.
			Assert.True(GuideManager._inst.inGuide);
			Assert.True(PersistentDataHelper.isCompletedGuide());
			Assert.Equal(new[] { "upgradeUI/btn_play" }, Pointers(host));
		}
	}

	[Fact]
	public void SkippingTheTutorialGoesHomeAndTheQuestionIsNotAskedAgain() {
		using (GameHost host = StartTests.Run(data, Concat(Tutorial, new[] { "tap btn_1", "wait 5" }))) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.False(GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE));
		}
		using (GameHost host = StartTests.Run(data, "wait 3")) {
			Assert.True(PersistentDataHelper.IsTriedTutorial());
			Assert.True(GameHost.FindControl("AskTutorialsPanel(Clone)/btn_continue") == null);
		}
	}

	/// <summary>Where the menu guide's pointer showed, in order.</summary>
	static string[] Pointers(GameHost host) {
		const string on = "Menu guide: pointer on ";
		return host.Log.Where(l => l.Contains(on)).Select(l => l.Substring(l.IndexOf(on) + on.Length)).ToArray();
	}

	[Fact]
	public void AfterTheTutorialQuestionTheMenuGuideHoldsTheMenuAndLeadsToTheAttackOnce() {
		string[] guide = { "tap btn_gold", "wait 1", "tap btn_play", "wait 2", "tap btn_mission", "wait 2", "tap 1/btn_choose", "wait 2",
			"tap 1/btn_attack", "wait 2", "tap AE1", "wait 1", "tap btn_attack", "wait 2", "tap AE1", "wait 1" };
		using (GameHost host = StartTests.Run(data, Concat(ToMainMenu, guide))) {
			// Only what the guide points at takes a tap: not the shop, nor the unit card until the guide leads to it.
			Assert.NotEqual(OutUIMgr.Instance.FocusPosition, OutUIMgr.Instance.shopUI.transform.position);
			// Each pointer waits for its own tap (the map's, for a mission chosen on it), then the next shows a second later;
			// attacking with nothing equipped leads to the unit items (the prepare panel's item template carries that step).
			Assert.Equal(new[] { "upgradeUI/btn_play", "cmUI/btn_mission", "MissionUI/mapControl", "1/btn_attack", "prepareBattleUI/btn_attack",
				"slideArea/sourceIcon" }, Pointers(host));
			Assert.Equal(1, PrepareBatttleManager.Instance.TotalEquipedNum);
			// The step goes on to the attack once three units are equipped; this player equips only the rifleman.
			Assert.Null(GameHost.FindControl("prepareBattleUI/btn_attack"));
			Assert.True(PersistentDataHelper.isCompletedGuide());
		}
		using (GameHost host = StartTests.Run(data, "wait 3", "tap btn_play", "wait 2", "tap btn_mission", "wait 2", "tap 1/btn_choose", "wait 2",
			"tap 1/btn_attack", "wait 2", "tap btn_attack", "wait 3")) {
			// Next time no guide: the rifleman equipped under the guide is still in the lineup, and the attack starts the mission.
			Assert.Empty(Pointers(host));
			Assert.StartsWith("[1]", host.Status());
		}
	}

	[Fact]
	public void TheMenuGuideLeadsANewPlayerIntoTheFirstBattleAndLetsGoOfTheMenuAfterIt() {
		// A new profile owns one unit of each category, the lineup the guide's equip step asks for. The step counts the lineup
		// as a tap lands, before the card takes it: the third unit's tap sees two, so a further tap goes on to the attack (and
		// takes that unit off again).
		using (GameHost host = StartTests.Run(data, Concat(ToMainMenu, new[] { "wait 1", "tap btn_play", "wait 2", "tap btn_mission", "wait 2",
			"tap 1/btn_choose", "wait 2", "tap 1/btn_attack", "wait 2", "tap btn_attack", "wait 2", "tap AE1", "tap AT1", "tap AF1", "tap AF1",
			"wait 2", "tap btn_attack", "wait 8" }))) {
			Assert.Equal(new[] { "upgradeUI/btn_play", "cmUI/btn_mission", "MissionUI/mapControl", "1/btn_attack", "prepareBattleUI/btn_attack",
				"slideArea/sourceIcon", "prepareBattleUI/btn_attack" }, Pointers(host));
			Assert.StartsWith("[1]", host.Status());
			Assert.Equal(2, PrepareBatttleManager.Instance.TotalEquipedNum);
			// The first battle after the guide opens the help (the pause panel) once.
			Assert.True(PersistentDataHelper.isShownHelp());
			Assert.Equal(0, Time.timeScale);
			foreach (string c in new[] { "tap btn_Quit", "wait 8", "tap btn_ok", "wait 5", "tap btn_home", "wait 5", "tap btn_gold", "wait 2" })
				host.Execute(c);
			// Back home the menu's own UI camera sees every layer again: the shop opens.
			Assert.Equal(OutUIMgr.Instance.FocusPosition, OutUIMgr.Instance.shopUI.transform.position);
		}
	}

	[Fact]
	public void EndlessReachesWaveTwoAndPaysTheWaveAward() {
		using (GameHost host = MainMenu(Concat(Start("endless"), Build(40), new[] { "wait 30", "tap btn_pause", "tap btn_Quit", "wait 8", "tap btn_ok", "wait 5", "tap btn_home", "wait 5" }))) {
			Assert.True(Logged(host, "wave 1, build coin"));
			Assert.True(Logged(host, "message \"WAVE COMPLETED!\""));
			Assert.True(Logged(host, "wave 2"));
			Assert.True(Logged(host, "the fight ends: GAME OVER!"));
			// Wave 2 reached (index 1): the award of wave index 1, 50 silver and 10 commander exp.
			Assert.Equal("[Main_New] country=USA gold=30 silver=3050 exp=10 level=1", host.Status());
		}
		JsonObject p = ServerProfile();
		Assert.Equal(3050, (int)p["silver"]);
		Assert.Equal(10, (int)p["exp"]);
	}

	[Fact]
	public void EndlessWaveIndexFourSendsItsOwnWaveAndPaysItsAward() {
		using (GameHost host = MainMenu(Concat(Start("endless"), Build(10)))) {
			// Wave 1 under way; the run set as far on as after four waves, so the next wave is index 4.
			AI_Endless.WAVEINDEX = 3;
			foreach (string c in Concat(Build(30), new[] { "wait 30", "tap btn_pause", "tap btn_Quit", "wait 8", "tap btn_ok", "wait 5", "tap btn_home", "wait 5" }))
				host.Execute(c);
			Assert.True(Logged(host, "message \"WAVE 5\""));
			Assert.False(Logged(host, "did not config"));
			// Its own wave: six units of EndlessWaveData item 5, not wave 1's two riflemen.
			int from = host.Log.FindIndex(l => l.Contains("wave 5, build coin"));
			Assert.Equal(6, host.Log.Skip(from).Count(l => l.Contains(": enemy") && l.Contains(" enters")));
			// The award of wave index 4: 150 silver and 30 commander exp.
			Assert.Equal("[Main_New] country=USA gold=30 silver=3150 exp=30 level=1", host.Status());
		}
	}

	[Fact]
	public void ATimeLimitMissionIsLostWhenTheTimeRunsOut() {
		using (GameHost host = MainMenu(Concat(Start("tLimit"), Build(20), new[] { "wait 75" }))) {
			Assert.True(Logged(host, "time limit 90s (level 1)"));
			Assert.True(Logged(host, "the fight ends: DEFEATED!"));
			Assert.Equal("00:00", GameHost.TextOf("text_timeCutDown"));
			// Lost by the clock, not by the base: the player's camp still stands.
			Assert.False(Logged(host, "player AB1 destroyed"));
			Assert.Equal(90, PlayerCommander2D.Instance.TotalFightTime);
		}
	}

	[Fact]
	public void AResourceLimitMissionRefusesABuildPastItsBudget() {
		using (GameHost host = MainMenu(Concat(Start("rLimit"), Build(25)))) {
			Assert.True(Logged(host, "build budget 160 (level 1)"));
			// 160 build coin buys four riflemen at 40, and no income comes.
			Assert.Equal(4, host.Log.Count(l => l.Contains("player AE1 enters")));
			Assert.Equal("0/160", GameHost.TextOf("text_cash"));
		}
	}

	[Fact]
	public void AChallengeWonLessThanThirtyMinutesAgoCannotBeAttacked() {
		using (GameHost host = StartTests.Run(data, ToMainMenu)) {
			// What a time-limit win records (FightingManager), now.
			PersistentDataHelper.RecordPlayMissionTime("tLimit");
		}
		// The menu's mission map works out its locks when the scene loads.
		using (GameHost host = StartTests.Run(data, "wait 3", "tap btn_play", "wait 1", "tap btn_mission", "wait 1", "tap tLimit/btn_choose", "wait 1")) {
			Assert.Equal("tLimit", MissionManager.Instance.CurMission);
			Assert.True(GameHost.FindControl("tLimit/btn_attack") == null);
			Assert.StartsWith("00:29:", GameHost.TextOf("tLimit/text_timeRest"));
			host.Execute("tap rLimit/btn_choose");
			host.Execute("wait 1");
			Assert.True(GameHost.FindControl("rLimit/btn_attack") != null);
		}
	}
}
