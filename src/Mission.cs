/*
 * Drives one mission node on the map from MissionManager's records. Awake decides whether a
 * TimeLimit or ResourceLimit mission is still inside its 1800-second lock and, if so, starts a
 * one-second countdown. Refresh opens closed missions whose prerequisites are completed, then
 * shows markers, stars, name and level for the mission's type. Every node receives the
 * "MissionSelected" message: the matching node refreshes, scales up and may show its attack
 * button, and the previously selected one reverts. Listeners are added in Start and removed in
 * OnDestroy, after Awake has already set the lock state.
 */
using UnityEngine;
using System;

public class Mission : MonoBehaviour {
	public string missionID;
	
	public SpriteText text_name;
	public SpriteText text_timeRest;
	public PackedSprite ps_open;
	public PackedSprite ps_complated;
	public UIButton btn_choose;
	public UIButton btn_attack;
	
	public PackedSprite[] starGroup;
	
	public GameObject[] lines;
	
	/// <summary>
	/// Changed only by OnMissionSelected; Refresh reads it to decide whether the attack button
	/// shows.
	/// </summary>
	private bool isSelected;
	/// <summary>
	/// True while a timed mission's lock runs; it keeps the attack button hidden and is cleared
	/// when the countdown ends.
	/// </summary>
	private bool timeLocked;
		
	private const int TIME_LIMIT = 1800;//30分钟
	private const float CO = 0.003921569f;

	/// <summary>
	/// Name text colors; Awake overwrites both with one color for Endless, TimeLimit and
	/// ResourceLimit missions, so selecting those leaves the color unchanged.
	/// </summary>
	public Color unSelectedColor = new Color(219f * CO,214f * CO,166f * CO,1);
	public Color selectedColor = new Color(204 * CO,164 * CO,63 * CO,1);

	void Awake()
	{
		timeLocked = false;

		MissionType missionType = MissionManager.GetMissionType(missionID);

		if(missionType == MissionType.TimeLimit 
		   || missionType == MissionType.ResourceLimit)
		{
			// Compares now with the time stored for this mission: 1700 s ago is still locked with
			// 100 s left, while 1800 s or more is not locked.
			DateTime pastDate = PersistentDataHelper.ReadMissionTime(missionID);
			DateTime curDate = DateTime.Now;
			pastTime = curDate - pastDate;
			
			if(pastTime.TotalSeconds < TIME_LIMIT)
			{
				timeLocked = true;
			}
		}

		if(timeLocked)
		{
			MissionManager.Instance.AddTimeLockedMission(missionID);
			startCountTime = Time.time;
			// The first tick runs at once, then one runs every second, updating the timer text
			// until the lock expires.
			InvokeRepeating("RefreshTimeRepeating",0,1);
		}
		else
		{
			// Unlocked missions are removed from MissionManager's locked set.
			MissionManager.Instance.RemoveTimeLockedMission(missionID);
		}

		HideTimer (!timeLocked);
		
		if(missionType == MissionType.Endless
			|| missionType == MissionType.TimeLimit
				|| missionType == MissionType.ResourceLimit)
		{
			unSelectedColor = selectedColor =  new Color(0.06666667f,0.06666667f,0.06666667f,1);
			text_name.SetColor(unSelectedColor);
		}
	}

