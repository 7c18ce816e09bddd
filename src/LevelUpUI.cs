/*
 * Panel that announces a commander level-up and its gold reward. It blocks the results panel's
 * buttons while shown. When its dismiss transition ends, it broadcasts LevelUpUI_TapOK so
 * GameEndUI continues the popup chain, then destroys itself.
 */
using UnityEngine;
using Dxxx;

public class LevelUpUI : BasePanel
{
	public SpriteText text_title;
	public SpriteText text_lev;
	public SpriteText text_levelVal;
	public SpriteText text_coinVal;
	public SpriteText text_OK;
	public UIButton btn_ok;

	void Awake()
	{
		InitUIPanel();
		panel.blockInput = new bool[]{true,true,true,true};
	}

	void Start()
	{
		GameUIMgr.Instance.gameEndUI.BlockUI(true);
		
		text_title.Text = "LEVEL UP!";
		text_lev.Text = "LEVEL";
		text_OK.Text = "OK";
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_ok,this,"OnTapOK");
	}
	
	public void OnBringIn(Vector3 _targetPoint)
	{
		// isActive makes a repeated bring-in or dismiss do nothing, and transitionState records
		// which transition is running so TransitionDelegate knows which end it is handling.
		if(isActive == true)
			return;
		CompletedTransitioningEZTransition();
		transitionState = TransitionState.BringIn;
		isActive = true;
		transform.position = _targetPoint;
		if(GameController.Instance != null)
		{
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21);
		}
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.BringIn();
	}
	
	public override void OnDismiss()
	{
		if(isActive == false)
			return;
		CompletedTransitioningEZTransition();
		transitionState = TransitionState.Dismiss;
		isActive = false;
		panel.AddTempTransitionDelegate(TransitionDelegate);
		panel.Dismiss();
	}
	
	private void OnTapOK()
	{
		OnDismiss();
		// Unblocks at once, before the dismiss transition finishes.
		GameUIMgr.Instance.gameEndUI.BlockUI(false);
	}
	
	public void PopLevelUp(int level, Reward _reword)
	{
		text_levelVal.Text = level.ToString();
		text_coinVal.Text = "+" + _reword.goldAdd.ToString();
	}
	
	private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		if(transitionState == TransitionState.BringIn)
		{
			if(InGameCameraControl.IsExsit)
			{
				// The sound and the level text effect play only when the in-game camera exists.
				UnitsAudioHelper.PlayClip("gameEndLevUp", InGameCameraControl.Inst.CurPosition, SoundType.come);
				LevelUpTextEffect levelUpEffect = text_levelVal.GetComponent<LevelUpTextEffect>();
				if(levelUpEffect != null)
				{
					levelUpEffect.Play();
				}
			}
		}
		else if(transitionState == TransitionState.Dismiss)
		{
			if(GameController.Instance != null)
			{
				GameController.Instance.DisactiveMask();
			}
			// Broadcast before Destroy; GameEndUI's OnTapLevelUpOK listens for it and moves on to
			// achievements and unit unlocks.
			Messenger.Broadcast("LevelUpUI_TapOK");
			Destroy(gameObject);
		}
		transitionState = TransitionState.None;
	}
}
