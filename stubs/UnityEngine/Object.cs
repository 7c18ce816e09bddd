// Stand-in for the Unity engine: the base Object (naming, destroyed-is-null comparison, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal static int nextId = 1;
		[NonSerialized] int instanceId = nextId++;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName = "";

		public virtual string name {
			get { return objName; }
			set { objName = value ?? ""; }
		}

		public int GetInstanceID() { return instanceId; }

		internal Object Duplicate() {
			Object o = (Object)MemberwiseClone();
			o.instanceId = nextId++;
			return o;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return instanceId; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool da = Dead(a), db = Dead(b);
			if (da || db) return da && db;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineHost.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so assets are destroyed like any other object, while
		/// Unity refuses to destroy an asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineHost.DestroyNow(obj); }

		/// <summary>
		/// Any GameObject is marked here, child or not, while Unity only keeps root GameObjects and
		/// warns when given a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			if (go != null) go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, position, rotation);
		}

		// Only active objects of the loaded scenes, as the engine does.
		public static Object FindObjectOfType(Type type) {
			Object[] all = Find(type, false, true);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) { return Find(type, false, false); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object {
			Object[] all = FindObjectsOfType(typeof(T));
			T[] res = new T[all.Length];
			for (int i = 0; i < all.Length; i++) res[i] = (T)all[i];
			return res;
		}

		internal static Object[] Find(Type type, bool includeInactive, bool firstOnly) {
			List<Object> res = new List<Object>();
			foreach (GameObject go in EngineHost.objects) {
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) res.Add(go);
				foreach (Component c in go.components) {
					if (!c.destroyed && type.IsInstanceOfType(c)) res.Add(c);
				}
				if (firstOnly && res.Count > 0) break;
			}
			return res.ToArray();
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Created();
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal void Created() {
			EngineHost.CallMessage(this, "Awake", null, false);
			EngineHost.CallMessage(this, "OnEnable", null, false);
		}
	}

	public class TextAsset : Object {
		[NonSerialized] internal string content = "";
		[NonSerialized] internal byte[] data = new byte[0];
		public string text { get { return content; } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return content; }
	}
}
