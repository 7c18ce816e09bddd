using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu through the start: a guest reaches the main menu, answers the
/// first visit's two questions (the tutorial offer and the guest-name panel), then taps through the menu's panels.
/// </summary>
public class MenuTests : GameTest {

	public MenuTests() {
		EtceteraPlatformBinding.PendingAlerts.Clear();
	}

	GameHost Run(params string[] commands) {
		return MainMenu(commands);
	}

	static string Status(int gold, int silver) {
		return "[Main_New] country=USA gold=" + gold + " silver=" + silver + " exp=0 level=1";
	}

	// ---- switch account type ----

	[Fact]
	public void SigningInWithGoogleFromTheMenuRewritesTheAccountTypeAndReloadsWelcome() {
		using (GameHost host = Run("tap banner/btn_signin", "wait 1", "tap btn_gameCenter", "wait 3")) {
			// Welcome reloads and tries the Google account, which the stand-in never signs in: the account type is
			// dropped again and the sign-in choice is offered.
			Assert.StartsWith("[Welcome]", host.Status());
			Assert.Contains("Dialog: Warn | Authenticate error! | [OK]", host.Log);
			Assert.Equal("", PlayerPrefs.GetString("AccountType"));
			host.Execute("tap btn_guest");
			host.Execute("wait 3");
			Assert.Equal("Anonymous", PlayerPrefs.GetString("AccountType"));
			Assert.Equal(Status(30, 3000), host.Status());
		}
	}

	// ---- switch nation ----