	void Start () 
	{
		Refresh();
		
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_choose, this, "OnTap");
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_attack, this, "OnTapAttack");
		
		Messenger<string>.AddListener("MissionSelected", OnMissionSelected);
		Messenger<string>.AddListener("MissionStateChange", OnMissionStateChange);
		Messenger.AddListener("UpdateMissionRecordData",Refresh);
	}

	
	void OnDestroy()
	{
		Messenger<string>.RemoveListener("MissionSelected", OnMissionSelected);
		Messenger<string>.RemoveListener("MissionStateChange", OnMissionStateChange);
		Messenger.RemoveListener("UpdateMissionRecordData",Refresh);
	}
	
	void RefreshTimeRepeating()
	{
		float cur = Time.time;
		float deltaTime = cur - startCountTime;
		
		// Remaining = 1800 − (elapsed before Awake + elapsed since Awake). Example: pastTime 1700
		// s and 40 s later give 60 s; the text never shows below 0.
		float timeLeft = TIME_LIMIT - (float)(pastTime.TotalSeconds + deltaTime);
		if(text_timeRest != null)//避免结算时还刷新计时时，已被销毁的text_timeRest组件被访问
			text_timeRest.Text = timeLeft > 0?Util.GetTimeStr(timeLeft): Util.GetTimeStr(0);
		// On expiry, the repeat stops and Refresh runs so the attack button and markers show the
		// unlocked state.
		if(  timeLeft <= 0)
		{
			timeLeft = 0;
			
			CancelInvoke("RefreshTimeRepeating");
			timeLocked = false;
			HideTimer (true);
			MissionManager.Instance.RemoveTimeLockedMission(missionID);
			
			Refresh();
		}
	}

	void HideTimer(bool _isHide)
	{
		if(text_timeRest != null)//避免结算时还刷新计时时，已被销毁的这些组件被访问
			text_timeRest.gameObject.SetActive(!_isHide);
	}
	
	/// <summary>
	/// Set in Awake only for TimeLimit and ResourceLimit missions; startCountTime is set only when
	/// the mission is locked.
	/// </summary>
	private TimeSpan pastTime;
	
	private float startCountTime;
	
	

	
	void Refresh()
	{
		// Clears open and completed markers first and keeps the attack button only for a selected,
		// unlocked mission. Only the per-type refresh turns the matching markers back on.
		ps_open.gameObject.SetActive(false);
		ps_complated.gameObject.SetActive(false);
		btn_attack.gameObject.SetActive(isSelected && !timeLocked);
		text_name.gameObject.SetActive(true);
		foreach(GameObject obj in lines)
		{
			if(obj != null)
				obj.SetActive(true);
		}
		
		MissionRecord missionRecord = MissionManager.Instance.GetMissionRecord(missionID);

		MissionRelation missionRelation = MissionRelation.GetMissionRelation(
			GlobalStateKeeper.Instance.PlayerCountry
			,missionID);
		
		//判断解锁逻辑
		if(missionRecord.GetMissionState() == MissionStateType.Close)
		{
			// Every listed prerequisite must be Completed; an empty PreMissions list leaves
			// hasOpen true and opens the mission.
			bool hasOpen = true;
			if(missionRelation != null)
			{
				foreach(string firedID in missionRelation.PreMissions)
				{
					MissionRecord preMissionRecord = MissionManager.Instance.GetMissionRecord(firedID);
					if (preMissionRecord.GetMissionState()
					    != MissionStateType.Completed)
					{
						hasOpen = false;
						break;
					}
				}
			}
			else	//未找到配置表相关数据就要屏蔽起不然进入关卡选择UI时会因为假为真一直卡在那
				hasOpen = false;
			
			
			if(hasOpen)
			{
				missionRecord.SetMissionState(MissionStateType.Open);
			}
		}

		
		string title = string.Empty;
		
		MissionType missionType = MissionManager.GetMissionType(missionID);
		
		if(missionType == MissionType.Normal)
		{
			
			// This reads missionRelation.CityID when a relation entry exists for this Normal
			// mission.
			if(missionRelation != null)
				title = MissionRelation.GetCityName(missionRelation.CityID);
		}
		else
		{
			title = MissionRelation.GetSpecialMissionName(missionType);
		}

		// A Normal mission without a relation entry keeps an empty name; the timed refresh methods
		// append the level afterwards.
		text_name.Text = title.ToUpper();
		// A type outside these four leaves both markers hidden after the resets above.
		switch(missionType)
		{
		case MissionType.Normal:
			RefreshNormal();
			break;
			
		case MissionType.Endless:
			RefreshEndless();
			break;
			
		case MissionType.ResourceLimit:
			RefreshResourceLimit();
			break;
			
		case MissionType.TimeLimit:
			RefreshTimeLimit();
			break;
		}
	}
	
	void RefreshNormal()
	{
		MissionRecord missionRecord = MissionManager.Instance.GetMissionRecord(missionID);
		// A closed mission hides its button state, stars, lines and name; otherwise the choose
		// button is enabled and exactly one of the open or completed markers shows.
		if(missionRecord.GetMissionState() == MissionStateType.Close)
		{
			HideAll();
			return;
		}
		
		SetButtonState(true);
		
		bool isComplated = missionRecord.GetMissionState() == MissionStateType.Completed;
		
		ps_complated.gameObject.SetActive(isComplated);
		ps_open.gameObject.SetActive(!isComplated);				
		
		MissionAdditionData additionData = 
			MissionManager.Instance.GetMissionAdditionData(missionID);
		
		// The star count is the number of completed subtasks, read together with the mission's
		// addition data.
		int totalCompletedSubTask = missionRecord.GetComplatedSubtaskNum(additionData);
		
		RefreshStars(totalCompletedSubTask);
	}
	
	/// <summary>
	/// Endless missions display exactly as Normal ones do.
	/// </summary>
	void RefreshEndless()
	{
		RefreshNormal();
	}
	
	void RefreshResourceLimit()
	{
		MissionRecord missionRecord = MissionManager.Instance.GetMissionRecord(missionID);
		if(missionRecord.GetMissionState() == MissionStateType.Close)
		{
			HideAll();
			return;
		}
		
		SetButtonState(true);
		
		bool isComplated = missionRecord.GetMissionState() == MissionStateType.Completed;
		
		ps_complated.gameObject.SetActive(isComplated);
		ps_open.gameObject.SetActive(!isComplated);				
		
		
		int level = missionRecord.GetMissionLevel();
		
		int totalCompletedSubTask = 0;
		// Stars come from the record of the level-specific extra mission; at level 0 there is
		// none, so every star shows Off.
		if(level > 0)
		{
			string extraMissionID = MissionManager.GetExtraMissionID(missionID,level);
			MissionRecord clsRecord = MissionManager.Instance.GetMissionRecord(extraMissionID);
			MissionAdditionData additionData = 
				MissionManager.Instance.GetMissionAdditionData(extraMissionID);
			
			totalCompletedSubTask = clsRecord.GetComplatedSubtaskNum(additionData);
		}
		
		// Appended after Refresh has set the name, so level 2 reads "NAME LV2".
		text_name.Text += " LV" + level;
		RefreshStars(totalCompletedSubTask);
	}
	
	/// <summary>
	/// Same display rules as RefreshResourceLimit.
	/// </summary>
	void RefreshTimeLimit()
	{
		MissionRecord missionRecord = MissionManager.Instance.GetMissionRecord(missionID);
		if(missionRecord.GetMissionState() == MissionStateType.Close)
		{
			HideAll();
			return;
		}
		
		SetButtonState(true);
		
		bool isComplated = missionRecord.GetMissionState() == MissionStateType.Completed;
		
		ps_complated.gameObject.SetActive(isComplated);
		ps_open.gameObject.SetActive(!isComplated);				
				
		int totalCompletedSubTask = 0;
		int level = missionRecord.GetMissionLevel();
		
		if(level > 0)
		{
			string extraMissionID = MissionManager.GetExtraMissionID(missionID,level);
			MissionRecord clsRecord = MissionManager.Instance.GetMissionRecord(extraMissionID);
			MissionAdditionData additionData = 
				MissionManager.Instance.GetMissionAdditionData(extraMissionID);
			
			
			totalCompletedSubTask = clsRecord.GetComplatedSubtaskNum(additionData);
		}
		
		text_name.Text += " LV" + level;
		RefreshStars(totalCompletedSubTask);
	}
	
	void HideAll()
	{
		SetButtonState(false);
		RefreshStars(-1);

		foreach(GameObject obj in lines)
		{
			if(obj != null)
				obj.SetActive(false);
		}
		
		text_name.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Toggles only the UIButton component; the button object stays active.
	/// </summary>
	void SetButtonState(bool _enabled)
	{
		btn_choose.enabled = _enabled;
	}
	
	
	void OnMissionSelected(string _missionID)
	{
		if(missionID == _missionID)
		{
			MissionRecord missionRecord = MissionManager.Instance.GetMissionRecord(missionID);
			
			if(missionRecord.GetMissionState() == MissionStateType.Close)
				return;

			// Closed or already-selected nodes ignore the selection, so the scale animation does
			// not restart.
			if(isSelected)
				return;
			
			// Refresh runs while isSelected is still false, so it hides the attack button; the
			// button is shown just below unless the mission is time-locked.
			Refresh();
			
			isSelected = true;
			
			text_name.SetColor(selectedColor);
			
			ScaleBig();
			
			if(!timeLocked)
			{
				btn_attack.gameObject.SetActive(true);
			}

		}
		else
		{
			// Any other ID, including an empty one, deselects this node only if it was selected;
			// the flag is cleared before Refresh so the attack button hides.
			if(!isSelected)
				return;
			
			isSelected = false;
			
			Refresh();

			text_name.SetColor(unSelectedColor);
			
			ScaleNormal();
		}
	}
	
	
	
	void ScaleBig()
	{
		
		// Grows linearly to 1.5, then ScaleToSelected settles the node at 1.35 when this tween
		// completes.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale"		, Vector3.one * 1.5f
			,"speed"	,10f
			,"easetype"	, iTween.EaseType.linear
			,"oncompletetarget", this.gameObject
			,"oncomplete"	, "ScaleToSelected"
			));//linear
	}
	
	void ScaleToSelected()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale"		, Vector3.one * 1.35f
			,"speed"	, 2
			
			));
	}
	
	void ScaleNormal()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale"		, Vector3.one
			,"speed"	, 5//just small
			
			));
	}
	
	//-1 为全空
	void RefreshStars(int _num)
	{
		if(_num < 0)
		{
			foreach(PackedSprite star in starGroup)
			{
				star.gameObject.SetActive(false);
			}
			return;
		}
		
		// Every star stays visible: the first _num, capped at the array length, play "On" and the
		// rest play "Off". With three stars, 2 gives On, On, Off, and 5 gives three On.
		int i = 0;
		
		for(i = 0; i < _num; i++)
		{
			if(i >= starGroup.Length)
				break;
			
			starGroup[i].gameObject.SetActive(true);
			starGroup[i].PlayAnim("On");
		}
		
		for(; i < starGroup.Length; i++)
		{
			starGroup[i].gameObject.SetActive(true);
			starGroup[i].PlayAnim("Off");
		}
	}

	/// <summary>
	/// Bound to btn_choose in Start through its name "OnTap"; OnTapAttack is bound to btn_attack
	/// the same way.
	/// </summary>
	public void OnTap()
	{
		MissionManager.Instance.SelectedMission(missionID);
		Messenger.Broadcast("MissionFinded");
	}
	
	void OnTapAttack()
	{		
		Messenger.Broadcast("OnMissionTapContinue");
	}
	
	void OnMissionStateChange(string _missionID)
	{
		if(missionID == _missionID)
		{
			Refresh();
		}
	}
}
