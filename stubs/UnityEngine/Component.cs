// Stand-in for the Unity engine: Component and Behaviour (attached to a GameObject, shortcuts, messages).
using System;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal bool wasAwoken, wasStarted;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }
		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}
		public override string name {
			get { return owner == null ? base.name : owner.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// Behaviours report their enabled flag; other components are always on.
		internal virtual bool IsOn { get { return true; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }
		/// <summary>
		/// An undefined tag simply compares unequal here, unlike Unity, which reports that the tag
		/// is not defined.
		/// </summary>
		public bool CompareTag(string t) { return owner.tag == t; }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Behaviour : Component {
		[NonSerialized] internal bool isEnabled = true;

		internal override bool IsOn { get { return isEnabled; } }

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (owner == null || !owner.live || !wasAwoken) return;
				EngineHost.CallMessage(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}
}