	[Fact]
	public void ANationBoughtThroughBillingIsStillOwnedAfterARestartAndSwitchedTo() {
		string[] chooseDE = { "tap banner/btn_profile", "wait 1", "tap switchCountry", "wait 1", "tap DE/btn_choose", "wait 2" };
		using (GameHost host = Run(chooseDE)) {
			Assert.Contains("Dialog: Purchase Failed |  | [OK]", host.Log);
			Assert.False(GlobalStateKeeper.Instance.IsOwnedCountry(Country.DE));
			GoogleIAB.TestCompleteNextPurchase("order-de", "signature");
			host.Execute("tap DE/btn_choose");
			host.Execute("wait 2");
			Assert.True(GlobalStateKeeper.Instance.IsOwnedCountry(Country.DE));
		}
		using (GameHost host = StartTests.Run(data, Concat(new[] { "wait 3" }, chooseDE, new[] { "wait 3" }))) {
			Assert.DoesNotContain("Dialog: Purchase Failed |  | [OK]", host.Log);
			Assert.Equal("[Main_New] country=DE gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.Equal("{\"GE1\":\"0,1\",\"GT1\":\"0,1\",\"GF1\":\"0,1\"}", (string)ServerProfile("3")["armyData"]);
		}
	}

	[Fact]
	public void TheSwitchPanelShowsThePlayTimesTheServerStored() {
		GuestWith("gameTime", 3725);
		using (GameHost host = StartTests.Run(data, "wait 3", "tap banner/btn_profile", "wait 1", "tap switchCountry", "wait 2")) {
			Assert.Equal("01:02:05", GameHost.TextOf("USA/text_time"));
			Assert.Equal("00:00:00", GameHost.TextOf("DE/text_time"));
		}
	}

	// ---- browse own units ----

	[Fact]
	public void TheStatsPanelShowsTheFocusedUnitsFigures() {
		using (GameHost host = Run("tap btn_super", "wait 1")) {
			Assert.Equal("Scout Plane", GameHost.TextOf("ArmyInfoUI/armyNameText"));
			Assert.Equal("157", GameHost.TextOf("ArmyInfoUI/txt_attrValue0"));
			// The plane shows four stats: the fifth slot's bar is off.
			Assert.NotNull(GameHost.FindControl("ArmyInfoUI/proBar_withTech3"));
			Assert.Null(GameHost.FindControl("ArmyInfoUI/proBar_withTech4"));
		}
	}

	[Fact]
	public void TheAchievementBadgeKeepsItsCountWhenTheFocusMoves() {
		// The starter plane has earned the first star of the planes achievement.
		using (GameHost host = Run("tap btn_super", "wait 1", "tap btn_soldier", "wait 1")) {
			Assert.Equal("1", GameHost.TextOf("upgradeUI/achieveAlert/myText"));
			Assert.Equal("0", GameHost.TextOf("upgradeUI/soldierAlert/myText"));
		}
	}

	[Fact]
	public void ATapBesideTheFocusedModelFocusesItsNeighbour() {
		// A guest who owns the fighter AF5 too (set in the server's store): the air list holds two models.
		StartTests.Run(data, Guest).Dispose();
		string file = Path.Combine(data, "server", "server-profiles.json");
		JsonNode store = JsonNode.Parse(File.ReadAllText(file));
		store["profiles"].AsObject().Single().Value["1"]["armyData"] = "{\"AE1\":\"0,1\",\"AF5\":\"0,1\"}";
		File.WriteAllText(file, store.ToJsonString());
		using (GameHost host = StartTests.Run(data, "wait 3", "tap btn_super", "wait 1")) {
			string first = ModelCamera.Instance.GetCurrentUnit();
			host.Execute("touch 700 300");
			host.Execute("wait 1");
			string right = ModelCamera.Instance.GetCurrentUnit();
			Assert.Equal(new[] { "AF1", "AF5" }, new[] { first, right }.OrderBy(u => u));
			Assert.Equal(LanguageManager.Inst.GetText(right), GameHost.TextOf("ArmyInfoUI/armyNameText"));
			host.Execute("touch 260 300");
			host.Execute("wait 1");
			Assert.Equal(first, ModelCamera.Instance.GetCurrentUnit());
		}
	}

	[Fact]
	public void BrowsingFocusesEachCategorysUnitAndMarksOwnedOnesWatched() {
		using (GameHost host = Run("tap btn_soldier", "wait 1")) {
			Assert.Equal("AE1", ModelCamera.Instance.GetCurrentUnit());
			Assert.True(PersistentDataHelper.IsWatchedNewUnit("AE1"));
			host.Execute("touch 700 300");
			host.Execute("wait 1");
			Assert.Equal("AE2", ModelCamera.Instance.GetCurrentUnit());
			Assert.Equal("LEVEL 2 REQUIRED", GameHost.TextOf("UnitLockArea/text_unlock"));
			// A unit still locked by level stays "new".
			Assert.False(PersistentDataHelper.IsWatchedNewUnit("AE2"));
			host.Execute("tap btn_tank");
			host.Execute("wait 1");
			Assert.Equal("AT1", ModelCamera.Instance.GetCurrentUnit());
			Assert.True(PersistentDataHelper.IsWatchedNewUnit("AT1"));
		}
	}

	// ---- unlock a unit ----

	/// <summary>The soldier tab's second model, the infantry AE2 (a new player owns the rifleman AE1 beside it).</summary>
	static readonly string[] Infantry = { "tap btn_soldier", "wait 1", "touch 700 300", "wait 1" };

	[Fact]
	public void AtItsLevelAUnitIsUnlockedAndBoughtForItsSilverPrice() {
		GuestWith("exp", 100);
		using (GameHost host = StartTests.Run(data, Concat(new[] { "wait 3" }, Infantry, new[] { "tap btn_purchase", "wait 1", "tap buyBtn", "wait 2" }))) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=2400 exp=100 level=2", host.Status());
			Assert.Equal(1, Player.GetUnitCapacity("AE2"));
			Assert.Equal("0,1", (string)JsonNode.Parse((string)ServerProfile()["armyData"])["AE2"]);
		}
	}

	[Fact]
	public void BuyingAUnitEarlySpendsItsPriceAndPostsItsCapacity() {
		using (GameHost host = Run(Concat(Infantry, new[] { "tap btn_early", "wait 1", "tap buyBtn", "wait 2" }))) {
			Assert.Equal(Status(30, 1600), host.Status());
			Assert.Equal(1, Player.GetUnitCapacity("AE2"));
			JsonObject army = JsonNode.Parse((string)ServerProfile()["armyData"]).AsObject();
			Assert.Equal("0,1", (string)army["AE2"]);
			Assert.Equal(1600, (int)ServerProfile()["silver"]);
		}
	}

	// ---- upgrade a technology ----

