// Stands in for iTween, the tween plug-in: moves, scales, rotates, shakes or counts values over time on the frame loop.
using System;
using System.Collections;
using UnityEngine;

// One component per running tween, added to the object it drives. Every ease type runs linearly.
public class iTween : MonoBehaviour {
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine, linear, spring, punch }
	public enum LoopType { none, loop, pingPong }

	public string type;
	public string tweenName;
	[NonSerialized] Hashtable args;
	[NonSerialized] bool running, stopped, reverse;
	float delay, time = 1f, elapsed;
	bool isLocal;
	LoopType loopType;
	Vector3 from, to;
	float fromValue, toValue;
	int frames;

	/// <summary>
	/// A trailing key without a value is dropped here, while iTween reports an odd number of
	/// arguments as an error and returns null.
	/// </summary>
	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, "shake"); }

	public static void Stop(GameObject target) { StopByName(target, null); }

	public static void StopByName(GameObject target, string name) {
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) {
			if (name == null || t.tweenName == name) t.Halt();
		}
	}

	// Gizmo drawing: nothing is drawn.
	public static void DrawPath(Vector3[] path) { }

	// Places the object at a fraction of the path's length, along straight segments.
	public static void PutOnPath(GameObject target, Vector3[] path, float percent) {
		if (target == null || path == null || path.Length == 0) return;
		target.transform.position = PointOnPath(path, percent);
	}

	/// <summary>
	/// Distance is measured along straight segments between the points, unlike iTween, which passes
	/// through them on a curved spline.
	/// </summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent) {
		float total = 0f;
		for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
		float left = Mathf.Clamp01(percent) * total;
		for (int i = 1; i < path.Length; i++) {
			float seg = Vector3.Distance(path[i - 1], path[i]);
			if (left <= seg && seg > 0f) return path[i - 1] + (path[i] - path[i - 1]) * (left / seg);
			left -= seg;
		}
		return path[path.Length - 1];
	}

	static void Launch(GameObject target, Hashtable args, string type) {
		if (target == null || args == null) return;
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args) clean[e.Key is string ? ((string)e.Key).ToLowerInvariant() : e.Key] = e.Value;
		// A new tween of the same kind replaces the running one, as the plug-in does.
		foreach (iTween old in target.GetComponents<iTween>()) {
			if (old.type == type && !old.stopped) old.Halt();
		}
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = clean;
		t.tweenName = clean["name"] as string;
		t.isLocal = clean["islocal"] is bool && (bool)clean["islocal"];
		t.delay = Number(clean["delay"], 0f);
		t.time = Number(clean["time"], 1f);
		if (clean["looptype"] is LoopType) t.loopType = (LoopType)clean["looptype"];
	}

	static float Number(object o, float fallback) {
		return o == null ? fallback : Convert.ToSingle(o);
	}

	void Halt() {
		stopped = true;
		Destroy(this);
	}

	void Begin() {
		switch (type) {
			case "move":
				from = isLocal ? transform.localPosition : transform.position;
				to = Target("position", from);
				break;
			case "scale":
				from = transform.localScale;
				to = Target("scale", from);
				break;
			case "rotate":
				from = isLocal ? transform.localRotation.eulerAngles : transform.eulerAngles;
				to = Target("rotation", from);
				// Turn the short way round on each axis.
				to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
				break;
			case "shake":
				from = transform.localScale;
				to = Target("amount", Vector3.zero);
				break;
			case "value":
				fromValue = Number(args["from"], 0f);
				toValue = Number(args["to"], 0f);
				break;
		}
		if (args["speed"] != null && (type == "move" || type == "scale" || type == "rotate")) {
			float speed = Number(args["speed"], 1f);
			time = speed > 0f ? Vector3.Distance(from, to) / speed : 0f;
		}
	}

	// The end value: a Vector3 (or a Transform's matching value) under the key, then single axes "x", "y", "z".
	Vector3 Target(string key, Vector3 start) {
		Vector3 v = start;
		object o = args[key];
		if (o is Vector3) v = (Vector3)o;
		else if (o is Transform) {
			Transform t = (Transform)o;
			v = key == "scale" ? t.localScale : key == "rotation" ? t.eulerAngles : isLocal ? t.localPosition : t.position;
		}
		if (args["x"] != null) v.x = Number(args["x"], 0f);
		if (args["y"] != null) v.y = Number(args["y"], 0f);
		if (args["z"] != null) v.z = Number(args["z"], 0f);
		return v;
	}

	void Update() {
		if (stopped || args == null) return;
		if (!running) {
			delay -= Time.deltaTime;
			if (delay > 0f) return;
			Begin();
			running = true;
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(reverse ? 1f - p : p);
		if (stopped) return;
		if (p < 1f) return;
		if (loopType == LoopType.none) {
			Halt();
			Callback("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed = 0f;
		if (loopType == LoopType.pingPong) reverse = !reverse;
	}

	void Apply(float p) {
		Vector3 v = from + (to - from) * p;
		switch (type) {
			case "move":
				if (isLocal) transform.localPosition = v;
				else transform.position = v;
				break;
			case "scale":
				transform.localScale = v;
				break;
			case "rotate":
				if (isLocal) transform.localRotation = Quaternion.Euler(v);
				else transform.rotation = Quaternion.Euler(v);
				break;
			case "shake":
				// Alternating offsets that shrink to nothing, then the scale is put back.
				frames++;
				float sign = frames % 2 == 0 ? 1f : -1f;
				// Each offset is the full amount times the remaining fraction, alternating in
				// sign. iTween's shake instead takes random offsets within the amount.
				transform.localScale = p >= 1f ? from : from + to * ((1f - p) * sign);
				break;
			case "value":
				Callback("onupdate", fromValue + (toValue - fromValue) * p);
				return;
		}
		Callback("onupdate", args["onupdateparams"]);
	}

	// Sends the named method to "<key>target" (default this object) with the given argument.
	void Callback(string key, object arg) {
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[key + "target"] as GameObject;
		if ((object)target == null) target = gameObject;
		if (target == null) return;
		target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}
}
