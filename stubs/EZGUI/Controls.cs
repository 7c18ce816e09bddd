// Stand-in for the sprite UI toolkit plug-in: controls (button, radio button, bars, slider, text field) and touch input.
using UnityEngine;

public interface IUIObject {
	string name { get; }
	Transform transform { get; }
}

public interface IUIListObject : IUIObject {
}

public interface IKeyFocusable {
	string Content { get; }
}

public struct POINTER_INFO {
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

// The common control base. Tap() and Touch() are how the start and tests touch a control: the input delegates
// see each event, and a TAP plays the click sound, reports the change and sends methodToInvoke to
// scriptWithMethodToInvoke. A touch is ignored while the UI manager blocks input, when the object is inactive
// or where no UI camera sees it (layer, view), and when the control is disabled or hidden.
[StandIn]
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject {
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public AudioSource soundOnClick;
	public SpriteText spriteText;
	string text = "";
	bool isEnabled = true;
	EZInputDelegate inputDelegate;
	EZValueChangedDelegate changeDelegate;

	public bool controlIsEnabled {
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	public virtual string Text {
		get { return spriteText != null ? spriteText.Text : text; }
		set {
			text = value;
			if (spriteText != null) spriteText.Text = value;
		}
	}

	public override void Hide(bool tf) {
		base.Hide(tf);
		if (spriteText != null) spriteText.Hide(tf);
	}

	public virtual void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public virtual void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }
	public virtual void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
	public virtual void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate += del; }
	public virtual void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate -= del; }
	public virtual void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }

	// A tap as a finger makes it: press, then release over the control. False if the touch was ignored.
	public bool Tap() {
		if (!Touch(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero)) return false;
		return Touch(POINTER_INFO.INPUT_EVENT.TAP, Vector3.zero);
	}

	// Delivers one touch event at a screen position (e.g. DRAG then RELEASE for a drag off a button).
	public bool Touch(POINTER_INFO.INPUT_EVENT evt, Vector3 devicePos) {
		if (!TouchReaches()) return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.devicePos = devicePos;
		ptr.targetObj = this;
		if (inputDelegate != null) inputDelegate(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) Tapped();
		return true;
	}

	bool TouchReaches() {
		if (this == null || !gameObject.activeInHierarchy || !isEnabled || hidden) return false;
		UIManager ui = UIManager.instance;
		return ui.enabled && !ui.blockInput && ui.Sees(gameObject);
	}

	protected virtual void Tapped() {
		ReportChange();
		Invoked();
	}

	protected virtual AudioSource ClickSound { get { return soundOnClick; } }

	// Plays the click sound and sends methodToInvoke, as after every tap.
	protected void Invoked() {
		if (ClickSound != null) ClickSound.Play();
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) {
			scriptWithMethodToInvoke.SendMessage(methodToInvoke, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void ReportChange() {
		if (changeDelegate != null) changeDelegate(this);
	}
}

[StandIn]
public class UIButton : AutoSpriteControlBase {
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }
}

// A tap selects the button; selecting one clears the other radio buttons under the same parent.
[StandIn]
public class UIRadioBtn : AutoSpriteControlBase {
	public AudioSource soundToPlay;
	bool value;

	public bool Value {
		get { return value; }
		set {
			if (this.value == value) return;
			this.value = value;
			Transform parent = transform.parent;
			for (int i = 0; value && parent != null && i < parent.childCount; i++) {
				UIRadioBtn other = parent.GetChild(i).GetComponent<UIRadioBtn>();
				if (other != null && other != this) other.Value = false;
			}
			ReportChange();
		}
	}

	protected override AudioSource ClickSound { get { return soundToPlay; } }

	protected override void Tapped() {
		Value = true;
		Invoked();
	}
}

[StandIn]
public class UIProgressBar : AutoSpriteControlBase {
	float value;

	public float Value {
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

[StandIn]
public class UISlider : AutoSpriteControlBase {
	float value;

	public float Value {
		get { return value; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == this.value) return;
			this.value = v;
			ReportChange();
		}
	}

	protected override void Tapped() { Invoked(); }
}

// Text set on the field passes the validation delegate and is cut to maxLength (0 = no limit).
[StandIn]
public class UITextField : AutoSpriteControlBase, IKeyFocusable {
	public delegate string ValidationDelegate(UITextField field, string text, ref int insertion);

	public int maxLength;
	ValidationDelegate validator;

	public string Content { get { return Text; } }

	public void SetValidationDelegate(ValidationDelegate del) { validator = del; }

	public override string Text {
		get { return base.Text; }
		set {
			string t = value ?? "";
			if (validator != null) {
				int insertion = t.Length;
				t = validator(this, t, ref insertion) ?? "";
			}
			if (maxLength > 0 && t.Length > maxLength) t = t.Substring(0, maxLength);
			base.Text = t;
		}
	}
}
