/*
 * Rating prompt with thanks, close and rate buttons bound by method name in Start. OnBringIn and
 * OnDismiss are guarded by isActive, and the mask is touched only when GameController exists.
 * After the dismiss transition the panel is moved off to (1000, 2000, 0). Rate stores "IsRated"
 * and then opens the rate page on the configured host.
 */
using UnityEngine;

public class CommentUI : BasePanel {

	public UIButton thanksBtn;
	public UIButton closeBtn;
	public UIButton rateBtn;

	// Use this for initialization
	void Awake() {
		InitUIPanel();
	}

	void Start() {
		// Renaming OnTapClose or OnTapRate breaks these bindings without a compile error.
		EZGUIUtil.BindUIButtonScriptAndMethod(thanksBtn, this, "OnTapClose");
		EZGUIUtil.BindUIButtonScriptAndMethod(closeBtn, this, "OnTapClose");
		EZGUIUtil.BindUIButtonScriptAndMethod(rateBtn, this, "OnTapRate");
	}

	public void OnBringIn(Vector3 _targetPoint) {
		if (isActive) {
			return;
		}
		isActive = true;
		transform.position = _targetPoint;
		if (GameController.IsExsit) {
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21);
		}
		panel.BringIn();
	}

	public override void OnDismiss() {
		if (!isActive) {
			return;
		}
		isActive = false;
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.Dismiss();
	}
	void TransitionDelegate(UIPanelBase panel, EZTransition transition) {
		if (GameController.IsExsit) {
			GameController.Instance.DisactiveMask();
		}
		transform.position = new Vector3(1000, 2000, 0);
	}

	void OnTapClose() {
		OnDismiss();
	}

	void OnTapRate() {
		PlayerPrefs.SetString("IsRated", "true");
		OnDismiss();
		Application.OpenURL(GameController.Instance.Config.host_url + "Rate_Android.php");
	}
}
