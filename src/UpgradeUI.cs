/*
 * Drives the upgrade panel's unit focus and badge counts. Awake subscribes to Messenger events
 * that record the focused unit, recount new-unit alerts and refresh the unclaimed achievement
 * count, and OnDestroy removes the same handlers. Start and OnBringIn make sure a unit code is
 * chosen for the player's current country, defaulting to that country's first code. Tapping info
 * opens item info, with an early-unlock price when the shown unit unlocks above the player's
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeUI : MonoBehaviour
{
    #region SET_PROPERTY
    public GameObject bar_down_obj;

    public AlertItem achieveAlert;
    public AlertItem soldierAlert;
    public AlertItem armorAlert;
    public AlertItem supportAlert;

    public UIButton btn_achieveBtn;
    #endregion

	#region PRIVATE_PROPERTY
	/// <summary>
	/// NONE means no country has been seen yet, so the first RefreshBarList call always picks a
	/// unit.
	/// </summary>
	private Country lastCountry = Country.NONE;
	private string lastArmyShow;
	private Push push;
    private int money;
    #endregion

    #region DELEGATE
    #endregion

    #region PRIVATE_METHOD
    #region UNITY_FUNCTION
    private void Awake()
    {
        push = FindObjectOfType(typeof(Push)) as Push;
        
        Messenger<string>.AddListener("MainPanelFocusUnits", OnFocusUnit);
        // Both handlers share one event, so a focus change also recounts the alerts with that unit
        // left out.
        Messenger<string>.AddListener("MainPanelFocusUnits", RefreshAlerts);
        Messenger.AddListener("RefreshAchieveNum", UpdateAchieveNum);
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_achieveBtn, this, "OnButtonAchievement");

    }
    
    private void Start()
    {
        RefreshBarList();
        RefreshAlerts(string.Empty);
        ResetLastArmyShow();

        UpdateAchieveNum();
    }
    
    private void OnDestroy()
    {
        Messenger<string>.RemoveListener("MainPanelFocusUnits", OnFocusUnit);  
        Messenger<string>.RemoveListener("MainPanelFocusUnits", RefreshAlerts);
        Messenger.RemoveListener("RefreshAchieveNum", UpdateAchieveNum);
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        if(null == ModelCamera.Instance)
        {
            ModelCamera.Instance = FindObjectOfType(typeof(ModelCamera)) as ModelCamera;
        }

        ModelCamera.Instance.gameObject.SetActive(true);

        // This runs before RefreshBarList, so after a country change the new country's first code
        // replaces the kept focus.
        OnFocusUnit(lastArmyShow);
        RefreshBarList();
    }
    #endregion

    /// <summary>
    /// Counts the country's units that have zero capacity and are neither pushed nor already seen,
    /// skipping the given code. A code's second character picks the badge: E counts as soldier, F
    /// as support, anything else as armor. Every code needs at least two characters.
    /// </summary>
    private void RefreshAlerts(string unit = "")
    {
        var spList = BasicAttrManager.instance.GetCodeList(Player.Instance.Country);
        int s = 0, t=0, a= 0;

        foreach (var item in spList)
        {
            if(string.Equals(item, unit)) continue;

            bool unMax = Player.GetUnitCapacity(item) == 0;
            bool watched = PersistentDataHelper.IsWatchedNewUnit(item);
            bool isPush =  UnlockUnitData.Instance.IsPushUnit(item);

			if(!isPush && unMax && !watched)
			{
                if(item[1] == 'E')
                {
                    s++;
                }
                else if(item[1] == 'F')
                {
                    a++;
                }
                else
                {
                    t++;
                }
			}
        }

        soldierAlert.SetUp(s);
        armorAlert.SetUp(t);
        supportAlert.SetUp(a);
    }

    private void UpdateAchieveNum()
    {
        achieveAlert.SetUp(AchievementMgr.Inst.GetUnRecievedAchievementNum());
    }

    private void RefreshBarList()
    {
		// If the country is unchanged, the current focus is kept. A country switch resets the
		// focus to the first code, so the list must not be empty.
		if(lastCountry != Country.NONE && lastCountry == Player.Instance.Country)
			return;
		lastCountry = Player.Instance.Country;

        Country country = lastCountry;
        List<string> armies = BasicAttrManager.instance.GetCodeList(country);
		lastArmyShow = armies[0];
	}

	private void ResetLastArmyShow()
	{
		// Unlike RefreshBarList, this keeps any non-empty focus while the country still matches,
		// and it leaves lastCountry untouched.
		if(lastCountry != Player.Instance.Country || 
            lastArmyShow == null || 
            string.Equals(lastArmyShow, string.Empty))
		{
            Country country = Player.Instance.Country;
            List<string> armies = BasicAttrManager.instance.GetCodeList(country);
			lastArmyShow = armies[0];
		}
	}
	
	private void OnChooseModel()
	{
		OutUIMgr.Instance.GotoChooseModel();
	}

    private void OnButtonAchievement()
    {
        // Press feedback: the button drops to 90% scale and then tweens back over 0.4 seconds.
        btn_achieveBtn.transform.localScale = Vector3.one * 0.9f;
        iTween.ScaleTo(btn_achieveBtn.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.4f));

        OutUIMgr.Instance.GotoAchievement(PanelID.Upgrade);
    } 
    
    private void OnTapInfo()    {
        // When the shown unit is the one Push is currently offering, its pack is shown again after
        // clearing the auto-show flag.
        if(ModelCamera.Instance.GetCurrentUnit() == push.CurrentUnitNameWithContry)
        {
            push.someOneAlreadyAutoShow = false;
            push.AutoShowUnitPack();
        }
        else if(UnlockUnitData.Instance.GetUnlockLevelByCode(ModelCamera.Instance.GetCurrentUnit()) > Player.Instance.Level)
        {
            string soldierCode = ModelCamera.Instance.GetCurrentUnit();
            Cost cost = BasicAttrManager.instance.GetExpandCost(soldierCode);

            money = 0;

            // The price is the expand cost plus a charge for each level of gap: 800 per level with
            // silver, 5 per level otherwise. For example, a cost of 1000 silver with unlock level
            // 12 and player level 9 gives 1000 + 800*3 = 3400.
            if(cost.CostType == CostType.SILVER)
            {
                money = cost.Value;
                money += 800*Mathf.Abs(Player.Instance.Level - UnlockUnitData.Instance.GetUnlockLevelByCode(soldierCode));

                // The silver price goes in the third argument, and -1 fills the slot for the other
                // currency.
                OutUIMgr.Instance.GotoItemInfo(soldierCode, -1, money);
            }
            else
            {
                money = cost.Value;
                money += 5 * Mathf.Abs(Player.Instance.Level - UnlockUnitData.Instance.GetUnlockLevelByCode(soldierCode));

                OutUIMgr.Instance.GotoItemInfo(soldierCode, money, -1);
            }
        }
        else
        {
            OutUIMgr.Instance.GotoItemInfo();
        }
    }
    
    private void OnButton_ShowSoldier()
    {
        ModelCamera.Instance.ShowSoldier();
    }
    
    private void OnButton_ShowTank()
    {
        ModelCamera.Instance.ShowTank();
    }
    
    private void OnButton_ShowSuper()
    {
        ModelCamera.Instance.ShowSuper();
    }
    
    private void OnFocusUnit(string _unitCode)
    {
        // A null code keeps the current focus.
        if (_unitCode != null)
        {
            lastArmyShow = _unitCode;
        }
    }

    #endregion

    #region COROUTINE
    #endregion

    #region EVENT_HANDLER
    #endregion
}
