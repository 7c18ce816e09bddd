// Stands in for GoKit, the tween library: Go.to tweens Vector3 properties of an object over time on the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Go.to queues a GoTween, which the single kept Go object advances each frame by Time.deltaTime.
/// On its first update the tween reads the start value of each named Vector3 property, then moves
/// that property linearly towards its end value; a destroyed target ends the tween. This stub
/// tweens only Vector3 properties, with linear easing, unlike GoKit, whose config also offers
/// float, colour and other property types and a choice of ease types.
/// </summary>
public enum LoopType { RestartFromBeginning, PingPong }

public class TweenConfig {
	internal class Prop {
		public string name;
		public Vector3 end;
		public bool relative;
	}

	internal List<Prop> props = new List<Prop>();
	internal int iterations = 1;
	internal LoopType loopType;

	public TweenConfig position(Vector3 endValue, bool isRelative = false) {
		return vector3Prop("position", endValue, isRelative);
	}

	public TweenConfig localPosition(Vector3 endValue, bool isRelative = false) {
		return vector3Prop("localPosition", endValue, isRelative);
	}

	public TweenConfig scale(Vector3 endValue, bool isRelative = false) {
		return vector3Prop("localScale", endValue, isRelative);
	}

	public TweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) {
		props.Add(new Prop { name = propertyName, end = endValue, relative = isRelative });
		return this;
	}

	// -1 repeats for ever.
	public TweenConfig setIterations(int iterations, LoopType loopType = LoopType.RestartFromBeginning) {
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}
}

public abstract class AbstractGoTween {
	public bool isDone { get; protected set; }

	// Advances by dt seconds; returns true when finished.
	public abstract bool update(float dt);

	public void destroy() { isDone = true; }
}

// Eases linearly.
public class GoTween : AbstractGoTween {
	public object target { get; private set; }
	public float duration { get; private set; }
	readonly TweenConfig config;
	PropertyInfo[] infos;
	Vector3[] starts, ends;
	float elapsed;

	public GoTween(object target, float duration, TweenConfig config) {
		this.target = target;
		this.duration = duration;
		this.config = config ?? new TweenConfig();
	}

	public override bool update(float dt) {
		if (isDone) return true;
		UnityEngine.Object uo = target as UnityEngine.Object;
		if (target == null || (!ReferenceEquals(uo, null) && uo == null)) {
			isDone = true;
			return true;
		}
		if (infos == null) Capture();
		elapsed += dt;
		int n = config.iterations;
		float p;
		int iter;
		if (n >= 0 && elapsed >= duration * n) {
			iter = Math.Max(n - 1, 0);
			p = 1f;
			isDone = true;
		} else if (duration <= 0f) {
			iter = 0;
			p = 1f;
			isDone = true;
		} else {
			iter = (int)(elapsed / duration);
			p = (elapsed - iter * duration) / duration;
		}
		if (config.loopType == LoopType.PingPong && iter % 2 == 1) p = 1f - p;
		for (int i = 0; i < infos.Length; i++) {
			if (infos[i] != null) infos[i].SetValue(target, starts[i] + (ends[i] - starts[i]) * p);
		}
		return isDone;
	}

	// Start values are read when the tween first runs.
	void Capture() {
		int n = config.props.Count;
		infos = new PropertyInfo[n];
		starts = new Vector3[n];
		ends = new Vector3[n];
		for (int i = 0; i < n; i++) {
			TweenConfig.Prop prop = config.props[i];
			PropertyInfo info = target.GetType().GetProperty(prop.name);
			if (info == null || info.PropertyType != typeof(Vector3)) continue;
			infos[i] = info;
			starts[i] = (Vector3)info.GetValue(target);
			ends[i] = prop.relative ? starts[i] + prop.end : prop.end;
		}
	}
}

// The one object that runs every tween each frame.
public class Go : MonoBehaviour {
	static Go instance;
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, TweenConfig config) {
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween) {
		if (instance == null) {
			GameObject go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Go>();
		}
		tweens.Add(tween);
	}

	void Update() {
		if (instance != this) return;
		foreach (AbstractGoTween t in tweens.ToArray()) {
			if (t.update(Time.deltaTime)) tweens.Remove(t);
		}
	}
}
