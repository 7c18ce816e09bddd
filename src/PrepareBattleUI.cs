/*
 * Drives the battle-preparation panel. Awake reloads unit availability into PrepareBatttleManager,
 * and Start wires the buttons, builds the pick list and re-applies the saved selection. OnBringIn
 * and OnDismiss show and hide the panel behind the shared mask. The attack button either hands off
 * to an online flow or, offline, starts the local battle after a short delay.
 */
using UnityEngine;


public class PrepareBattleUI : BasePanel
{
	public PrepareBattleSlideArea slideArea;
	public EquipedArea equipedArea;
	
	public UIButton btn_attack;
	public UIButton btn_back;
	
	#region EZGUI
	
	void Awake() 
	{
		// Runs before any Start, so the slide area and equipped area read fresh counts; it also
		// resets the equipped counts to zero.
		PrepareBatttleManager.Instance.ReadPROFILESData();
		
		InitUIPanel();
	}
	
	// Use this for initialization
	void Start () 
	{
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_attack, this, "OnAttackBtnTap");
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_back, this, "OnBackBtnTap");
		
		equipedArea.Init();
		slideArea.Refresh();
		
		EquipOldData();
	}
	
	private void EquipOldData()
	{
		foreach (string code in PrepareBatttleManager.Instance.LastEquipRecord) { 
			// The saved record ends with a comma, so splitting it leaves a trailing empty entry:
			// "AE1,AE2," gives "AE1", "AE2" and "", and the last one is skipped here.
			if (code == null || code == string.Empty) {
				continue;
			}
			
			// TryEquip does not write the record back, so replaying the old selection leaves the
			// saved data as it was; entries that can no longer be equipped simply fail.
			PrepareBatttleManager.Instance.TryEquip(code);
		}
	}
	
	public void OnBringIn(Vector3 _tarPoint) 
	{
		// Ignores a second bring-in while the panel is already shown.
		if (isActive) {
			return;
		}
		isActive = true;
		
		slideArea.Refresh();
		
		
		// Keeps whatever the player picked the last time the panel was open; only an empty
		// selection is refilled from the saved record.
		if (PrepareBatttleManager.Instance.TotalEquipedNum == 0) {
			this.EquipOldData();
		}
		
		
		transform.position = _tarPoint;
		// The mask is placed 10 units further along z than the panel.
		GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
		MaskUI.OnMaskTap += OnDismiss;
		OutUIMgr.Instance.EnqueuePanel(this);
		panel.BringIn();
	}
	
	public override void OnDismiss()
	{
		if (!isActive) {
			return;
		}
		
		isActive = false;
		
		MaskUI.OnMaskTap -= OnDismiss;
		
		// TransitionDelegate is registered before Dismiss, so hiding the mask, moving the panel
		// off and dequeuing it happen through the dismiss transition rather than at once.
		panel.AddTempTransitionDelegate(this.TransitionDelegate);
		panel.Dismiss();
	}
	
	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		GameController.Instance.DisactiveMask();
		transform.position = OutUIMgr.Instance.DisappearPosition;
		OutUIMgr.Instance.DequeuePanel(this);
	}
	
	private void OnBackBtnTap()
	{
		OnDismiss();
		if(GameController.Instance.networkMode == GameController.NetworkMode.GameCenter
		   || GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
		{
			OutUIMgr.Instance.GotoChooseModel();
		}else if(GameController.Instance.networkMode == GameController.NetworkMode.Photon)
		{
			OutUIMgr.Instance.GotoChooseModel();
		}
		else 
		{
			OutUIMgr.Instance.GotoMissionUI();
		}
	}
	
	
	
	private void OnAttackBtnTap()
	{
		// A pending StartGame means the attack was already accepted, so further taps during the
		// 0.2 s delay are ignored.
		if (IsInvoking("StartGame")) {
			return;
		}
		
		// Shrinks the button to 0.9 and tweens it back to full size over 0.2 s as press feedback.
		btn_attack.transform.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo(btn_attack.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f));
		
		int equipedUnitNum = PrepareBatttleManager.Instance.TotalEquipedNum; 
		if (equipedUnitNum == 0) {
			OutUIMgr.Instance.PopText("Please select your units!", new Color(0.68627f, 0.039216f, 0.039216f, 1.0f));
			return;
		}
		
		if (GameController.Instance.networkMode == GameController.NetworkMode.GameCenter
		    || GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay){
			OnDismiss();
			// The panel is already dismissed, so with no connection only the failure box remains
			// on screen.
			if(Application.internetReachability == NetworkReachability.NotReachable){
				OutUIMgr.Instance.ShowConnectFailedBox();
				return;
			}
			
			OutUIMgr.Instance.GotoGCPvpPanel();
		}
		else if (GameController.Instance.networkMode == GameController.NetworkMode.Photon) {
			OnDismiss();
			if(Application.internetReachability == NetworkReachability.NotReachable){
				OutUIMgr.Instance.ShowConnectFailedBox();
				return;
			}

			Debug.Log(PhotonNetwork.connectionState);
			if(PhotonNetwork.connected){
				PhotonNetwork.Disconnect();
			}
			
			// If Disconnect has not yet brought the state to Disconnected, this tap ends without
			// opening the connecting panel.
			if(PhotonNetwork.connectionState != ConnectionState.Disconnected){
				return;
			}
			
			OutUIMgr.Instance.GoToConnectingPanel(false);
			PhotonNetworkRoomManager.inst.ConnectToPhoton();
	    }
		else {
			// The offline path stops the press tween and delays the scene load by the same 0.2 s.
			iTween.Stop(btn_attack.gameObject);
			this.Invoke("StartGame", 0.2f);
		}
	}
	
	private void StartGame()
	{
		BattleManager.Inst.PrepareLocalBattle();
		// The scene to load is looked up from the current mission.
		LoadingUtil._inst.LoadScene(MissionManager.MissionMappingLevel(MissionManager.Instance.CurMission));
	}
	
	#endregion
	
}
