using System;
using System.IO;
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
