/*
 * Tests the game's core pieces on a TestHost: the static messenger, the shared GlobalStateKeeper
 * flags, the data-file encoding, commander levels from the exp table, unit figures parsed under
 * another culture, and the result screen's counters and rows. Each test that changes shared state
 * puts it back before it ends, so later tests start from the same state.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests : TestHost {
	[Fact]
	public void BroadcastReachesListenersButNotARemovedOne() {
		int kept = 0, removed = 0;
		Callback<int> keep = v => kept += v, drop = v => removed += v;
		Messenger<int>.AddListener("TestScore", keep);
		Messenger<int>.AddListener("TestScore", drop);
		Messenger<int>.RemoveListener("TestScore", drop);
		Messenger<int>.Broadcast("TestScore", 5);
		// The broadcast has already run, so removing keep only empties the static "TestScore" list
		// for other tests.
		Messenger<int>.RemoveListener("TestScore", keep);
		Assert.Equal(5, kept);
		Assert.Equal(0, removed);
	}

	[Fact]
	public void StateFlagsAreEnteredTestedAndLeft() {
		GlobalStateKeeper keeper = GlobalStateKeeper.Instance;
		keeper.EnterState(GameState.IS_ONLINE_MODE | GameState.PHOTON);
		Assert.True(keeper.IsInState(GameState.PHOTON));
		Assert.True(keeper.IsPVP());
		// With ROBOT added to the online flags, IsPVP turns false, so it checks more than PHOTON
		// alone.
		keeper.EnterState(GameState.ROBOT);
		Assert.False(keeper.IsPVP());
		// The flags combine with |, so one ExitState clears all three from the shared singleton.
		keeper.ExitState(GameState.IS_ONLINE_MODE | GameState.PHOTON | GameState.ROBOT);
		Assert.False(keeper.IsInState(GameState.IS_ONLINE_MODE));
	}

	[Fact]
	public void DataFilesRoundTripThroughTheGamesOwnEncoding() {
		string text = "{\"AE1\": \"1 2 3\"}";
		// The same key is used both ways, so the decoded text must equal the input exactly.
		Assert.Equal(text, Util.UnzipAndDecode(Util.EncodeAndZip(text, "k3y"), "k3y"));
	}
}

public class CommanderLevelTests : TestHost {
	[Fact]
	public void PlayerLevelFollowsTheCommanderLevelData() {
		Player player = new GameObject("Player").AddComponent<Player>();
		// level3 is the total exp at level 3. One point short leaves level 2, and the last point
		// gives level 3.
		int level3 = BasicAttrManager.instance.GetTotalCmdExpAtLevel(3);
		Assert.False(player.AddExp(-1));
		player.AddExp(level3 - 1);
		Assert.Equal(2, player.Level);
		player.AddExp(1);
		Assert.Equal(3, player.Level);
		Assert.Equal(BasicAttrManager.instance.GetTotalCmdExpAtLevel(4) - level3, DataUtil.GetCmdLevelUpExp(3));
		// Twice the maximum exp still stops at the level of the maximum.
		player.AddExp(DataUtil.GetMaxCmdExp() * 2);
		Assert.Equal(DataUtil.GetCmdLevel(DataUtil.GetMaxCmdExp()), player.Level);
	}
}

public class UnitDataTests : TestHost {
	/// <summary>A device whose culture writes a decimal comma reads the units' figures as any other device.</summary>
	[Fact]
	public void UnitFiguresReadTheSameUnderADecimalCommaCulture() {
		BasicAttrManager attrs = BasicAttrManager.instance;
		string Figures() => string.Join(";", attrs.GetCodeList(Country.USA).Concat(attrs.GetCodeList(Country.DE)).Select(code => {
			AttackAttr a = attrs.GetAttackAttr(code);
			BasicAttr b = attrs.GetBasicAttr(code);
			// Invariant formatting makes the comparison string itself culture-free, so only the
			// parsing in LoadUnitGeneralData can differ.
			return System.FormattableString.Invariant($"{a.rate} {a.sparkOneBulletInterval} {a.apt} {a.power[0]} {a.power[1]} {a.power[2]} {b.moveSpeed} {b.coolingTime} {b.armor} {b.avoid} {b.cri}");
		}));
		string figures = Figures();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			attrs.LoadUnitGeneralData();
			Assert.Equal(figures, Figures());
		} finally {
			// Restoring the culture in finally keeps a failed assert from leaking de-DE into other
			// tests.
			CultureInfo.CurrentCulture = culture;
		}
	}
}

/// <summary>The result screen's counters and sub-mission rows.</summary>
public class ResultScreenTests : TestHost {
	[Fact]
	public void ACounterStartedFromTheLastOnesCallbackRunsToItsEnd() {
		SpriteText text = new GameObject("Text_ExpAdd").AddComponent<SpriteText>();
		// The second counter starts from the first one's finish callback and must still run from
		// 10 to 30.
		NumberIncreaseEffect.IncreaseAddOnSpriteText(text, 0, 10, 1f, () => NumberIncreaseEffect.IncreaseToOnSpriteText(text, 10, 30, 1f, null));
		EngineHost.Run(3);
		Assert.Equal("30", text.Text);
	}

	[Fact]
	public void ARowClearedByANullResultShowsALaterResult() {
		SubMissionResult row = new GameObject("subMission0").AddComponent<SubMissionResult>();
		row.Init(null, 0);
		// This run lets the null Init's clearing take effect before the row is filled again.
		EngineHost.Run(1);
		row.Init(new MissionEndSubResult { subtask = new MissionSubtask { subtaskType = SubtaskType.KillNumber, _value = 5 }, isCompleted = true }, 0);
		EngineHost.Run(1);
		Assert.False(row.text_description.IsHidden());
		Assert.False(row.ps_star.IsHidden());
	}
}
