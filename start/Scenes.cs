// The start's scenes: the root objects each scene holds, created as the engine would load them from a scene
// file (fields that the inspector would wire are set before Awake).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes {
	public static void Build(string name) {
		switch (name) {
		case "Boot": Boot(); break;
		case "Welcome": Welcome(); break;
		case "Main_New": MainNew(); break;
		default:
			if (!BuildOther(name)) Debug.LogWarning("The start has no scene named " + name);
			break;
		}
	}

	static void Boot() {
		// A scene's objects carry all their components before any Awake runs.
		GameObject gc = new GameObject("GameController");
		gc.SetActive(false);
		gc.AddComponent<GameController>();
		gc.AddComponent<UserWWWService>();
		gc.AddComponent<Player>();
		gc.AddComponent<LoadingUtil>();
		gc.SetActive(true);
		new GameObject("GlobalStateKeeper").AddComponent<GlobalStateKeeper>();
		Make<PlugInManager>("PlugInManager", null, m => {
			m.Android = new GameObject("Android");
			m.Android.transform.parent = m.transform;
			foreach (Type t in new[] { typeof(GoogleIABManager), typeof(EtceteraAndroidManager), typeof(GPGManager), typeof(GPGSController),
				typeof(IAPManagerGooglePlay), typeof(ADInit), typeof(Analytics) }) m.Android.AddComponent(t);
		});
		Make<PlayerCommander2D>("PlayerCommander2D");
	}

	/// <summary>
	/// Welcome: the manager with its nation chooser, held inactive until it is brought in (after the sign-in), with
	/// one item per nation and the loader of the nations' play times.
	/// </summary>
	static void Welcome() {
		UICamera(new GameObject("UICamera"));
		Make<WelcomeManager>("WelcomeManager", null, w => {
			Transform choose = ((Component)Get(w, "chooseCountry")).transform;
			choose.gameObject.SetActive(false);
			choose.gameObject.AddComponent<LoadPlayGameTime>();
			foreach (Country c in new[] { Country.USA, Country.DE, Country.UK }) Make<ChooseCountryItem>(c.ToString(), choose, i => i.country = c);
		});
	}

	/// <summary>
	/// A new object carrying T. Before T's Awake, its null fields of the game's own component types are set as the
	/// scene holds them: to the scene's one object of that type at its root (a manager the scene holds once), else to
	/// a new child object of that type, each field its own.
	/// </summary>
	public static T Make<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component {
		return Make(name, parent, true, setup);
	}

	public static T Make<T>(string name, Transform parent, bool wire, Action<T> setup) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return EngineHost.AddComponent<T>(go, c => {
			if (wire) WireGameFields(c, 0);
			if (setup != null) setup(c);
		});
	}

	static void WireGameFields(Component c, int depth) {
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				Type ft = f.FieldType;
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false)) continue;
				if (!typeof(MonoBehaviour).IsAssignableFrom(ft) || ft.IsAbstract || ft.Namespace != null || ft.IsDefined(typeof(StandIn), false)) continue;
				if (f.GetValue(c) as Component != null) continue;
				// A part under another object is that object's own: only an object standing at the scene's root is shared.
				Component existing = UnityEngine.Object.FindObjectsOfType(ft).Cast<Component>().FirstOrDefault(o => o.GetType() == ft && o.transform.parent == null);
				if (existing == null && depth < 2) {
					GameObject child = new GameObject(f.Name);
					child.SetActive(false);
					child.transform.parent = c.transform;
					existing = child.AddComponent(ft);
					WireGameFields(existing, depth + 1);
					child.SetActive(true);
				}
				f.SetValue(c, existing);
			}
		}
	}

	/// <summary>The scene's UI camera (UICameraSetting sizes it in screen pixels), listed with the UI toolkit as the scene file lists it.</summary>
	public static Camera UICamera(GameObject go) {
		Camera cam = go.AddComponent<Camera>();
		go.AddComponent<UICameraSetting>();
		UIManager.instance.AddCamera(cam, ~0, float.PositiveInfinity, 0);
		return cam;
	}

	/// <summary>
	/// The depth of a scene's screen controls under their UI root (the battle's build bar, the main screen, the offer
	/// button): deeper than the masks that the panels spread up to 21 behind the point they come in at.
	/// </summary>
	static readonly Vector3 BehindMasks = new Vector3(0, 0, 30);

	/// <summary>A manager's panels as the scene holds them: parked out of view at the given point until they are brought in.</summary>
	static void Park(Transform manager, Vector3 at) {
		foreach (Transform child in manager) {
			if (child.GetComponent<BasePanel>() != null) child.position = at;
		}
	}

	static object Get(object target, string field) {
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}
}
