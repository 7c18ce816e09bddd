// Stand-in for the sprite UI toolkit plug-in: the UI manager (input blocking, UI cameras, key focus) and the frame driver for panel transitions and sprite animations.
using System.Collections.Generic;
using UnityEngine;

// Created on first access as a kept (DontDestroyOnLoad) object. Its Update runs the toolkit's timed work.
public class UIManager : MonoBehaviour {
	class UICamera {
		public Camera camera;
		public LayerMask mask;
		public float rayDepth;
	}

	class Pending {
		public Object owner;
		public int frame;
		public float due;
		public System.Action action;
	}

	static UIManager s_instance;

	public bool blockInput;
	public int numTouches = 1;
	int lockCount;
	IKeyFocusable focusObject;
	readonly List<UICamera> cameras = new List<UICamera>();
	readonly List<Pending> pending = new List<Pending>();

	public static UIManager instance {
		get {
			if (s_instance == null) {
				GameObject go = new GameObject("UIManager");
				DontDestroyOnLoad(go);
				UIManager m = go.AddComponent<UIManager>();
				if (s_instance == null) s_instance = m;
			}
			return s_instance;
		}
	}

	public static bool Exists() { return s_instance != null; }

	public IKeyFocusable FocusObject {
		get { return focusObject; }
		set { focusObject = value; }
	}

	public int CameraCount { get { return cameras.Count; } }

	void Awake() {
		if (s_instance == null) s_instance = this;
	}

	void OnDestroy() {
		if ((object)s_instance == this) s_instance = null;
	}

	public void LockInput() {
		lockCount++;
		blockInput = true;
	}

	public void UnlockInput() {
		if (lockCount > 0) lockCount--;
		if (lockCount == 0) blockInput = false;
	}

	public void AddCamera(Camera cam, LayerMask mask, float depth, int index) {
		cameras.RemoveAll(gone => gone.camera == null);
		UICamera c = new UICamera();
		c.camera = cam;
		c.mask = mask;
		c.rayDepth = depth;
		cameras.Insert(Mathf.Clamp(index, 0, cameras.Count), c);
	}

	public void RemoveCamera(int index) { cameras.RemoveAt(index); }

	// Whether a touch can reach the object: a UI camera of the loaded scene holds its layer in its mask and has it
	// in view, and the nearest collider on that camera's ray through it (on a layer the camera takes) lies no nearer
	// than the object. The cameras of an unloaded scene are gone, and see nothing.
	public bool Sees(GameObject go) {
		foreach (UICamera c in cameras) {
			if (c.camera == null || (c.mask.value & (1 << go.layer)) == 0) continue;
			Vector3 v = c.camera.WorldToViewportPoint(go.transform.position);
			if (v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return Nearest(c, go.transform.position) >= v.z;
		}
		return false;
	}

	// The distance from the camera's plane to the nearest collider that its ray through the point meets.
	static float Nearest(UICamera c, Vector3 point) {
		Transform cam = c.camera.transform;
		Vector3 dir = cam.forward;
		Vector3 origin = point - dir * Vector3.Dot(point - cam.position, dir);
		float nearest = float.PositiveInfinity;
		foreach (Collider col in FindObjectsOfType<Collider>()) {
			if (!col.enabled || (c.mask.value & (1 << col.gameObject.layer)) == 0) continue;
			float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
			Bounds b = col.bounds;
			Slab(origin.x, dir.x, b.min.x, b.max.x, ref enter, ref leave);
			Slab(origin.y, dir.y, b.min.y, b.max.y, ref enter, ref leave);
			Slab(origin.z, dir.z, b.min.z, b.max.z, ref enter, ref leave);
			if (enter <= leave && enter <= c.rayDepth) nearest = Mathf.Min(nearest, enter);
		}
		return nearest;
	}

	// One axis of the slab test: narrows the stretch of the ray that lies between the box's two faces on that axis.
	// A box with no extent across the ray (a panel's, sized by sprites that have no size) has no face to enter.
	static void Slab(float origin, float dir, float lo, float hi, ref float enter, ref float leave) {
		if (dir == 0f) {
			if (origin <= lo || origin >= hi) enter = float.PositiveInfinity;
			return;
		}
		float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
		enter = Mathf.Max(enter, Mathf.Min(t1, t2));
		leave = Mathf.Min(leave, Mathf.Max(t1, t2));
	}

	// Runs the action after the given real time, at the earliest on the next frame, unless the owner is destroyed.
	internal void Schedule(Object owner, float delay, System.Action action) {
		Pending p = new Pending();
		p.owner = owner;
		p.frame = Time.frameCount;
		p.due = Time.realtimeSinceStartup + delay - 0.0001f;
		p.action = action;
		pending.Add(p);
	}

	void Update() {
		List<Pending> due = new List<Pending>();
		pending.RemoveAll(p => {
			bool ready = p.frame < Time.frameCount && Time.realtimeSinceStartup >= p.due;
			if (ready) due.Add(p);
			return ready;
		});
		foreach (Pending p in due) {
			if (p.owner == null) continue;
			try {
				p.action();
			} catch (System.Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
