// Stand-in for the Unity engine: GameObject (components, activation, lookup by name, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal Transform trans;
		[NonSerialized] internal bool selfActive = true;
		[NonSerialized] internal bool live;        // active in hierarchy as far as the lifecycle is concerned
		[NonSerialized] internal bool asset;       // a loaded prefab template: never in a scene
		[NonSerialized] internal bool keepOnLoad;
		/// <summary>
		/// Any int is stored as it is, whereas Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false) {
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool isAsset) {
			this.name = name;
			asset = isAsset;
			trans = new Transform();
			trans.owner = this;
			trans.wasAwoken = true;
			components.Add(trans);
			if (!asset) {
				EngineHost.objects.Add(this);
				live = true;
			}
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return live; } }
		public bool active { get { return live; } set { SetActive(value); } }
		public bool isStatic { get; set; }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SetActive(bool value) {
			if (selfActive == value) return;
			selfActive = value;
			EngineHost.Refresh(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform)) return trans;
			return EngineHost.Attach(this, componentType, true, true);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component {
			List<T> res = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T) res.Add((T)c);
			return res.ToArray();
		}
		public Component GetComponentInChildren(Type type) {
			List<Component> res = new List<Component>();
			Collect(this, type, false, res, true);
			return res.Count > 0 ? res[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			List<Component> res = new List<Component>();
			Collect(this, typeof(T), includeInactive, res, false);
			T[] arr = new T[res.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)res[i];
			return arr;
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> res, bool firstOnly) {
			if (!includeInactive && !go.selfActive) return;
			foreach (Component c in go.components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) {
					res.Add(c);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in go.trans.children) {
				Collect(child.owner, type, includeInactive, res, firstOnly);
				if (firstOnly && res.Count > 0) return;
			}
		}

		public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, true); }
		public void BroadcastMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options, true); }

		// Calls the named method on every script of this object (and of its active children when broadcasting).
		internal void Send(string methodName, object value, bool hasArg, SendMessageOptions options, bool broadcast) {
			bool found = false;
			Component[] targets = broadcast ? GetComponentsInChildren<Component>(false) : components.ToArray();
			foreach (Component c in targets) {
				if (!c.destroyed && !(c is Transform) && EngineHost.CallMessage(c, methodName, value, hasArg)) found = true;
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + methodName + " has no receiver!");
		}

		// Active objects only; a name with slashes is a path from a root object.
		public static GameObject Find(string name) {
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineHost.objects) {
				if (go.destroyed || !go.live || go.name != first) continue;
				if ((rooted || slash >= 0) && go.trans.parent != null) continue;
				if (slash < 0) return go;
				Transform t = go.trans.Find(path.Substring(slash + 1));
				if (t != null && t.owner.live) return t.owner;
			}
			return null;
		}
		/// <summary>
		/// Any string counts as a tag here, so a tag that is not defined just matches nothing and
		/// gives null, whereas Unity throws for a tag that is missing from its tag settings.
		/// </summary>
		public static GameObject FindWithTag(string tag) {
			foreach (GameObject go in EngineHost.objects) if (!go.destroyed && go.live && go.tag == tag) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> res = new List<GameObject>();
			foreach (GameObject go in EngineHost.objects) if (!go.destroyed && go.live && go.tag == tag) res.Add(go);
			return res.ToArray();
		}
	}
}
