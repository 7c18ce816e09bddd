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
		UICamera c = new UICamera();
		c.camera = cam;
		c.mask = mask;
		c.rayDepth = depth;
		cameras.Insert(Mathf.Clamp(index, 0, cameras.Count), c);
	}

	public void RemoveCamera(int index) { cameras.RemoveAt(index); }

	// Whether a touch can reach an object on this layer: any UI camera's mask holds it (all layers while none is set).
	public bool Sees(int layer) {
		if (cameras.Count == 0) return true;
		foreach (UICamera c in cameras) {
			if ((c.mask.value & (1 << layer)) != 0) return true;
		}
		return false;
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
