/*
 * Shows the end-of-battle results panel, then walks the player through any follow-up popups. Init
 * stores the Reward, fills the shared stats and the sub-mission rows, and picks a layout for the
 * current mission type. It also starts the silver and experience count-ups, and the end of the
 * experience count-up starts the popup chain. That chain shows a level-up panel first, then queued
 * achievements, then queued unit unlocks. Each step advances on a Messenger event that is
 * broadcast when the previous popup is dismissed, and the chain may end by offering the comment
 * panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Dxxx;
using DataTable;
using SkillLib;

public class GameEndUI : BasePanel
{
	[SerializeField]private UIButton btn_playAgain;
	[SerializeField]private UIButton btn_home;

	public SpriteText Text_Tittle;
	public SpriteText Text_result;
	public SpriteText Text_Exp;
	public SpriteText Text_ExpAdd;
	public SpriteText Text_TimeValue;
	public SpriteText Text_Kill;
	public SpriteText Text_KillValue;
	public SpriteText Text_SilverAdd;
	public PackedSprite ps_timeIcon;
	public PackedSprite ps_coinIcon;
	public SpriteText Text_Btn_Menu;
	
	public UIButton AddFriendBtn;
	public CommentUI commentUI;
	private LevelUpUI levelUpUI;
	/// <summary>
	/// Rebuilt by CalcAchievement on each Popup and drained one ID per achievement shown; while it
	/// is still null, PopAchievement logs an error and returns false.
	/// </summary>
	private Queue<string> achievementsQueue;
	private AchievementUnlocked achievementUnlock;
	/// <summary>
	/// Rebuilt from reward.unlockUnits on each Popup and drained one ID per unit shown;
	/// PopUnitUnlockPanel treats null as a failure.
	/// </summary>
	private Queue<string> unitUnlockQueue;
	private UnitUnlockPanel unitUnlockPanel;
	
	public SubMissionResult[] subMissions;
	public ExtraReward extraReward;
	public ExtraRewardOnline extraRewardOnline;
	/// <summary>
	/// Set by Init and read by ShowCommonInfo, ShowOnlineCommon, IsLevelUp and Popup, so Init must
	/// run before any of them.
	/// </summary>
	private Reward reward;
	/// <summary>
	/// Commander level after the reward, cached in Popup and later checked by TryAskComment.
	/// </summary>
	private int nextLV;

	void Start ()
	{
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_home,this,"OnTapHome");
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_playAgain,this,"OnTapPlayAgain");
	}

	void Awake()
	{
		InitUIPanel();
		// Registered here and removed in OnDestroy; the popups broadcast these when the player
		// confirms, and that advances the chain.
		Messenger.AddListener("UnitUnlockPanel_TapOK",OnTapUnlockPanelOK);
		Messenger.AddListener("AchievementUnlocked_TapOK",OnTapAchievementOK);
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener("UnitUnlockPanel_TapOK",OnTapUnlockPanelOK);
		Messenger.RemoveListener("AchievementUnlocked_TapOK",OnTapAchievementOK);
	}
	
	public void OnBringIn(Vector3 _targetPoint)
	{
		transform.position = _targetPoint;
		if(GameController.IsExsit)
			GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21);
		panel.BringIn();
	}

	public override void OnDismiss()
	{
		// The delegate removes the mask once the dismiss transition reports back.
		panel.AddTempTransitionDelegate(TransitionDelegate2);
		panel.Dismiss();
	}
	
	private void TransitionDelegate2(UIPanelBase panel, EZTransition transition)
	{
		if(GameController.IsExsit)
			GameController.Instance.DisactiveMask();
	}

	private void OnTapPlayAgain()
	{
		BattleManager.Inst.PrepareLocalBattle();
		EZGUIUtil.SetBtnInActiveState(btn_playAgain);
		LoadingUtil._inst.LoadScene(MissionManager.MissionMappingLevel(MissionManager.Instance.CurMission));
	}

	private void OnTapHome()
	{
		// Closes whichever online session the global state marks as active; any other state
		// disconnects nothing before leaving.
		if(GlobalStateKeeper.Instance.IsInState(GameState.GAMECENTER))
		{
			GCSessionController.inst.Disconnect();
		}
		else if(GlobalStateKeeper.Instance.IsInState(GameState.GOOGLEPLAY))
		{
			GPGSController.inst.Disconnect();
		}
		else if(GlobalStateKeeper.Instance.IsInState(GameState.PHOTON))
		{
			PhotonNetwork.Disconnect();
		}
		EZGUIUtil.SetBtnInActiveState(btn_home);
		// Restores normal time scale before returning to the main scene.
		Time.timeScale = 1.0f;
		GameUIMgr.Instance.GotoMainScene();
	}
	
	private void OnTapGameCenter()
	{
	}

	/// <summary>
	/// _nWaves is used only by the Endless layout. Shared info and sub-mission rows are filled
	/// first; practice mode and the two limit mission types then hide play-again and centre the
	/// home button at x = 0.
	/// </summary>
	public void Init(FightResult _result, Reward reward, int _nWaves)
	{
		this.reward = reward;
		
		ShowCommonInfo();
		ShowSubMissionResult();
		AddFriendBtn.gameObject.SetActive(false);
		bool ifResultHide = false;
		if(GlobalStateKeeper.Instance.IsInState(GameState.PRACTICE))
		{
			ifResultHide = true;
		}
		else if(MissionManager.Instance.CurMissionType == MissionType.ResourceLimit
			|| MissionManager.Instance.CurMissionType == MissionType.TimeLimit)
		{
			ifResultHide = true;
		}
		if(ifResultHide)
		{
			btn_playAgain.gameObject.SetActive(false);
			Vector3 v = btn_home.transform.localPosition;
			v.x = 0;
			btn_home.transform.localPosition = v;
		}
		switch(MissionManager.Instance.CurMissionType)
		{
		case MissionType.Normal:
			ShowNormalMission(_result);
			break;
		case MissionType.Endless:
			ShowEndless(_result, _nWaves);
			break;
		case MissionType.ResourceLimit:
			ShowResourceLimit(_result);
			break;
		case MissionType.TimeLimit:
			ShowTimeLimit(_result);
			break;
		case MissionType.Online:
			ShowOnlineCommon(_result);
			break;
		}
		// Assigned after the switch, so this text replaces whatever title the per-type method set.
		Text_Tittle.Text = FightingManager.Inst.GameEndText;
	}

	void ShowOnlineCommon(FightResult _result)
	{
		extraReward.Hide();
		
		if(_result == FightResult.Win)
		{
			extraRewardOnline.Show(_result, reward);
		}
		else{
			extraRewardOnline.Hide();
		}
		// Positive gains get an explicit plus sign, while zero or negative values print as the
		// number alone: 12 shows +12 and -5 shows -5.
		if(reward.pointAdd > 0)
		{
			Text_result.Text = "VS.POINT: " + Color.green +"+" + reward.pointAdd;
		}
		else
		{
			Text_result.Text = "VS.POINT: " + Color.green + reward.pointAdd;
		}
		if(_result == FightResult.Win)
			Text_Tittle.Text = LanguageManager.Inst.GetText("YOU WIN!");
		else if(_result == FightResult.Lose)
			Text_Tittle.Text = LanguageManager.Inst.GetText("YOU LOSE!");
		else
			Text_Tittle.Text = LanguageManager.Inst.GetText("DRAW!");
		
		Text_Kill.Text = "KILLS";
		Text_KillValue.Text = PlayerCommander2D.Instance.TotalKillNum.ToString();
		
		Analytics._inst.SetCustomDimension_VSPount( reward.pointAdd );
	}
	
	void ShowNormalMission(FightResult _result)
	{
		extraReward.Hide();
		extraRewardOnline.Hide();
		
		if(_result == FightResult.Win)
			Text_Tittle.Text = LanguageManager.Inst.GetText("VICTORY!");
		else
			Text_Tittle.Text = LanguageManager.Inst.GetText("FAILURE!");
		
		Text_Kill.Text = "KILLED";
		// Normal missions show units lost (TotalLostNum) under KILLED; every other type shows
		// TotalKillNum under KILLS.
		Text_KillValue.Text = PlayerCommander2D.Instance.TotalLostNum.ToString();
	}
	
	void ShowEndless(FightResult _result, int _wave)
	{
		extraReward.ShowEndless(_wave);
		extraRewardOnline.Hide();
		
		Text_Tittle.Text = LanguageManager.Inst.GetText("GAME OVER!");
		
		Text_Kill.Text = "KILLS";
		Text_KillValue.Text = PlayerCommander2D.Instance.TotalKillNum.ToString();
	}

	void ShowResourceLimit(FightResult _result)
	{
		if(_result == FightResult.Win)
			Text_Tittle.Text = LanguageManager.Inst.GetText("VICTORY!");
		else
			Text_Tittle.Text = LanguageManager.Inst.GetText("FAILURE!");
		
		extraRewardOnline.Hide();
		extraReward.ShowResourceLimit(PlayerCommander2D.Instance.TotalRecourceCost);

		Text_Kill.Text = "KILLS";
		Text_KillValue.Text = PlayerCommander2D.Instance.TotalKillNum.ToString();
	}

	void ShowTimeLimit(FightResult _result)
	{
		if(_result == FightResult.Win)
			Text_Tittle.Text = LanguageManager.Inst.GetText("VICTORY!");
		else
			Text_Tittle.Text = LanguageManager.Inst.GetText("FAILURE!");

		extraRewardOnline.Hide();
		extraReward.ShowTimeLimit(PlayerCommander2D.Instance.TotalFightTime);

		Text_Kill.Text = "KILLS";
		Text_KillValue.Text = PlayerCommander2D.Instance.TotalKillNum.ToString();
	}
	
	void ShowCommonInfo()
	{
		float time = PlayerCommander2D.Instance.TotalFightTime;

		// Only Online and Normal missions show the fight time. Other types hide the time icon and
		// value and slide the kill, silver and experience elements 90 units left to close the gap.
		bool ifShowTimeInfo = false;
		if(MissionManager.Instance.CurMissionType == MissionType.Online)
		{
			ifShowTimeInfo = true;
		}
		// MissionType.Normal
		else if((int)MissionManager.Instance.CurMissionType == 0)
		{
			ifShowTimeInfo = true;
		}
		if(ifShowTimeInfo)
		{
			Text_TimeValue.Text = Util.GetTimeStrWithoutHours(time);
		}
		else
		{
			ps_timeIcon.gameObject.SetActive(false);
			Text_TimeValue.gameObject.SetActive(false);
			int delta = 90;
			Vector3 v = Vector3.left * delta;
			Text_Kill.transform.Translate(v);
			Text_KillValue.transform.Translate(v);
			ps_coinIcon.transform.Translate(v);
			Text_SilverAdd.transform.Translate(v);
			Text_Exp.transform.Translate(v);
			Text_ExpAdd.transform.Translate(v);
		}
		NumberIncreaseEffect.IncreaseAddOnSpriteText(Text_SilverAdd, 0, reward.silverAdd, 1.0f, null, 0.5f);
		// Both rewards count up from 0, but only the experience one passes OnExpAddOver, so its
		// finish is what starts the popup chain.
		NumberIncreaseEffect.IncreaseAddOnSpriteText(Text_ExpAdd, 0, reward.expAdd, 1.0f, OnExpAddOver, 0.5f);
	}
	
	private void ShowSubMissionResult()
	{
		bool ifPracticeMode = GlobalStateKeeper.Instance.IsInState(GameState.PRACTICE);
		try
		{
			if(!ifPracticeMode)
			{
				if(MissionManager.Instance.CurMissionType == MissionType.TimeLimit ||
				   MissionManager.Instance.CurMissionType == MissionType.ResourceLimit)
				{
					MissionRecord mr = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
					int curLv = mr.GetMissionLevel();
	                // After a level-up the record already holds the new level, so one is
	                // subtracted to show the level that was played; a stored 4 after a level-up
	                // shows LV 3.
	                if(MissionManager.Instance.IsMissionLevelUp)
						curLv--;
					Text_result.Text = LanguageManager.Inst.GetText(MissionManager.Instance.CurMissionType.ToString()) + LanguageManager.Inst.GetText(" LV ") + curLv;
				}
				// MissionType.Normal
				else if((int)MissionManager.Instance.CurMissionType == 0)
				{
					MissionRelation mr = MissionRelation.GetMissionRelation(Player.Instance.Country, MissionManager.Instance.CurMission);
					string cityName = MissionRelation.GetCityName(mr.CityID);
					Text_result.Text = LanguageManager.Inst.GetText("Mission") + MissionManager.Instance.CurMission + " : " + cityName;
				}
				else
				{
					Text_result.Text = LanguageManager.Inst.GetText(MissionManager.Instance.CurMissionType.ToString());
				}
			}
			List<MissionEndSubResult> _resultList = MissionManager.Instance.CurResultList;
			int i = 0;
			// Pairs results with row slots by index, and results beyond the slot count are
			// dropped. The second loop passes null to the remaining slots, so 2 results and 3
			// slots leave slot 2 empty.
			for(i = 0; i < _resultList.Count; i++)
			{
				if(i < subMissions.Length)
				{
					subMissions[i].Init(_resultList[i],i);
				}
				else
					break;
			}
			for( ; i < subMissions.Length; i++)
			{
				subMissions[i].Init( null, i);
			}
		}
		catch
		{
            // Any exception in the block ends up here and is only logged, so the panel keeps
            // whatever text and rows were set before the failure.
            Debug.Log("ShowSubMissionResult ERROR !!!");
            Debug.Log("CurResultList : " + MissionManager.Instance.CurResultList);
            if(MissionManager.Instance.CurResultList != null)
            Debug.Log("CurResultList.Count" + MissionManager.Instance.CurResultList.Count);
			Debug.Log("this.subMissions :" + subMissions);
			if(this.subMissions != null)
			{
			    Debug.Log("this.subMissions.Length" + this.subMissions.Length);
                foreach(SubMissionResult i in subMissions)
					Debug.Log(i.gameObject);
			}
		}
	}

	bool IsLevelUp()
	{
		// Rebuilds the pre-battle experience by subtracting reward.expAdd and compares the two
		// levels. With Exp 500 and expAdd 120, the level at 380 is compared with the level at 500,
		// and only a higher level afterwards counts. A missing Player counts as 0 experience.
		int _playerExp = Player.Instance == null ? 0 : Player.Instance.Exp;
		int _playerExpBefore = _playerExp - reward.expAdd;
		int _level = DataUtil.GetCmdLevel( _playerExpBefore );
		int _levelAfter = GetCmdLevel();
		return _levelAfter > _level;
	}

	int GetCmdLevel()
	{
		int _exp = Player.Instance == null ? 0 : Player.Instance.Exp;
		return DataUtil.GetCmdLevel(_exp);
	}
	
	public void BlockUI(bool ifShouldBlock)
	{
		// LevelUpUI blocks these on its Start and unblocks them when OK is tapped.
		btn_home.controlIsEnabled = !ifShouldBlock;
		btn_playAgain.controlIsEnabled = !ifShouldBlock;
	}

	void OnExpAddOver()
	{
		// If the online extra reward is visible, it is brought in first at a fixed spot and Popup
		// runs from its transition delegate; otherwise Popup runs at once.
		if(extraRewardOnline.gameObject.activeSelf)
		{
			extraRewardOnline.transform.localPosition = new Vector3(267, 115, -1);
			extraRewardOnline.GetComponent<UIPanel>().AddTempTransitionDelegate(TransitionDelegate);
			extraRewardOnline.BringIn();
		}
		else
		{
			Popup();
		}
	}
	
	void Popup()
	{
		// The achievement and unit panels are created only when their queue has entries, and they
		// wait at DisappearPosition until brought in.
		nextLV = GetCmdLevel();
		CalcAchievement();
		CalcUnlockUnits(reward);

		if(achievementsQueue.Count > 0)
		{
			achievementUnlock = (Instantiate(Resources.Load("Prefab/UI/InGame/CommanderLevelUp/AchievementUnlocked"),
				GameUIMgr.Instance.DisappearPosition,Quaternion.identity) as GameObject).GetComponent<AchievementUnlocked>();
			achievementUnlock.transform.parent = transform.parent;
		}
		if(unitUnlockQueue.Count > 0)
		{
			unitUnlockPanel = (Instantiate(Resources.Load("Prefab/UI/InGame/CommanderLevelUp/UnitUnlockPanel"),
				GameUIMgr.Instance.DisappearPosition,Quaternion.identity) as GameObject).GetComponent<UnitUnlockPanel>();
			unitUnlockPanel.transform.parent = transform.parent;
		}

		// The order is level-up, then achievements, then unit unlocks. The LevelUpUI_TapOK
		// listener is added only here and removed in OnTapLevelUpOK, so it handles one level-up
		// panel.
		if(IsLevelUp())
		{
			levelUpUI = (Instantiate(Resources.Load("Prefab/UI/InGame/CommanderLevelUp/LevelUpUI")) as GameObject).GetComponent<LevelUpUI>();
			levelUpUI.transform.parent = GameUIMgr.Instance.transform;
			levelUpUI.OnBringIn(transform.position - Vector3.forward * 50);
			levelUpUI.PopLevelUp(nextLV, reward);
			Messenger.AddListener("LevelUpUI_TapOK",OnTapLevelUpOK);
		}
		else if(PopAchievement() == false)
		{
			PopUnitUnlockPanel();
		}
	}

	void TransitionDelegate(UIPanelBase panel, EZTransition transition)
	{
		Popup();
	}
	
	void OnTapLevelUpOK()
	{
		Messenger.RemoveListener("LevelUpUI_TapOK",OnTapLevelUpOK);
		// The && short-circuits: units are tried only when no achievement was shown, and the
		// comment prompt only when neither popped.
		if(PopAchievement() == false && PopUnitUnlockPanel() == false)
		{
			TryAskComment();
		}
	}
	
	private bool PopAchievement()
	{
		if(achievementsQueue == null)
		{
			Debug.LogError("PopAchievement failed");
			return false;
		}
		bool _ifPopSomething = false;
		if(achievementsQueue.Count > 0)
		{
			// The ID is dequeued even if binding fails, so a bad ID is logged and skipped rather
			// than retried.
			string achievementID = achievementsQueue.Dequeue();

			if(achievementUnlock != null)
			{
				try
				{
					bool _ifBindSuccess = achievementUnlock.BindAchievement(achievementID);
					if(_ifBindSuccess)
					{
						achievementUnlock.OnBringIn(transform.parent.position - Vector3.forward * 50);
						_ifPopSomething = true;
					}
				}
				catch
				{
					Debug.LogError("PopAchievement :" + achievementID + "  error!");
				}
			}
			if(_ifPopSomething == false)
			{
				Debug.LogError("PopAchievement  error!");
			}
		}
		return _ifPopSomething;
	}

	private void OnTapAchievementOK()
	{
		if(PopAchievement() == false && PopUnitUnlockPanel() == false)
		{
			TryAskComment();
		}
	}
	
	void CalcAchievement()
	{
		achievementsQueue = new Queue<string>();
		foreach(string achievementID in AchievementMgr.Inst.LatestAchievements)
		{
			achievementsQueue.Enqueue(achievementID);
		}
	}
	
	private bool PopUnitUnlockPanel()
	{
		if(unitUnlockQueue == null)
		{
			Debug.LogError("PopUnitUnlockPanel failed");
			return false;
		}
		bool _ifPopSomething = false;
		if(unitUnlockQueue.Count > 0)
		{
			string _unitID = unitUnlockQueue.Dequeue();
			if(unitUnlockPanel != null)
			{
				try
				{
					bool _ifBindSuccess = unitUnlockPanel.UnlockedUnit(_unitID);
					if(_ifBindSuccess)
					{
						unitUnlockPanel.OnBringIn(transform.parent.position - Vector3.forward * 50);
						_ifPopSomething = true;
					}
				}
				catch
				{
					Debug.LogError("PopUnitUnlockPanel :" + _unitID + " error!");
				}
			}
			if(_ifPopSomething == false)
			{
				Debug.LogError("PopUnitUnlockPanel error!");
			}
		}
		return _ifPopSomething;
	}
	
	private void OnTapUnlockPanelOK()
	{
		// Unit unlocks come last in the chain, so once this queue is empty only the comment prompt
		// remains.
		if(PopUnitUnlockPanel() == false)
		{
			TryAskComment();
		}
	}
	
	void CalcUnlockUnits(Reward _reward)
	{
		unitUnlockQueue = new Queue<string>();
		foreach(string unitid in _reward.unlockUnits)
		{
			unitUnlockQueue.Enqueue(unitid);
		}
	}

	private void TryAskComment()
	{
		// Offers the comment panel only on every third level (3, 6, 9 …), only if the IsRated key
		// was never saved, and only if a CommentUI is assigned.
		if(nextLV % 3 == 0 && !PlayerPrefs.HasKey("IsRated") && commentUI != null)
		{
			commentUI.OnBringIn(transform.position - Vector3.forward * 6);
		}
	}
}
