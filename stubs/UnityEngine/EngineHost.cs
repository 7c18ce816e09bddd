// Stand-in for the Unity engine: the player loop (lifecycle calls, frames, coroutines, invokes, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		// Set by the start/tests.
		public static Action<string> SceneBuilder;
		public static string[] Scenes = new string[0];
		public static string ResourcesPath = "Resources";
		public static string DataPath = ".";
		public static Action<string, LogType> OnLog;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static PendingLoad pendingLoad;
		static bool quitSent;
		static int wireDepth;
		internal static int loadedLevel;
		internal static string loadedLevelName = "";
		internal static bool loadingLevel;

		class Invocation {
			public MonoBehaviour owner;
			public string name;
			public float due, rate;
			public bool cancelled;
		}

		class PendingLoad {
			public string name;
			public int index;
			public bool additive;
			public AsyncOperation op;
		}

		public static IEnumerable<GameObject> AllObjects {
			get {
				foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
			}
		}

		// ---- host controls ----

		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.trans.parent == null) DestroyNow(go);
			}
			// Whatever OnDestroy made meanwhile goes too, without further calls.
			foreach (GameObject go in objects) {
				go.destroyed = true;
				go.live = false;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			pendingLoad = null;
			QuitRequested = false;
			quitSent = false;
			loadedLevel = 0;
			loadedLevelName = "";
			loadingLevel = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Forget();
			Application.logCallback = null;
			Random.seed = 12345;
			Object.nextId = 1;
			Resources.Forget();
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / Time.Step - 1e-4);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame() {
			Time.Advance();
			Input.NextFrame();
			RunStarts();
			// One FixedUpdate per frame while time runs; Unity calls it zero or more times per
			// frame to keep a fixed timestep.
			if (Time.timeScale > 0f) CallAll("FixedUpdate");
			CallAll("Update");
			RunInvokes();
			RunRoutines(false);
			CallAll("LateUpdate");
			RunRoutines(true);
			RunDestroys();
			if (pendingLoad != null) DoLoad();
			RunDestroys();
			// Unity sends OnApplicationQuit and then ends the player; here frames go on, and the
			// message goes out once until Reset clears quitSent.
			if (QuitRequested && !quitSent) {
				quitSent = true;
				Broadcast("OnApplicationQuit", null, false);
			}
		}

		// Adds a component with its fields set before Awake, as a scene file would (creating the object inactive does the same).
		public static T AddComponent<T>(GameObject go, Action<T> setup) where T : Component {
			T c = (T)Attach(go, typeof(T), true, false);
			if (c == null) return null;
			if (setup != null) setup(c);
			if (go.live && !c.wasAwoken) {
				c.wasAwoken = true;
				CallMessage(c, "Awake", null, false);
				if (c.IsOn && go.live && !c.destroyed) CallMessage(c, "OnEnable", null, false);
			}
			return c;
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, true); }

		// The application sent to the background for a while: paused, real time passes, resumed.
		public static void Background(float seconds) {
			Pause(true);
			Time.PassReal(seconds);
			Pause(false);
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void SetMouse(Vector3 position, bool down) { Input.SetMouse(position, down); }

		// Sends a message to every active component, as the engine does for application events.
		public static void Broadcast(string message, object value, bool hasValue) {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.live || go.destroyed) continue;
				foreach (Component c in go.components.ToArray()) {
					if (!c.destroyed && c.wasAwoken) CallMessage(c, message, value, hasValue);
				}
			}
		}

		// ---- reflection ----

		internal static MethodInfo FindMethod(Type type, string name, bool hasArg) {
			string key = type.FullName + ":" + name + (hasArg ? "/1" : "/0");
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					if (n == 1 && one == null) one = m;
				}
				if (none != null || one != null) break;
			}
			found = hasArg ? (one ?? none) : none;
			methods[key] = found;
			return found;
		}

		// Calls a method by name; returns false when there is none. Exceptions are logged as the engine does.
		internal static bool CallMessage(object target, string name, object value, bool hasArg) {
			MethodInfo m = FindMethod(target.GetType(), name, hasArg);
			if (m == null) return false;
			object result = Call(target, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null) StartRoutine(mb, routine, name);
			return true;
		}

		static object Call(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException ?? e);
			} catch (ArgumentException e) {
				LogException(e);
			}
			return null;
		}

		internal static void LogException(Exception e) {
			Debug.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour mb, string name, object value) {
			MethodInfo m = FindMethod(mb.GetType(), name, value != null);
			if (m == null) return null;
			return Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
		}

		// ---- components and activation ----

		internal static Component Attach(GameObject go, Type type, bool wire, bool lifecycle) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				// Only the first type of each RequireComponent is added here; Unity adds every
				// type the attribute names.
				if (req.m_Type0 != null && req.m_Type0 != type && go.GetComponent(req.m_Type0) == null) Attach(go, req.m_Type0, wire, lifecycle);
			}
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException ?? e);
				return null;
			}
			c.owner = go;
			go.components.Add(c);
			if (wire) Wire(c);
			if (lifecycle && go.live) {
				c.wasAwoken = true;
				CallMessage(c, "Awake", null, false);
				if (c.IsOn && go.live && !c.destroyed) CallMessage(c, "OnEnable", null, false);
			}
			return c;
		}

		static bool Wirable(Type t) {
			if (t == typeof(GameObject)) return true;
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
			if (t.IsDefined(typeof(StandIn), false)) return true;
			return t.Namespace == "UnityEngine" && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		// What a scene or prefab would wire in the inspector: blank placeholders for engine/plug-in objects.
		internal static void Wire(Component c) {
			if (wireDepth > 3) return;
			wireDepth++;
			try {
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
						if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false)) continue;
						Type ft = f.FieldType;
						if (ft.IsArray) {
							if (f.GetValue(c) == null && Wirable(ft.GetElementType())) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						} else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
							if (f.GetValue(c) == null && Wirable(ft.GetGenericArguments()[0])) f.SetValue(c, Activator.CreateInstance(ft));
						} else if (Wirable(ft) && f.GetValue(c) == null) {
							GameObject child = new GameObject(f.Name);
							child.trans.SetParent(c.owner.trans, false);
							object v = child;
							if (ft == typeof(Transform)) v = child.trans;
							else if (ft != typeof(GameObject)) v = Attach(child, ft, true, true);
							f.SetValue(c, v);
						}
					}
				}
			} finally {
				wireDepth--;
			}
		}

		// Recomputes whether an object is active in the hierarchy and runs Awake/OnEnable/OnDisable on changes.
		internal static void Refresh(GameObject go) {
			Transform p = go.trans.parent;
			if (p != null && p.owner.asset && !go.asset) MakeAsset(go);
			bool now = !go.destroyed && !go.asset && go.selfActive && (p == null || p.owner.live);
			if (now == go.live) return;
			go.live = now;
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed || c.owner != go) continue;
				if (now) {
					if (!c.wasAwoken) {
						c.wasAwoken = true;
						CallMessage(c, "Awake", null, false);
					}
					if (c.IsOn && go.live && !c.destroyed) CallMessage(c, "OnEnable", null, false);
				} else {
					if (c.wasAwoken && c.IsOn) CallMessage(c, "OnDisable", null, false);
					StopRoutines(c as MonoBehaviour, null, null);
				}
			}
			foreach (Transform child in go.trans.children.ToArray()) Refresh(child.owner);
		}

		static void MakeAsset(GameObject go) {
			go.asset = true;
			go.live = false;
			objects.Remove(go);
			foreach (Transform child in go.trans.children) MakeAsset(child.owner);
		}

		internal static void Register(GameObject go) {
			go.asset = false;
			go.live = false;
			objects.Add(go);
			foreach (Transform child in go.trans.children) Register(child.owner);
		}

		static void RunStarts() {
			for (int pass = 0; pass < 8; pass++) {
				List<Component> todo = new List<Component>();
				foreach (GameObject go in objects) {
					if (!go.live || go.destroyed) continue;
					foreach (Component c in go.components) {
						if (!c.wasStarted && c.wasAwoken && !c.destroyed && c.IsOn) todo.Add(c);
					}
				}
				if (todo.Count == 0) return;
				foreach (Component c in todo) {
					if (c.wasStarted || c.destroyed || !c.owner.live || !c.IsOn) continue;
					c.wasStarted = true;
					CallMessage(c, "Start", null, false);
				}
			}
		}

		static void CallAll(string name) {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.live || go.destroyed) continue;
				foreach (Component c in go.components.ToArray()) {
					if (!c.wasStarted || c.destroyed || !c.IsOn || !go.live || c.owner != go) continue;
					MethodInfo m = FindMethod(c.GetType(), name, false);
					if (m != null) Call(c, m, null);
				}
			}
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate) {
			invokes.Add(new Invocation { owner = owner, name = name, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string name) {
			foreach (Invocation inv in invokes) {
				if (inv.owner == (object)owner && (name == null || inv.name == name)) inv.cancelled = true;
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name) {
			foreach (Invocation inv in invokes) {
				if (!inv.cancelled && inv.owner == (object)owner && (name == null || inv.name == name)) return true;
			}
			return false;
		}

		static void RunInvokes() {
			foreach (Invocation inv in invokes.ToArray()) {
				if (inv.cancelled) continue;
				if (inv.owner.destroyed) { inv.cancelled = true; continue; }
				if (Time.time < inv.due - 1e-5f) continue;
				if (inv.rate > 0f) inv.due += inv.rate;
				else inv.cancelled = true;
				if (!CallMessage(inv.owner, inv.name, null, false))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name) {
			if (routine == null) return null;
			if (owner.owner == null || !owner.owner.live) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour owner, string name, IEnumerator routine) {
			if ((object)owner == null) return;
			foreach (Coroutine co in routines) {
				if (co.owner != (object)owner) continue;
				if (name != null && co.methodName != name) continue;
				if (routine != null && co.routine != routine) continue;
				co.done = true;
			}
		}

		static void Step(Coroutine co) {
			co.steppedFrame = Time.frameCount;
			while (!co.done) {
				if (co.owner.destroyed || !co.owner.owner.live) { co.done = true; return; }
				bool more;
				try {
					more = co.routine.MoveNext();
				} catch (Exception e) {
					LogException(e);
					more = false;
				}
				if (!more || co.done) { co.done = true; return; }
				object y = co.routine.Current;
				co.waitKind = 0;
				if (y is WaitForSeconds) {
					co.waitKind = 1;
					co.until = Time.time + ((WaitForSeconds)y).seconds;
				} else if (y is WaitForEndOfFrame) {
					co.waitKind = 2;
				} else if (y is Coroutine || y is IEnumerator) {
					Coroutine sub = y as Coroutine ?? StartRoutine(co.owner, (IEnumerator)y, null);
					if (sub == null || sub.done) continue;
					co.waitKind = 3;
					co.waitOn = sub;
				} else if (y is AsyncOperation) {
					co.waitKind = 4;
					co.waitOp = (AsyncOperation)y;
				}
				return;
			}
		}

		static void RunRoutines(bool endOfFrame) {
			foreach (Coroutine co in routines.ToArray()) {
				if (co.done) continue;
				if (endOfFrame) {
					if (co.waitKind == 2) Step(co);
					continue;
				}
				if (co.steppedFrame == Time.frameCount) continue;
				bool ready;
				switch (co.waitKind) {
					case 0: ready = true; break;
					case 1: ready = Time.time >= co.until - 1e-5f; break;
					case 3: ready = co.waitOn.done; break;
					case 4: ready = co.waitOp.done; break;
					default: ready = false; break;
				}
				if (ready) Step(co);
			}
			routines.RemoveAll(c => c.done);
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float delay) {
			if ((object)obj == null || obj.destroyed) return;
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys() {
			if (doomed.Count == 0) return;
			float t = Time.time + 1e-5f;
			List<KeyValuePair<Object, float>> now = doomed.FindAll(d => d.Value <= t);
			doomed.RemoveAll(d => d.Value <= t);
			foreach (KeyValuePair<Object, float> d in now) DestroyNow(d.Key);
		}

		internal static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null) {
				go.selfActive = false;
				Refresh(go);
				Kill(go);
				Transform p = go.trans.parent;
				if (p != null) p.children.Remove(go.trans);
			} else if (comp is Transform) {
				DestroyNow(comp.owner);
			} else if (comp != null) {
				if (comp.wasAwoken && comp.owner.live && comp.IsOn) CallMessage(comp, "OnDisable", null, false);
				StopRoutines(comp as MonoBehaviour, null, null);
				if (comp.wasAwoken) CallMessage(comp, "OnDestroy", null, false);
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
			} else {
				if (obj is ScriptableObject) CallMessage(obj, "OnDestroy", null, false);
				obj.destroyed = true;
			}
		}

		static void Kill(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				StopRoutines(c as MonoBehaviour, null, null);
				if (c.wasAwoken && !c.destroyed) CallMessage(c, "OnDestroy", null, false);
			}
			foreach (Transform child in go.trans.children.ToArray()) Kill(child.owner);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			go.live = false;
			objects.Remove(go);
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(string name, int index, bool additive) {
			if (name == null && index >= 0 && index < Scenes.Length) name = Scenes[index];
			if (name != null && index < 0) index = Array.IndexOf(Scenes, name);
			AsyncOperation op = new AsyncOperation();
			// With no Scenes listed, any name loads with index -1; Unity loads only scenes added
			// to the build settings.
			if (name == null || (Scenes.Length > 0 && index < 0)) {
				Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				op.done = true;
				return op;
			}
			// Async and plain loads alike finish when Frame next reaches DoLoad, at the end of a
			// frame; Unity's async load runs over later frames.
			pendingLoad = new PendingLoad { name = name, index = index, additive = additive, op = op };
			loadingLevel = true;
			return op;
		}

		static void DoLoad() {
			PendingLoad load = pendingLoad;
			pendingLoad = null;
			if (!load.additive) {
				foreach (GameObject go in objects.ToArray()) {
					if (!go.destroyed && go.trans.parent == null && !go.keepOnLoad) DestroyNow(go);
				}
				doomed.RemoveAll(d => d.Key.destroyed);
				Time.LevelLoaded();
				loadedLevel = load.index;
				loadedLevelName = load.name;
			}
			try {
				if (SceneBuilder != null) SceneBuilder(load.name);
			} catch (Exception e) {
				LogException(e);
			}
			loadingLevel = pendingLoad != null;
			load.op.done = true;
			Broadcast("OnLevelWasLoaded", load.index, true);
		}
	}
}
