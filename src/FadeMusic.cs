/*
 * Fades this panel's audio through its EZ transitions. Awake sets the show transition to fade by
 * 0.5 over five seconds and the dismiss transition to fade to 0 over one second. Start brings the
 * panel in, and a FadeOutMusic message dismisses it.
 */
using UnityEngine;

public class FadeMusic : MonoBehaviour {
	UIPanel panel;
	// Use this for initialization
	void Awake () 
	{
		panel = GetComponent<UIPanel>();
		EZTransition trans = panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		trans.AddElement(EZAnimation.ANIM_TYPE.FadeAudio);
		
		AnimParams ap = new AnimParams(trans);
		ap.delay = 0.0f;
		ap.duration = 5.0f;
		ap.easing = EZAnimation.EASING_TYPE.Linear;
		// By mode adds floatVal (0.5) to the volume over 5 seconds rather than setting an
		// absolute target.
		ap.mode = EZAnimation.ANIM_MODE.By;
		ap.floatVal = 0.5f;
		ap.floatVal2 = 0.5f;
		trans.animParams[0] = ap;

		trans = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		trans.AddElement(EZAnimation.ANIM_TYPE.FadeAudio);
		
		ap = new AnimParams(trans);
		ap.delay = 0.0f;
		ap.duration = 1.0f;
		ap.easing = EZAnimation.EASING_TYPE.Linear;
		ap.mode = EZAnimation.ANIM_MODE.To;
		ap.floatVal = 0.0f;
		trans.animParams[0] = ap;
		
		Messenger.AddListener("FadeOutMusic",FadeOutMusic);
	}


	void Start()
	{
		panel.BringIn();
	}

	public void FadeOutMusic()
	{
		panel.Dismiss();
	}

	private void OnDestroy()
	{
		// Removes the Messenger listener added in Awake, so the message no longer reaches a
		// destroyed component.
		Messenger.RemoveListener("FadeOutMusic", FadeOutMusic);
	}
}
