// Stands in for the SmoothMoves bone-animation plug-in: clip states advanced on the frame loop; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves {
	public class AnimationBone {
		public string boneName;
	}

	// One clip's playback state. Clips are made on first use by name and last `length` seconds.
	public class AnimationStateSM {
		public string name { get; internal set; }
		public float length { get; set; } = 1f;
		public float fps { get; set; } = 30f;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public bool enabled { get; internal set; }
		internal WrapMode? wrap;
		// Default means the BoneAnimation's own wrapMode.
		public WrapMode wrapMode {
			get { return wrap ?? WrapMode.Default; }
			set { wrap = value; }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } }

		internal AnimationStateSM Copy() {
			return new AnimationStateSM { name = name, length = length, fps = fps, speed = speed, wrap = wrap };
		}
	}

	// One layer: playing a clip stops the others. Once/Default clips stop (and rewind) at their end,
	// Loop and PingPong run on, ClampForever holds the end and counts as playing.
	[StandIn]
	public class BoneAnimation : MonoBehaviour, IEnumerable {
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public List<AnimationBone> mBoneSource = new List<AnimationBone>();

		class Runtime {
			public BoneAnimation owner;
			public List<AnimationStateSM> states = new List<AnimationStateSM>();
			public HashSet<string> hidden = new HashSet<string>();
			public Dictionary<string, Color> colors = new Dictionary<string, Color>();
			public string queued;
		}

		// Shared with a copy made by Instantiate, which then takes its own (see R).
		Runtime rt;

		// A copy made by Instantiate gets its own states, taking over the clips' settings.
		Runtime R {
			get {
				if (rt == null || rt.owner != this) {
					Runtime fresh = new Runtime { owner = this };
					if (rt != null) {
						foreach (AnimationStateSM s in rt.states) fresh.states.Add(s.Copy());
					}
					rt = fresh;
				}
				return rt;
			}
		}

		public AnimationStateSM this[string name] {
			get {
				foreach (AnimationStateSM s in R.states) {
					if (s.name == name) return s;
				}
				AnimationStateSM made = new AnimationStateSM { name = name };
				R.states.Add(made);
				return made;
			}
		}

		public IEnumerator GetEnumerator() { return R.states.ToArray().GetEnumerator(); }

		public bool isPlaying {
			get {
				foreach (AnimationStateSM s in R.states) {
					if (s.enabled) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string animationName) {
			foreach (AnimationStateSM s in R.states) {
				if (s.name == animationName) return s.enabled;
			}
			return false;
		}

		// No clip data exists here, so every named clip does.
		public bool AnimationClipExists(string animationName) { return !string.IsNullOrEmpty(animationName); }

		public int GetClipCount() { return R.states.Count; }

		public bool Play(string animationName) { return Play(animationName, PlayMode.StopSameLayer); }

		// Does not rewind a clip that is already playing.
		public bool Play(string animationName, PlayMode mode) {
			if (string.IsNullOrEmpty(animationName)) return false;
			AnimationStateSM state = this[animationName];
			R.queued = null;
			foreach (AnimationStateSM s in R.states) {
				if (s != state) StopState(s);
			}
			state.enabled = true;
			return true;
		}

		public bool Play(int clipIndex) {
			if (clipIndex < 0 || clipIndex >= R.states.Count) return false;
			return Play(R.states[clipIndex].name);
		}

		public void CrossFade(string animationName) { Play(animationName); }

		public void CrossFade(string animationName, float fadeLength) { Play(animationName); }

		// Plays once the playing clips have ended, or now when none is playing.
		public AnimationStateSM CrossFadeQueued(string animationName) {
			AnimationStateSM state = this[animationName];
			if (isPlaying) R.queued = animationName;
			else Play(animationName);
			return state;
		}

		public void Stop() {
			R.queued = null;
			foreach (AnimationStateSM s in R.states) StopState(s);
		}

		public void Stop(string animationName) {
			foreach (AnimationStateSM s in R.states) {
				if (s.name == animationName) StopState(s);
			}
		}

		static void StopState(AnimationStateSM s) {
			s.enabled = false;
			s.time = 0f;
		}

		// The bone's child transform, made when the object has none of that name.
		public Transform GetSpriteTransform(string boneName) {
			Transform t = transform.Find(boneName);
			if (t == null) {
				GameObject bone = new GameObject(boneName);
				t = bone.transform;
				t.parent = transform;
				t.localPosition = Vector3.zero;
			}
			return t;
		}

		public void HideBone(string boneName, bool hide) {
			if (hide) R.hidden.Add(boneName);
			else R.hidden.Remove(boneName);
		}

		public bool IsBoneHidden(string boneName) { return R.hidden.Contains(boneName); }

		public void SetBoneColor(string boneName, Color color, float blendingWeight) { R.colors[boneName] = color; }

		public Color GetBoneColor(string boneName) {
			Color c;
			return R.colors.TryGetValue(boneName, out c) ? c : Color.white;
		}

		void Update() {
			float dt = Time.deltaTime;
			bool ended = false;
			foreach (AnimationStateSM s in R.states.ToArray()) {
				if (s.enabled) ended |= Advance(s, dt);
			}
			if (ended && R.queued != null && !isPlaying) Play(R.queued);
		}

		// Returns true when the clip stopped at its end.
		bool Advance(AnimationStateSM s, float dt) {
			s.time += dt * s.speed;
			bool pastEnd = s.speed > 0f ? s.time >= s.length : s.speed < 0f && s.time <= 0f;
			if (!pastEnd) return false;
			WrapMode mode = s.wrap ?? wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong) {
				s.time = s.length > 0f ? Mathf.Repeat(s.time, s.length) : 0f;
				return false;
			}
			if (mode == WrapMode.ClampForever) {
				s.time = Mathf.Clamp(s.time, 0f, s.length);
				return false;
			}
			StopState(s);
			return true;
		}
	}
}
