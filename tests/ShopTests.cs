/*
 * Plays scripted sessions through GameHost and checks the gold shop, the bundle and unit offers,
 * interstitial ads, analytics events, the client version check and the session timeout. Each test
 * starts a host on the test data with "wait", "tap" and "pause" commands, usually after ShopMenu's
 * guest sign-in as USA. It then reads the host's log and status line, the server's profile and the
 * call lists kept by the ad and analytics bindings. A purchase is armed with
 * GoogleIAB.TestCompleteNextPurchase before the buy tap; without that, the tap ends in the
 * Purchase Failed dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Buying gold, the offers, ads and analytics, the version and session guard; through the start.</summary>
public class ShopTests : GameTest {
	/// <summary>
	/// Signs in as a guest, picks USA and closes the panel that follows, with waits between the
	/// taps.
	/// </summary>
	static readonly string[] ShopMenu = { "wait 1", "tap btn_guest", "wait 1", "tap USA/btn_choose", "wait 5", "tap closeButton", "wait 1" };

	public ShopTests() {
		// These call logs are shared across tests, so each test starts with them empty.
		ChartBoostAndroid.Calls.Clear();
		EasyAnalytics.Instance.Calls.Clear();
		EtceteraPlatformBinding.PendingAlerts.Clear();
	}

	static GameHost Run(string data, params string[] commands) {
		return StartTests.Run(data, ShopMenu.Concat(commands).ToArray());
	}

	/// <summary>A returning player who has answered the tutorial question, entering the main menu again.</summary>
	GameHost Return(Action<GameHost> before = null) {
		// The first session is disposed before the second starts, and before runs while it is
		// still open; what both leave in PlayerPrefs is seen by the second start.
		using (GameHost first = Run(data)) {
			PersistentDataHelper.RecordTryTutorial();
			if (before != null) before(first);
		}
		return StartTests.Run(data, "wait 5");
	}

	// ---- buy gold ----

	[Fact]
	public void AnUnpaidGoldPurchaseFailsAndAddsNoGold() {
		// No purchase is armed, so the buy tap fails and gold stays 30 on both the client and the
		// server.
		using (GameHost host = Run(data, "tap btn_gold", "wait 1", "tap DiamondPack1/btn_purchase", "wait 1")) {
			IAP_Item pack = UnityEngine.Object.FindObjectsOfType<IAP_Item>().Single(i => i.product == IAPProductName.DiamondPack1);
			Assert.Equal("$0.99", pack.text_Cost.Text);
			Assert.Equal("10", pack.text_Value.Text);
			Assert.Contains("Dialog: Purchase Failed |  | [OK]", host.Log);
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.Equal(30, (int)ServerProfile()["gold"]);
		}
	}

	[Fact]
	public void APaidGoldPurchaseIsGrantedByTheServersReceiptCheck() {
		using (GameHost host = Run(data, "tap btn_gold", "wait 1")) {
			// A non-empty signature passes the server's receipt check, and DiamondPack2 then adds
			// 55 gold, from 30 to 85.
			GoogleIAB.TestCompleteNextPurchase("order-1", "signature");
			host.Execute("tap DiamondPack2/btn_purchase");
			host.Execute("wait 1");
			Assert.Equal("[Main_New] country=USA gold=85 silver=3000 exp=0 level=1", host.Status());
			Assert.Equal(85, (int)ServerProfile()["gold"]);
			Assert.Contains("ConsumePurchaseSucceededEvent", host.Log);
			string sku = IAPProductManager.Inst.GetProductIdentifier(IAPProductName.DiamondPack2);
			Assert.Contains("sendEventWith(IAP_ANDROID, Success_Buy, " + sku + ", 0)", EasyAnalytics.Instance.Calls);
		}
	}

	[Fact]
	public void AReceiptTheServerRefusesGrantsNothingAndStaysUnconsumed() {
		using (GameHost host = Run(data, "tap btn_gold", "wait 1")) {
			// An empty signature is refused, so gold stays 30 and the purchase is never consumed.
			GoogleIAB.TestCompleteNextPurchase("order-2", "");
			host.Execute("tap DiamondPack1/btn_purchase");
			host.Execute("wait 1");
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.DoesNotContain("ConsumePurchaseSucceededEvent", host.Log);
		}
	}

	// ---- offers ----

	[Fact]
	public void TheOfferButtonShowsTheStarterBundleWhoseUnpaidPurchaseAddsNothing() {
		using (GameHost host = MainMenu("tap btn_push", "wait 1", "tap BundlePackUI/btn_buy", "wait 1")) {
			BundlePackUI bundle = UnityEngine.Object.FindObjectOfType<BundlePackUI>();
			Assert.Equal("Starter Bundle", bundle.titleText.Text);
			Assert.Equal("$2.99", bundle.priceText.Text);
			Assert.Contains("Dialog: Purchase Failed |  | [OK]", host.Log);
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
		}
	}

	[Fact]
	public void ALevelFourGuestIsOfferedTheVeteranBundleWithTheFighter() {
		// With exp 450 the offer is the Veteran Bundle at $4.99, where a new guest gets the
		// Starter Bundle at $2.99.
		GuestWith("exp", 450);
		using (GameHost host = StartTests.Run(data, "wait 3", "tap btn_push", "wait 1")) {
			BundlePackUI bundle = UnityEngine.Object.FindObjectOfType<BundlePackUI>();
			Assert.Equal("Veteran Bundle", bundle.titleText.Text);
			Assert.Equal("$4.99", bundle.priceText.Text);
			Assert.Equal(LanguageManager.Inst.GetText("AF5"), bundle.bundleName.Text);
		}
	}

	[Fact]
	public void ABoughtBundleBringsItsUnitAndTheOfferButtonGoes() {
		using (GameHost host = MainMenu("tap btn_push", "wait 1")) {
			GoogleIAB.TestCompleteNextPurchase("order-3", "signature");
			host.Execute("tap BundlePackUI/btn_buy");
			host.Execute("wait 1");
			// The bundle adds 50 gold (30 to 80), 5000 silver (3000 to 8000) and one AE2, and
			// after that the offer button ignores taps.
			Assert.Equal("[Main_New] country=USA gold=80 silver=8000 exp=0 level=1", host.Status());
			Assert.Equal(1, Player.Instance.UnitCapacity("AE2"));
			Assert.Equal(IAPProductName.Null, UnityEngine.Object.FindObjectOfType<Push>().currentProductName);
			Assert.Equal("Tap on btn_push ignored", Tap(host, "btn_push"));
		}
	}

	[Fact]
	public void TheBundleShowsByItselfOnlyAfterHalfAnHour() {
		// A last automatic show 10 minutes back is too recent; at 31 minutes back the bundle
		// shows, and the stored time is reset to about now.
		using (GameHost host = Return(h => PlayerPrefs.SetString("LastBundlePackAutoShowTime", DateTime.Now.AddMinutes(-10).ToString()))) {
			Assert.False(BundleShown());
		}
		using (GameHost host = Return(h => PlayerPrefs.SetString("LastBundlePackAutoShowTime", DateTime.Now.AddMinutes(-31).ToString()))) {
			Assert.True(BundleShown());
			Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastBundlePackAutoShowTime")) < TimeSpan.FromMinutes(1));
		}
	}

	[Fact]
	public void AUnitOfferStartsTwentyMinutesAfterTheFirstPlayAndLastsThreeDays() {
		using (GameHost host = Return()) {
			Assert.True(PlayerPrefs.HasKey("FirstPlayTime"));
			Assert.False(PlayerPrefs.HasKey("LastUnitName"));
			// Moving the first play 21 minutes back passes the twenty-minute mark, so the next
			// start picks AE2 with three days left.
			PlayerPrefs.SetString("FirstPlayTime", DateTime.Now.AddMinutes(-21).ToString());
		}
		using (GameHost host = StartTests.Run(data, "wait 5")) {
			Push push = UnityEngine.Object.FindObjectOfType<Push>();
			Assert.Equal("AE2", push.CurrentUnitNameWithContry);
			Assert.Equal("1", PlayerPrefs.GetString("LastUnitName"));
			Assert.Equal("3 Days", push.GetTimeLeft());
			// It shows by itself on the unit's info panel, at its gold price.
			Assert.Equal("80", GameHost.TextOf("ItemInfoUI/payVal"));
		}
	}

	// ---- ads and analytics ----

	[Fact]
	public void TheMainMenuShowsTheCachedInterstitialOnALaterVisitAndAnalyticsHearTheLaunch() {
		using (GameHost host = Return(h => {
			// A first visit's name panel and tutorial question come first: no interstitial over them.
			Assert.DoesNotContain("showInterstitial()", ChartBoostAndroid.Calls);
			// Clearing here leaves only the second session's calls for the ordered check below.
			ChartBoostAndroid.Calls.Clear();
		})) {
			Assert.Equal(new[] { "init(YOUR_CHARTBOOST_APP_ID, YOUR_CHARTBOOST_APP_SIGNATURE)", "onStart()", "cacheInterstitial()",
				"hasCachedInterstitial()", "showInterstitial()" }, ChartBoostAndroid.Calls);
			Assert.Contains("ChartBoost: interstitial shown", host.Log);
			Assert.Equal("trackerWithTrackingId(YOUR_TRACKING_ID)", EasyAnalytics.Instance.Calls[0]);
			Assert.Contains(EasyAnalytics.Instance.Calls, c => c.StartsWith("sendEventWith(Launch, Android, "));
		}
	}

	[Fact]
	public void NoAdForAPlayerWhoseProfileTurnsAdsOff() {
		using (GameHost host = Run(data)) {
			PersistentDataHelper.RecordTryTutorial();
		}
		string file = Path.Combine(data, "server", "server-profiles.json");
		// The text replace matches only "adShow":1 written without spaces; after it, the next
		// start never asks for a cached interstitial.
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"adShow\":1", "\"adShow\":0"));
		ChartBoostAndroid.Calls.Clear();
		using (GameHost host = StartTests.Run(data, "wait 5")) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.DoesNotContain("hasCachedInterstitial()", ChartBoostAndroid.Calls);
		}
	}

	[Fact]
	public void NoAdDuringTheMenuGuide() {
		using (GameHost host = Return(h => {
			// With the tutorial still to be played, the menu guide runs and the ad calls stop
			// after caching, with no check or show.
			PersistentDataHelper.RecordRealyPlayTutorial();
			ChartBoostAndroid.Calls.Clear();
		})) {
			Assert.True(GuideManager._inst.inGuide);
			Assert.Equal(new[] { "init(YOUR_CHARTBOOST_APP_ID, YOUR_CHARTBOOST_APP_SIGNATURE)", "onStart()", "cacheInterstitial()" }, ChartBoostAndroid.Calls);
		}
	}

	// ---- version and session guard ----

	[Fact]
	public void AnOutdatedClientGetsTheUpdateAlert() {
		// Built and booted by hand, with no ShopMenu taps, so the version mismatch leaves the
		// Welcome screen with no profile.
		using (GameHost host = new GameHost(data, "9.9")) {
			host.Out = TextWriter.Null;
			host.Boot();
			host.Execute("wait 1");
			Assert.Contains("client version Not Match, need download new version", host.Log);
			Assert.Contains("Dialog: Update Required | An updated version is required to continue playing. | [Get It Now!]", host.Log);
			Assert.Equal("[Welcome] no profile", host.Status());
		}
	}

	[Fact]
	public void ALapsedSessionSignsThePlayerOutToWelcome() {
		using (GameHost host = Run(data, "pause 700", "wait 1", "pause 1500", "wait 1", "tap InfoBoxUI(Clone)/btn_close", "wait 2")) {
			Assert.Equal("[Welcome] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
			Assert.False(PlayerPrefs.HasKey("AccountType"));
		}
	}

	[Fact]
	public void TheLoginIsCheckedOnlyAfterTenMinutesAway() {
		using (GameHost host = Run(data)) {
			// With a one-minute lifetime any check finds the session over, so only the time away
			// decides whether the info box appears: not after 300, but after 700.
			host.Server.SessionLifetime = TimeSpan.FromMinutes(1);
			host.Execute("pause 300");
			host.Execute("wait 1");
			Assert.Null(GameHost.FindControl("InfoBoxUI(Clone)/btn_close"));
			host.Execute("pause 700");
			host.Execute("wait 1");
			Assert.NotNull(GameHost.FindControl("InfoBoxUI(Clone)/btn_close"));
		}
	}

	static bool BundleShown() {
		// Vector3 == allows a tiny distance, so the panel counts as shown when it sits at the
		// focus point.
		return OutUIMgr.Instance.bundlePackUI.transform.position == OutUIMgr.Instance.FocusPosition;
	}

	static string Tap(GameHost host, string name) {
		// Captures the output of one command and returns its first line without trailing
		// whitespace; Out is then set to TextWriter.Null, not to any earlier writer.
		StringWriter w = new StringWriter();
		host.Out = w;
		host.Execute("tap " + name);
		host.Out = TextWriter.Null;
		return w.ToString().Split('\n')[0].TrimEnd();
	}
}
