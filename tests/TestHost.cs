using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the engine stand-in before each test, with the repository's Resources and a fresh data folder.</summary>
public abstract class TestHost : IDisposable {
	public static readonly string Root = FindRoot();

	protected TestHost() {
		GameHost.NewProcess();
		EngineHost.ResourcesPath = Path.Combine(Root, "Resources");
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.DataPath);
	}

	public virtual void Dispose() {
		EngineHost.Reset();
	}

	static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "") {
		return Path.GetDirectoryName(Path.GetDirectoryName(source));
	}
}

/// <summary>A test of the game through the start (GameHost), in a data folder of its own for the prefs and the server's store.</summary>
public abstract class GameTest : IDisposable {
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>A new guest picks USA, reaches the main menu and keeps the guest name offered there (its panel lies over the menu).</summary>
	protected static readonly string[] Guest = { "wait 1", "tap btn_guest", "wait 1", "tap USA/btn_choose", "wait 3", "tap closeButton", "wait 1" };
	/// <summary>The same, then the first visit's other question answered (no tutorial).</summary>
	protected static readonly string[] ToMainMenu = Guest.Concat(new[] { "tap AskTutorialsPanel(Clone)/btn_close", "wait 1" }).ToArray();

	/// <summary>
	/// The main menu of a returning player: the first visit (ToMainMenu) ends in the menu guide, which holds every button
	/// but the one it points at, so the player comes back in a second launch; then the commands.
	/// </summary>
	protected GameHost MainMenu(params string[] commands) {
		StartTests.Run(data, ToMainMenu).Dispose();
		return StartTests.Run(data, new[] { "wait 3" }.Concat(commands).ToArray());
	}

	/// <summary>A new guest, one of whose figures (exp, silver) is then set in the server's store; the next start loads it.</summary>
	protected void GuestWith(string figure, int value, Action beforeQuit = null) {
		using (GameHost host = StartTests.Run(data, "wait 1", "tap btn_guest", "wait 1", "tap USA/btn_choose", "wait 3")) {
			if (beforeQuit != null) beforeQuit();
		}
		string file = Path.Combine(data, "server", "server-profiles.json");
		File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"" + figure + "\":\\d+,", "\"" + figure + "\":" + value + ","));
	}

	public virtual void Dispose() {
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	protected static string[] Concat(params string[][] parts) {
		return parts.SelectMany(p => p).ToArray();
	}

	protected static bool Logged(GameHost host, string text) {
		return host.Log.Any(l => l.Contains(text));
	}

	/// <summary>The guest's profile for a country as the server stand-in stored it.</summary>
	protected JsonObject ServerProfile(string country = "1") {
		JsonObject profiles = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "server-profiles.json")))["profiles"].AsObject();
		return profiles.Single().Value[country].AsObject();
	}
}
