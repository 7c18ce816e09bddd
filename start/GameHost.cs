// The start: plays the engine's part. It creates the boot scene's persistent objects, builds each scene's root
// objects when the scripts load it, runs the game-server stand-in and the frame loop, and turns typed commands
// into taps, keys and waits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameHost : IDisposable {
	/// <summary>The build's scenes: the named ones, then the scenes of the shipped missions (MissionManager.MissionMappingLevel).</summary>
	public static readonly string[] SceneOrder = { "Boot", "Welcome", "Main_New", "Loading", "Tutorial", "NetLevel01",
		"1", "2", "3", "endless", "resouceLimit", "timeLimit" };
	public GameServer Server;
	public readonly List<string> Log = new List<string>();
	/// <summary>The scene built last; an additive load (a mission after Loading) leaves the engine's loaded level as it was.</summary>
	public string Scene;
	public TextWriter Out = Console.Out;

	/// <summary>Sets the engine up over the repository's Resources and the given data folder, and starts the server.</summary>
	public GameHost(string dataPath, string serverVersion = null) {
		NewProcess();
		EngineHost.ResourcesPath = Path.Combine(FindRoot(), "Resources");
		EngineHost.DataPath = dataPath;
		Directory.CreateDirectory(dataPath);
		EngineHost.Scenes = SceneOrder;
		EngineHost.SceneBuilder = name => { Scene = name; Scenes.Build(name); };
		EngineHost.OnLog = (text, type) => Log.Add(text);
		AppConfig config = Resources.Load("Data/AppConfig") as AppConfig;
		Keys keys = Resources.Load("Data/Keys") as Keys;
		// GAME_PORT moves the loopback server (and the addresses the game asks) to another port, so runs may go side by side.
		string port = Environment.GetEnvironmentVariable("GAME_PORT");
		if (!string.IsNullOrEmpty(port)) {
			config.host_url = new UriBuilder(config.host_url) { Port = int.Parse(port) }.Uri.ToString();
			config.gate_url = new UriBuilder(config.gate_url) { Port = int.Parse(port) }.Uri.ToString();
		}
		Server = new GameServer(new Uri(config.host_url).Port, serverVersion ?? config.current_game_build_version,
			keys.profileKey, Path.Combine(dataPath, "server"));
		Server.Start();
	}

	/// <summary>
	/// A launch in a process that ran the game before (the tests) starts as a new process would: a clean engine and
	/// network, no event handlers left of the objects that are gone, the plain singletons made anew, the singletons that
	/// a quit switched off switched on again, and no product list cached by the shop.
	/// </summary>
	public static void NewProcess() {
		EngineHost.Reset();
		PhotonNetwork.Reset();
		const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
		System.Collections.IDictionary events = (System.Collections.IDictionary)Type.GetType("MessengerInternal, Game").GetField("eventTable", statics).GetValue(null);
		foreach (object key in events.Keys.Cast<object>().ToList()) events[key] = Living((Delegate)events[key]);
		foreach (Type t in typeof(GameController).Assembly.GetTypes()) {
			if (t.ContainsGenericParameters) continue;
			foreach (System.Reflection.FieldInfo f in t.GetFields(statics)) {
				if (f.IsInitOnly || f.IsLiteral) continue;
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, Living((Delegate)f.GetValue(null)));
				// A plain singleton (its pools held objects of the last run) is made anew when next asked for.
				else if (f.FieldType == t && !typeof(MonoBehaviour).IsAssignableFrom(t) && f.Name.TrimStart('_').ToLower().StartsWith("inst")) f.SetValue(null, null);
			}
		}
		foreach (Type t in new[] { typeof(GlobalStateKeeper), typeof(PlayerCommander2D) }) t.GetField("isPlaying", statics).SetValue(null, true);
		typeof(ShopUI).GetField("productInformation", statics).SetValue(null, null);
	}

	// The handlers of a delegate whose objects are still there.
	static Delegate Living(Delegate d) {
		if (d == null) return null;
		return Delegate.Combine(d.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object) || (UnityEngine.Object)h.Target != null).ToArray());
	}

	/// <summary>
	/// The boot scene. Its LevelManager checks for a signed build and quits, as none exists here; so by default
	/// the run begins behind that check: the persistent objects, the data managers LevelManager.Start wakes, and
	/// the Welcome scene it loads.
	/// </summary>
	public void Boot(bool withGenuineCheck = false) {
		Scenes.Build("Boot");
		if (withGenuineCheck) {
			new GameObject("LevelManager").AddComponent<LevelManager>();
			EngineHost.Frame();
			return;
		}
		MissionManager.Instance.Awake();
		TechnologyManager.Instance.Awake();
		PrepareBatttleManager.Instance.Awake();
		BasicAttrManager.instance.Awake();
		GPGManager._inst.ConnectToGooglePlayGames();
		Application.LoadLevel("Welcome");
		EngineHost.Frame();
	}

	/// <summary>Runs one typed command; false when it asks to quit.</summary>
	public bool Execute(string line) {
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		switch (w[0]) {
		case "quit":
			return false;
		case "wait":
			EngineHost.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "tap":
			AutoSpriteControlBase control = FindControl(w[1]);
			if (control == null) Out.WriteLine("No control " + w[1]);
			else if (!control.Tap()) Out.WriteLine("Tap on " + w[1] + " ignored");
			EngineHost.Frame();
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
			EngineHost.Frame();
			break;
		case "dialog":
			EtceteraPlatformBinding.AnswerPending(int.Parse(w[1]));
			EngineHost.Frame();
			break;
		case "pause":
			// The app in the background for SECONDS of real time; the server's clock moves on as well.
			float away = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture);
			Server.Elapse(away);
			EngineHost.Background(away);
			EngineHost.Frame();
			break;
		case "type":
			// Typed text: the field's validation sees it as it would a keyboard's.
			UITextField field = FindControl(w[1]) as UITextField;
			if (field == null) Out.WriteLine("No text field " + w[1]);
			else field.Text = string.Join(" ", w.Skip(2));
			EngineHost.Frame();
			break;
		case "touch":
			// A one-finger tap at a screen point.
			FingerGestures.FeedTap(new Vector2(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture)));
			EngineHost.Frame();
			break;
		case "drag":
			// A one-finger drag between two screen points.
			float[] d = w.Skip(1).Take(4).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			FingerGestures.FeedDrag(new Vector2(d[0], d[1]), new Vector2(d[2], d[3]));
			EngineHost.Frame();
			break;
		case "release":
			// A finger pressed on the control, dragged off it and lifted at a screen point (a support card aimed at the field).
			AutoSpriteControlBase card = FindControl(w[1]);
			Vector3 at = new Vector3(float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture), 0);
			if (card == null) Out.WriteLine("No control " + w[1]);
			else if (!card.Touch(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero) || !card.Touch(POINTER_INFO.INPUT_EVENT.DRAG, at) || !card.Touch(POINTER_INFO.INPUT_EVENT.RELEASE_OFF, at)) Out.WriteLine("Touch on " + w[1] + " ignored");
			EngineHost.Frame();
			break;
		case "swipe":
			// A two-finger swipe from the screen's centre: Right, Left, Up or Down.
			FingerGestures.FeedSwipe(new Vector2(Screen.width / 2, Screen.height / 2), (FingerGestures.SwipeDirection)Enum.Parse(typeof(FingerGestures.SwipeDirection), w[1]));
			EngineHost.Frame();
			break;
		case "show":
			// What a label shows: the text of the active label or control whose path ends with the name.
			Out.WriteLine(w[1] + ": " + (TextOf(w[1]) ?? "(none)"));
			break;
		default:
			Out.WriteLine("Unknown command: " + line);
			break;
		}
		if (EngineHost.QuitRequested) {
			Out.WriteLine("The game quit.");
			return false;
		}
		Out.WriteLine(Status());
		return true;
	}

	public string Status() {
		Player p = Player.Instance;
		string figures = p == null || !p.IsLoadedProfile ? "no profile" : string.Format("country={0} gold={1} silver={2} exp={3} level={4}",
			p.Country, p.Gold, p.Silver, p.Exp, p.Level);
		return "[" + Scene + "] " + figures;
	}

	/// <summary>
	/// The active control whose object's path ends with the given name or path (e.g. "btn_guest", "USA/btn_choose"), among
	/// those a finger could touch: a UI camera of the scene sees it on screen.
	/// </summary>
	public static AutoSpriteControlBase FindControl(string path) {
		return EngineHost.AllObjects.Where(go => go.activeInHierarchy && PathOf(go).EndsWith("/" + path) && UIManager.instance.Sees(go))
			.Select(go => go.GetComponent<AutoSpriteControlBase>()).FirstOrDefault(c => c != null);
	}

	/// <summary>The text of the active label (SpriteText, SysFontText) or control whose object's path ends with the name.</summary>
	public static string TextOf(string path) {
		foreach (GameObject go in EngineHost.AllObjects.Where(o => o.activeInHierarchy && PathOf(o).EndsWith("/" + path))) {
			SpriteText s = go.GetComponent<SpriteText>();
			if (s != null) return s.Text;
			SysFontText f = go.GetComponent<SysFontText>();
			if (f != null) return f.Text;
			AutoSpriteControlBase c = go.GetComponent<AutoSpriteControlBase>();
			if (c != null) return c.Text;
		}
		return null;
	}

	static string PathOf(GameObject go) {
		string path = "";
		for (Transform t = go.transform; t != null; t = t.parent) path = "/" + t.name + path;
		return path;
	}

	static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "") {
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) }) {
			for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir)) {
				if (File.Exists(Path.Combine(dir, "Resources", "Data", "AppConfig.asset"))) return dir;
			}
		}
		throw new DirectoryNotFoundException("Resources/Data/AppConfig.asset not found above the working folder");
	}

	public void Dispose() {
		Server.Stop();
	}
}
