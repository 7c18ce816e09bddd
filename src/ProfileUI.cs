/*
 * Shows the player's profile panel. Refresh fills the country flag, name, level, online battle and
 * win counts and rank credit from Player.Instance, and a rename broadcast updates the name while
 * the panel exists. OnBringIn and OnDismiss show and hide the panel behind the shared mask. In
 * Start, each button is bound by method name to a handler that opens another panel.
 */
using UnityEngine;


public class ProfileUI : BasePanel 
{
	public PackedSprite	countrySpr;
	public SysFontText	NameText;
	public SpriteText	LevelText;
	public SpriteText	BattleText;
	public SpriteText	WinText;
	public SpriteText	ScoreText;
	public SpriteText	TimeText;

	public UIButton leaderboardBtn;
	public UIButton closeBtn;
	public UIButton infoBtn;
	
	public UIButton switchCountry;
	public UIButton option;
	
	public UIButton changeName;
	
	
	private void Awake() 
	{
		InitUIPanel();
		
		// The listener is removed again in OnDestroy, so a destroyed panel is not called on
		// rename.
		Messenger.AddListener("PlayerChangeName", RefreshName);
	}
	
	private void OnDestroy() 
	{
		Messenger.RemoveListener("PlayerChangeName", RefreshName);
	}
	
	private void RefreshName()
	{
		NameText.Text = Player.Instance.playerName;
	}
	
	
	public void OnBringIn(Vector3 _tarPoint)
	{
		// Follows the same pattern as the other panels: refresh, place the panel at the target
		// point, raise the mask 10 units further along z, dismiss on mask tap and register with
		// OutUIMgr.
		if (isActive) {
			return;
		}
		isActive = true;
		
		this.Refresh();
		
		transform.position = _tarPoint;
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
		
		// Unsubscribing here stops repeated bring-ins from stacking mask handlers.
		MaskUI.OnMaskTap -= OnDismiss;

		panel.AddTempTransitionDelegate(this.TransitionDelegate);
		panel.Dismiss();
	}
	
	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		transform.position = OutUIMgr.Instance.DisappearPosition;
		GameController.Instance.DisactiveMask();
		OutUIMgr.Instance.DequeuePanel(this);
	}
	
	private void Start() 
	{
		// Handlers are looked up by the string given here, so a handler must keep that exact name.
		leaderboardBtn.scriptWithMethodToInvoke = this;
		leaderboardBtn.methodToInvoke = "OnTapLeaderBoard";
		
		closeBtn.scriptWithMethodToInvoke = this;
		closeBtn.methodToInvoke = "OnTapClose";
		
		switchCountry.scriptWithMethodToInvoke = this;
		switchCountry.methodToInvoke = "OnTapSwicthCountry";
		
		option.scriptWithMethodToInvoke = this;
		option.methodToInvoke = "OnTapOption";
		
		changeName.scriptWithMethodToInvoke = this;
		changeName.methodToInvoke = "OnChangeName";
		
		infoBtn.scriptWithMethodToInvoke = this;
		infoBtn.methodToInvoke = "OnInfoBtn";
		
		this.Refresh();
	}
	
	private void OnInfoBtn()
	{
		OnDismiss();
		OutUIMgr.Instance.GotoVSRating();
	}
	
	private void OnTapLeaderBoard()
	{
		OnDismiss();
		OutUIMgr.Instance.GotoRankUI();
	}
	
	private void OnTapClose()
	{
		OnDismiss();
		OutUIMgr.Instance.GotoMain();
	}
	
	/// <summary>
	/// Rename and options open over the profile without dismissing it, unlike the other buttons.
	/// </summary>
	private void OnChangeName()
	{
		OutUIMgr.Instance.GotoChangeName();
	}
	
	private void OnTapSwicthCountry()
	{
		OnDismiss();
		OutUIMgr.Instance.GotoSwitchCountryUI(PanelID.Profile);
	}
	
	private void OnTapOption()
	{
		OutUIMgr.Instance.GoToOptionPanel();
	}
	
	private void Refresh()
	{
		// Nothing is updated when Player.Instance is null.
		if (Player.Instance != null) {
			// The country sprite is switched only when the country is not NONE; otherwise it keeps
			// its previous frame.
			if (Player.Instance.Country.ToString() != "NONE") {
				countrySpr.PlayAnim(Player.Instance.Country.ToString());
			}
			NameText.Text = Player.Instance.playerName;
			
			LevelText.Text = "Lv " + Player.Instance.Level;
			BattleText.Text = Player.Instance.TotalOnline.ToString();
			WinText.Text = Player.Instance.WinOnline.ToString();
			ScoreText.Text = Player.Instance.RankCredit.ToString();
		}
	}
	
}
