/*
 * Shows the play-mode choice: single-player missions, or an online match over Google Play or
 * Photon. OnBringIn places the panel at a point, shows the mask, makes a mask tap dismiss the
 * panel and registers it with OutUIMgr. OnDismiss unhooks the mask and starts the dismiss
 * transition, whose delegate hides the mask, parks the panel at OutUIMgr's disappear position and
 * dequeues it. Each mode handler sets GameController's network mode before dismissing and opening
 * the next screen.
 */
using UnityEngine;

/// <summary>
/// 此UI用于选择游玩模式
/// </summary>
public class ChooseModelUI : BasePanel {

	#region Controll Property
	public SpriteText text_mission;
	public SpriteText text_vs;
	public UIButton btn_GameCenter;
	#endregion

	#region Unity Messages
	// Use this for initialization
	void Awake() {
		InitUIPanel();
	}
	void Start() {
		text_mission.Text = LanguageManager.Inst.GetText("MISSION");
		text_vs.Text = LanguageManager.Inst.GetText("ONLINE PVP");
		btn_GameCenter.Text = LanguageManager.Inst.GetText("GAME SERVICE PVP");
	}
	#endregion

	#region Normal Procedure
	public void OnBringIn(Vector3 _tarPoint) {
		// Without this guard, a second bring-in would subscribe OnDismiss to the mask tap twice.
		if (isActive) {
			return;
		}
		isActive = true;
		transform.position = _tarPoint;
		// The mask is placed 10 units further along z than the panel.
		GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
		MaskUI.OnMaskTap += OnDismiss;
		OutUIMgr.Instance.EnqueuePanel(this);
		panel.BringIn();
	}
	public override void OnDismiss() {
		if (!isActive) {
			return;
		}
		isActive = false;
		MaskUI.OnMaskTap -= OnDismiss;
		// Cleanup waits for the dismiss transition to finish, so the panel stays visible while it
		// animates out.
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.Dismiss();
	}
	void TransitionDelegate(UIPanelBase panel, EZTransition transition) {
		GameController.Instance.DisactiveMask();
		transform.position = OutUIMgr.Instance.DisappearPosition;
		OutUIMgr.Instance.DequeuePanel(this);
	}
	#endregion

	#region Event Procedure
	void OnTapClose() {
		OnDismiss();
		OutUIMgr.Instance.GotoMain();
	}
	void OnTapMission() {
		// The mode is set before the next screen is opened.
		GameController.Instance.networkMode = GameController.NetworkMode.None;
		OnDismiss();
		OutUIMgr.Instance.GotoMissionUI();
	}
	void OnTapGameCenter() {
		GameController.Instance.networkMode = GameController.NetworkMode.GooglePlay;
		OnDismiss();
		OutUIMgr.Instance.GotoPrepareUI();
	}
	void OnTapPhoton() {
		GameController.Instance.networkMode = GameController.NetworkMode.Photon;
		OnDismiss();
		OutUIMgr.Instance.GotoPrepareUI();
	}

	void OnDestroy() {

	}
	void AlertButtonClickedEvent(string str) {
		if (str == LanguageManager.Inst.GetText("Retry")) {
		}
	}
	#endregion
}
