// Stand-in for the sprite UI toolkit plug-in: panels and their timed bring-in/dismiss transitions.
using UnityEngine;

public class EZAnimation {
	public enum ANIM_TYPE { Scale, FadeAudio, OBJ_ALPHA, BLUR_ALPHA, COLOR, SCALE = Scale }
	public enum ANIM_MODE { FromTo, To, By, From }
	public enum EASING_TYPE { Linear }
}

public class AnimParams {
	public EZTransition owner;
	public float delay;
	public float duration;
	public EZAnimation.EASING_TYPE easing;
	public EZAnimation.ANIM_MODE mode;
	public Vector3 vec;
	public Vector3 vec2;
	public Color color;
	public Color color2;
	public float floatVal;
	public float floatVal2;

	public AnimParams(EZTransition owner) { this.owner = owner; }
}

// A named list of animation elements; nothing is animated here, the transition only takes its time.
public class EZTransition {
	public string name;
	public EZAnimation.ANIM_TYPE[] types = new EZAnimation.ANIM_TYPE[0];
	public AnimParams[] animParams = new AnimParams[0];

	public EZTransition(string name) { this.name = name; }

	public int AddElement(EZAnimation.ANIM_TYPE type) {
		int n = types.Length;
		System.Array.Resize(ref types, n + 1);
		System.Array.Resize(ref animParams, n + 1);
		types[n] = type;
		animParams[n] = new AnimParams(this);
		return n;
	}

	// The time until its last element ends.
	public float Duration {
		get {
			float d = 0f;
			foreach (AnimParams p in animParams) {
				if (p != null && p.delay + p.duration > d) d = p.delay + p.duration;
			}
			return d;
		}
	}
}

public class UIPanelManager : MonoBehaviour {
	public enum SHOW_MODE {
		BringInForward, BringInBack, DismissForward, DismissBack,
		kBringInForward = BringInForward, kBringInBack = BringInBack,
		kDismissForward = DismissForward, kDismissBack = DismissBack,
		BRING_IN = BringInForward, DISMISS = DismissForward
	}
}

// A transition runs on the frame loop for its duration (real time, so it also ends while the game is paused)
// and then TransitionCompleted calls the end delegates and the temporary ones, which are then dropped.
// Bringing in activates the panel; a dismiss deactivates it only if deactivateAllOnDismiss is set.
// Starting a transition while another runs replaces it.
[StandIn]
public class UIPanelBase : MonoBehaviour {
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	static readonly string[] transitionNames = { "Bring In Forward", "Bring In Back", "Dismiss Forward", "Dismiss Back" };

	public bool[] blockInput = new bool[4];
	public bool deactivateAllOnDismiss;
	EZTransition[] transitions = new EZTransition[4];
	EZTransition running;
	int run;
	TransitionCompleteDelegate endDelegates;
	TransitionCompleteDelegate tempDelegates;

	public bool IsTransitioning { get { return running != null; } }

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE transition) {
		int i = (int)transition;
		if (transitions[i] == null) transitions[i] = new EZTransition(transitionNames[i]);
		return transitions[i];
	}

	public void AddTransitionEndDelegate(TransitionCompleteDelegate del) { endDelegates += del; }
	public void RemoveTransitionEndDelegate(TransitionCompleteDelegate del) { endDelegates -= del; }
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { tempDelegates += del; }

	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode) {
		EZTransition t = GetTransition(mode);
		if (mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack) {
			gameObject.SetActive(true);
		}
		running = t;
		int r = ++run;
		UIManager.instance.Schedule(this, t.Duration, () => {
			if (r == run && running == t) TransitionCompleted(t);
		});
	}

	public virtual void BringIn() { StartTransition(UIPanelManager.SHOW_MODE.BringInForward); }

	public virtual void Dismiss() { StartTransition(UIPanelManager.SHOW_MODE.DismissForward); }

	public virtual void TransitionCompleted(EZTransition transition) {
		running = null;
		run++;
		if (deactivateAllOnDismiss && (transition == transitions[2] || transition == transitions[3])) {
			gameObject.SetActive(false);
		}
		TransitionCompleteDelegate temp = tempDelegates;
		tempDelegates = null;
		if (endDelegates != null) endDelegates(this, transition);
		if (temp != null) temp(this, transition);
	}
}

[StandIn]
public class UIPanel : UIPanelBase {
}
