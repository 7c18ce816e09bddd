/*
 * Drives the start scenes headlessly through GameHost and checks the status line each path ends
 * on, with Run booting a host and replaying scripted commands.
 */
using System;
using System.IO;
using Xunit;

/// <summary>Boot, sign in as a guest, pick a country, reach the main menu; through the start's scenes.</summary>
public class StartTests : GameTest {

	public static GameHost Run(string data, params string[] commands) {
		GameHost host = new GameHost(data);
		host.Out = TextWriter.Null;
		host.Boot();
		// Commands run in order after Boot, and the caller owns and disposes the returned host.
		foreach (string c in commands) host.Execute(c);
		return host;
	}

	[Fact]
	public void GuestPicksACountryAndComesBackToTheSameProfile() {
		using (GameHost host = Run(data, "wait 1", "tap btn_guest", "wait 1", "tap USA/btn_choose", "wait 3")) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
		}
		// A fresh host over the same data, with no taps, must reach the profile saved by the first
		// run.
		using (GameHost host = Run(data, "wait 3")) {
			Assert.Equal("[Main_New] country=USA gold=30 silver=3000 exp=0 level=1", host.Status());
		}
	}

	[Fact]
	public void ANationThatIsNotOpenIsRefused() {
		using (GameHost host = Run(data, "wait 1", "tap btn_guest", "wait 1", "tap UK/btn_choose", "wait 3")) {
			Assert.Equal("[Welcome] no profile", host.Status());
		}
	}

	[Fact]
	public void TheBootSceneQuitsWithoutASignedBuild() {
		using (GameHost host = new GameHost(data)) {
			host.Out = TextWriter.Null;
			// Booting with true must leave a quit request on the engine.
			host.Boot(true);
			Assert.True(UnityEngine.EngineHost.QuitRequested);
		}
	}
}
