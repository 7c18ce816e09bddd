// Stand-in for the Unity engine: Application (platform, scene loading, quitting, log callback) and device facts.
using System;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public sealed class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		/// <summary>
		/// Fixed to Android on any machine; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static bool genuineCheckAvailable { get { return true; } }
		// No signed build exists here, so the check never passes.
		public static bool genuine { get { return false; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		/// <summary>
		/// These three paths share one host folder; Unity gives separate persistent, cache and data
		/// locations.
		/// </summary>
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string temporaryCachePath { get { return EngineHost.DataPath; } }
		public static string dataPath { get { return EngineHost.DataPath; } }
		/// <summary>
		/// Both are only stored; Unity acts on them, but here frames come only from EngineHost.Run
		/// and Frame.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }

		public static bool isLoadingLevel { get { return EngineHost.loadingLevel; } }
		public static int loadedLevel { get { return EngineHost.loadedLevel; } }
		public static string loadedLevelName { get { return EngineHost.loadedLevelName; } }
		public static int levelCount { get { return EngineHost.Scenes.Length; } }

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, -1, false); }
		public static void LoadLevel(int index) { EngineHost.RequestLoad(null, index, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLoad(levelName, -1, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.RequestLoad(null, index, false); }
		public static void LoadLevelAdditive(string levelName) { EngineHost.RequestLoad(levelName, -1, true); }
		public static void LoadLevelAdditive(int index) { EngineHost.RequestLoad(null, index, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestLoad(levelName, -1, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return EngineHost.RequestLoad(null, index, true); }

		// Logged, as a native dialog is, so a run shows the page the game opens.
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; }

		// As in the engine, one handler at a time; null removes it.
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallback = handler; }
	}

	public sealed class Screen {
		/// <summary>
		/// Size and dpi are fixed, where Unity reports the device's display.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static float dpi { get { return 160f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class SystemInfo {
		/// <summary>
		/// Each value is the same fixed string on every run; Unity reads them from the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "0f1e2d3c4b5a69788796a5b4c3d2e1f0"; } }
		public static string deviceModel { get { return "Generic Android Device"; } }
		public static string deviceName { get { return "android"; } }
		public static string operatingSystem { get { return "Android OS 4.4"; } }
	}

	public sealed class Handheld {
		static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;
		public static bool activityIndicatorShown { get; private set; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { style = s; }
		public static AndroidActivityIndicatorStyle GetActivityIndicatorStyle() { return style; }
		public static void StartActivityIndicator() { activityIndicatorShown = style != AndroidActivityIndicatorStyle.DontShow; }
		public static void StopActivityIndicator() { activityIndicatorShown = false; }
		/// <summary>
		/// Does nothing here; in Unity it vibrates the device.
		/// </summary>
		public static void Vibrate() { }
	}

	public struct LayerMask {
		/// <summary>
		/// A fixed table, where Unity takes layer names from the project settings.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "GUI", "Guide", "A", "B" };
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int v) { LayerMask m = new LayerMask(); m.mask = v; return m; }
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(names, layerName);
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) {
			int m = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}
}