	[Fact]
	public void UpgradingATechnologyRaisesItsLevelAndPostsTheCost() {
		using (GameHost host = Run("tap btn_soldier", "wait 1", "tap tech1/myBtn", "wait 1", "tap item1/btn_upgrade", "wait 1",
			"tap ConfirmUpgrade(Clone)/btn_ok", "wait 2", "tap PurchaseSuccessUI(Clone)/btn_close", "wait 1")) {
			Assert.Equal(Status(30, 2700), host.Status());
			Assert.Equal(1, TechnologyManager.Instance.GetTechRecord("AE1").GetTechLevel(TechnologyType.HP1));
			// Level 2 of the technology opens at the rifleman's rank 2.
			Assert.Equal("RANK 2 REQUIRED", GameHost.TextOf("item1/text_rankLimit"));
			Assert.Contains("0:1", (string)ServerProfile()["techData"]);
			Assert.Equal(2700, (int)ServerProfile()["silver"]);
		}
	}

	// ---- choose a play mode ----

	[Fact]
	public void ThePlayModesSetTheNetworkModeAndOpenTheirPanels() {
		using (GameHost host = Run("tap upgradeUI/btn_play", "wait 1", "tap cmUI/btn_photon", "wait 1")) {
			Assert.Equal(GameController.NetworkMode.Photon, GameController.Instance.networkMode);
			// The prepare panel's mask covers the main screen; a tap on it closes the panel.
			host.Execute("tap btn_mask");
			host.Execute("wait 1");
			host.Execute("tap upgradeUI/btn_play");
			host.Execute("wait 1");
			host.Execute("tap cmUI/btn_mission");
			host.Execute("wait 1");
			Assert.Equal(GameController.NetworkMode.None, GameController.Instance.networkMode);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MissionUI)));
		}
	}

	[Fact]
	public void AnOpenPanelsMaskKeepsPlayFromATapUntilTheMaskIsTapped() {
		using (GameHost host = Run("tap btn_gold", "wait 1")) {
			// The shop's mask lies between the camera and the main screen; a tap on it closes the shop.
			Assert.Null(GameHost.FindControl("btn_play"));
			foreach (string c in new[] { "tap btn_mask", "wait 1", "tap btn_play", "wait 1" }) host.Execute(c);
			Assert.Equal(OutUIMgr.Instance.DisappearPosition, OutUIMgr.Instance.shopUI.transform.position);
			Assert.Equal(OutUIMgr.Instance.FocusPosition, OutUIMgr.Instance.cmUI.transform.position);
		}
	}

	// ---- exchange gold for silver ----

	[Fact]
	public void ExchangingGoldForSilverPostsBothTotals() {
		using (GameHost host = Run("tap banner/btn_silver", "wait 3", "tap SilverPack1/btn_exchange", "wait 1",
			"tap ConfirmExchange(Clone)/btn_ok", "wait 2")) {
			Assert.Equal(Status(20, 4000), host.Status());
			Assert.Equal(20, (int)ServerProfile()["gold"]);
			Assert.Equal(4000, (int)ServerProfile()["silver"]);
		}
	}

	// ---- not enough currency ----

	[Fact]
	public void AUnitTooDearPostsNothingAndLeadsToTheShopsSilverTab() {
		// A guest with 1000 silver; the infantry costs 1400 early.
		GuestWith("silver", 1000);
		using (GameHost host = StartTests.Run(data, Concat(new[] { "wait 3", "tap banner/btn_silver", "wait 3", "tap shopUI/btn_close", "wait 1" },
			Infantry, new[] { "tap btn_early", "wait 1", "tap buyBtn", "wait 1" }))) {
			Assert.Equal("NOT ENOUGH GOLD", GameHost.TextOf("MoreGold(Clone)/text_title"));
			Assert.True(Player.GetUnitCapacity("AE2") < 0);
			Assert.Null(JsonNode.Parse((string)ServerProfile()["armyData"])["AE2"]);
			Assert.Equal(1000, (int)ServerProfile()["silver"]);
			host.Execute("tap MoreGold(Clone)/btn_ok");
			host.Execute("wait 1");
			ShopUI shop = OutUIMgr.Instance.shopUI;
			Assert.Equal(OutUIMgr.Instance.FocusPosition, shop.transform.position);
			Assert.Equal(1f, ((UIScrollList)typeof(ShopUI).GetField("scrollList", System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Instance).GetValue(shop)).ScrollPosition);
			Assert.Equal(Status(30, 1000), host.Status());
		}
	}

	// ---- achievements ----

	[Fact]
	public void AFirstPlaneEarnsAStarWhoseRewardIsClaimedOnce() {
		// A new player owns the scout plane AF1.
		using (GameHost host = Run("tap upgradeUI/btn_achieveBtn", "wait 3")) {
			AchievementItem planes = UnityEngine.Object.FindObjectsOfType<AchievementItem>().Single(i => i.name == "item4");
			Assert.Equal("1/1", planes.capText.Text);
			host.Execute("tap item4/recieveBtn");
			host.Execute("wait 2");
			Assert.Equal(Status(35, 3000), host.Status());
			Assert.False(planes.recieveBtn.gameObject.activeSelf);
			Assert.Equal(35, (int)ServerProfile()["gold"]);
			Assert.Contains("\"planes\":\"1,1\"", (string)ServerProfile()["achievementRec"]);
		}
	}

	// ---- profile and VS-rating table ----

	[Fact]
	public void TheProfileShowsThePlayerAndTheRatingTableListsEveryTier() {
		using (GameHost host = Run("tap banner/btn_profile", "wait 1")) {
			Assert.Equal("Guest", GameHost.TextOf("NameText"));
			Assert.Equal("Lv 1", GameHost.TextOf("LevelText"));
			host.Execute("tap infoBtn");
			host.Execute("wait 1");
			Assert.Equal("0", GameHost.TextOf("bonusVal"));
			Assert.Equal(VSRatingData.VSRatingList.Count, UnityEngine.Object.FindObjectsOfType<VSRatingItem>().Length);
			Assert.Equal("GENERAL", UnityEngine.Object.FindObjectsOfType<VSRatingItem>().Last().infoText.Text);
		}
	}

	// ---- leaderboard ----

	[Fact]
	public void TheLeaderboardRanksTheServersStoredProfiles() {
		Directory.CreateDirectory(Path.Combine(data, "server"));
		File.WriteAllText(Path.Combine(data, "server", "server-profiles.json"), "{\"profiles\":{\"rival\":{\"3\":{\"userAlias\":\"Rival\"," +
			"\"winOnline\":7,\"rankCredit\":0}}},\"orders\":{}}");
		using (GameHost host = Run("tap banner/btn_profile", "wait 1", "tap leaderboardBtn", "wait 2")) {
			LeaderboardItem[] rows = UnityEngine.Object.FindObjectsOfType<LeaderboardItem>();
			Assert.Equal(new[] { "2.", "1.", "2." }, rows.Select(r => r.textPosition.Text));
			Assert.Equal(new[] { "Guest", "Rival", "Guest" }, rows.Select(r => r.textUserAlias.Text));
		}
	}

	// ---- VS-points reward tiers ----

	[Fact]
	public void TheFirstVSRewardTierIsClaimedOnceAndNotOnceTheDayIsOver() {
		using (GameHost host = Run("tap banner/btn_profile", "wait 1", "tap winPointsBtn", "wait 2")) {
			// The countdown runs to the next daily reset, 00:00 UTC.
			TimeSpan left = DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow;
			Assert.InRange(TimeSpan.Parse(GameHost.TextOf("txtTime")), left - TimeSpan.FromSeconds(5), left + TimeSpan.FromSeconds(5));
			Assert.Equal("NeedMore", GameHost.TextOf("txt1"));
			host.Execute("tap btn_back");
			// Two online wins of 10 VS points each, accepted and posted as the result screen does.
			for (int i = 0; i < 2; i++) {
				Reward win = new Reward(0, 0, 10, 0, GameResultType.NormalWin, new Dictionary<string, int>(), new List<string>());
				Player.Instance.AcceptReward(win);
				Player.Instance.PostPlayerData(FightResult.Win, true, win);
				host.Execute("wait 1");
			}
			// Opened again in the same visit, the panel asks the server again.
			foreach (string c in new[] { "tap banner/btn_profile", "wait 1", "tap winPointsBtn", "wait 2" }) host.Execute(c);
			Assert.Equal(new[] { "Recive", "NeedMore" }, new[] { GameHost.TextOf("txt1"), GameHost.TextOf("txt2") });
			Assert.False(Logged(host, "couldn't be called"));
			host.Execute("tap btn_reward1");
			host.Execute("wait 1");
			Assert.Equal(Status(30, 5000), host.Status());
			Assert.Equal("1,0,0,0,0", (string)ServerProfile()["vsReward"]);
			// A second claim is refused, and so is the tier, unclaimed again, once the daily reset has taken its points.
			host.Execute("tap btn_reward1");
			host.Execute("wait 1");
			Assert.Equal(Status(30, 5000), host.Status());
			host.Server.SessionLifetime = TimeSpan.FromDays(2);
			host.Server.Elapse(24 * 3600);
			host.Execute("tap btn_reward1");
			host.Execute("wait 1");
			Assert.Equal(Status(30, 5000), host.Status());
			Assert.Equal(5000, (int)ServerProfile()["silver"]);
		}
	}

	// ---- change name ----

	[Fact]
	public void ANewNameIsStoredOnTheServerAndShownAfterARestart() {
		using (GameHost host = Run("tap banner/btn_profile", "wait 1", "tap changeName", "wait 1",
			"type nameInput Rex_77!", "tap okButton", "wait 2")) {
			Assert.Equal("Rex77", GameHost.TextOf("NameText"));
		}
		Assert.Equal("Rex77", (string)ServerProfile()["userAlias"]);
		using (GameHost host = StartTests.Run(data, "wait 3")) {
			Assert.Equal("Rex77", GameHost.TextOf("banner/text_playerName"));
		}
	}

	[Fact]
	public void ANameWithNoAllowedCharacterIsRefused() {
		using (GameHost host = Run("tap banner/btn_profile", "wait 1", "tap changeName", "wait 1", "type nameInput !!_??", "tap okButton", "wait 2")) {
			Assert.Equal("NAME IS EMPTY!", GameHost.TextOf("ChangeNamePanel(Clone)/infoText"));
			Assert.Equal(Color.red, UnityEngine.Object.FindObjectOfType<ChangeNamePanel>().infoText.Color);
			Assert.Equal("Guest", Player.Instance.UserAlias);
			Assert.Equal("Guest", (string)ServerProfile()["userAlias"]);
		}
	}

	// ---- sound and music ----

	[Fact]
	public void TheOptionPanelTurnsMusicAndSoundOff() {
		using (GameHost host = Run("tap banner/btn_profile", "wait 1", "tap option", "wait 2", "tap btn_music", "tap btn_sound", "wait 1")) {
			Assert.Equal("False", PlayerPrefs.GetString("MusicOn"));
			Assert.Equal("False", PlayerPrefs.GetString("SoundOn"));
			Assert.False(GlobalStateKeeper.Instance.IsSoundOn());
			host.Execute("tap btn_music");
			Assert.Equal("True", PlayerPrefs.GetString("MusicOn"));
		}
	}

	// ---- back key ----

	[Fact]
	public void TheBackKeyQuitsOnlyAfterYes() {
		using (GameHost host = Run("key Escape", "dialog 0", "wait 1")) {
			Assert.False(EngineHost.QuitRequested);
			Assert.False(host.Execute("key Escape") && host.Execute("dialog 1"));
			Assert.True(EngineHost.QuitRequested);
		}
	}

	// ---- the rules the jobs rest on ----

	[Fact]
	public void BuyingEarlyCostsEightHundredSilverPerMissingLevel() {
		using (GameHost host = Run(Infantry)) {
			// AE2: 600 silver, unlocked at level 2; the player is level 1.
			Assert.Equal("1400", GameHost.TextOf("UnitLockArea/text_cost_early"));
			host.Execute("tap btn_early");
			host.Execute("wait 1");
			Assert.Equal("1400", GameHost.TextOf("ItemInfoUI/payVal"));
		}
	}

	[Fact]
	public void ATechnologyAboveTheUnitsRankCannotBeUpgraded() {
		using (GameHost host = Run("tap btn_soldier", "wait 1", "tap tech3/myBtn", "wait 1")) {
			// AVOID opens at rank 2; the rifleman is rank 1.
			Assert.Equal("RANK 2 REQUIRED", GameHost.TextOf("item3/text_rankLimit"));
			host.Execute("tap item3/btn_upgrade");
			host.Execute("wait 1");
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(UpgradeConfirmPanel)));
			Assert.Equal(Status(30, 3000), host.Status());
		}
	}

	[Fact]
	public void AnExchangeWithTooLittleGoldAsksForMoreCrystal() {
		using (GameHost host = Run("tap banner/btn_silver", "wait 3", "tap SilverPack3/btn_exchange", "wait 1",
			"tap ConfirmExchange(Clone)/btn_ok", "wait 2")) {
			Assert.Equal("NOT ENOUGH CRYSTAL", GameHost.TextOf("MoreGold(Clone)/text_title"));
			Assert.Equal(Status(30, 3000), host.Status());
		}
	}

	// ---- rate the game ----

	/// <summary>From the stored profile: mission 1 attacked with a rifleman, one built every few seconds until the enemy
	/// camp falls (a win gives 50 exp), then the result screen's exp counter closed.</summary>
	static readonly string[] WinMission1 = new[] { "wait 3", "tap btn_play", "wait 1", "tap btn_mission", "wait 1", "tap 1/btn_choose",
		"wait 1", "tap 1/btn_attack", "wait 1", "tap AE1", "wait 1", "tap btn_attack", "wait 5" }
		.Concat(Enumerable.Range(0, 20).SelectMany(i => new[] { "tap AE1/button", "wait 4" }))
		.Concat(new[] { "wait 160", "tap btn_ok", "wait 2" }).ToArray();

	/// <summary>The OKs of the popups after a win that reaches level 3: level up, the achievement.</summary>
	static void CloseLevelThreePopups(GameHost host) {
		foreach (string c in new[] { "tap LevelUpUI(Clone)/btn_ok", "wait 1", "tap AchievementUnlocked(Clone)/btn_ok", "wait 1" }) host.Execute(c);
	}

	[Fact]
	public void AWinThatReachesLevelThreeAsksForARatingAndRateOpensTheRatingPage() {
		GuestWith("exp", 200);
		using (GameHost host = StartTests.Run(data, WinMission1)) {
			Assert.Equal("[1] country=USA gold=32 silver=3200 exp=250 level=3", host.Status());
			CloseLevelThreePopups(host);
			// The rating panel comes in just in front of the result screen.
			GameEndUI end = GameUIMgr.Instance.gameEndUI;
			Assert.Equal(end.transform.position - Vector3.forward * 6, end.commentUI.transform.position);
			host.Execute("tap rateBtn");
			host.Execute("wait 1");
			Assert.Equal("true", PlayerPrefs.GetString("IsRated"));
			Assert.Single(host.Log, l => l.StartsWith("OpenURL: http://127.0.0.1:") && l.EndsWith("/Rate_Android.php"));
			Assert.Equal(new Vector3(1000, 2000, 0), end.commentUI.transform.position);
		}
	}

	[Fact]
	public void APlayerWhoHasRatedIsNotAskedAgain() {
		GuestWith("exp", 200, () => PlayerPrefs.SetString("IsRated", "true"));
		using (GameHost host = StartTests.Run(data, WinMission1)) {
			Assert.Equal("[1] country=USA gold=32 silver=3200 exp=250 level=3", host.Status());
			CloseLevelThreePopups(host);
			Assert.Null(GameHost.FindControl("commentUI/rateBtn"));
		}
	}

	[Fact]
	public void RateTakesNoTapUntilTheGameAsks() {
		using (GameHost host = Run("tap btn_play", "wait 1", "tap btn_mission", "wait 1", "tap 1/btn_choose", "wait 1", "tap 1/btn_attack",
			"wait 1", "tap AE1", "wait 1", "tap btn_attack", "wait 8", "tap btn_pause", "tap btn_Quit", "wait 8", "tap btn_ok", "wait 2", "tap rateBtn", "wait 1")) {
			// The result screen is up, its rating panel parked off screen: a lost level-1 battle asks for no rating.
			Assert.NotNull(GameHost.FindControl("gameEndUI/btn_home"));
			Assert.False(PlayerPrefs.HasKey("IsRated"));
			Assert.DoesNotContain(host.Log, l => l.StartsWith("OpenURL:"));
		}
	}
}
