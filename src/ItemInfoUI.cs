/*
 * Shows one unit's details (attack type, attributes, rank, experience progress and buy state) and
 * handles buying it. A caller first calls one of the SetUp overloads, which set unitCode and
 * goodsCost and then draw everything through Refresh. OnBringIn then moves the panel into view
 * behind a mask, and OnDismiss with TransitionDelegate undoes that after the exit transition. A
 * purchase goes from OnTapPurchase to DoPurchase, which posts the new army data and balance.
 * OnSuccess applies the purchase locally, updates achievements and redraws the panel, while
 * isPurchasing blocks a second post until a callback arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemInfoUI : BasePanel
{
    public ModelCamera modelCamera;
	public SpriteText levelText;
	public SpriteText txt_extAttr1;
	public SpriteText txt_extAttr2;
    public SpriteText txt_extAttr3;
    public SpriteText txt_extAttr4;
	public SpriteText[] txt_attrValue;
	public SpriteText codeText;
    public SpriteText infoText;
	public PackedSprite[] ps_attrIcon;
	public SpriteText payVal;
    public SpriteText unlockLevelText;
    public SpriteText buyText;
    public PackedSprite ps_silver;
	public UIProgressBar pgBar;
    public PackedSprite rankSpr;
    public GameObject buyBtn;
    public GameObject limitBanner;
    public SpriteText limitText;
    public GameObject expireObj;
    public SpriteText expireText;
	
	private Push push;
	
    /// <summary>
    /// Set to true only when funds suffice and a post is sent; OnSuccess, OnFailed and OnTimeOut
    /// each clear it, so a new purchase is possible only after a reply.
    /// </summary>
    private bool isPurchasing = false;
    /// <summary>
    /// Assigned only by SetUp. Refresh, DoPurchase and OnSuccess all read it, so SetUp must run
    /// before any of them.
    /// </summary>
    private Cost goodsCost;
	/// <summary>
	/// Empty until SetUp runs. It is compared with HideItemInfoUI messages and with push's current
	/// unit.
	/// </summary>
	private string unitCode = string.Empty;
    /// <summary>
    /// Id of the achievement whose star count changed on the last purchase, or null; it is passed
    /// to the purchase-success screen.
    /// </summary>
    private string upgradedAchieve;

    void Awake()
    {
        // Looked up once. OnBringIn and Update read push without a null check, so a Push object is
        // expected in the scene.
        push = FindObjectOfType(typeof(Push)) as Push;
        InitUIPanel();
        // Lets other code close this panel by broadcasting a unit code. The listener is removed in
        // OnDestroy.
        Messenger<string>.AddListener("HideItemInfoUI", HideItemInfoUI);
    }
    void OnDestroy()
    {
        Messenger<string>.RemoveListener("HideItemInfoUI", HideItemInfoUI);
    }
    void HideItemInfoUI(string name)
    {
        // Dismisses only when the broadcast code equals the unit shown, so a message for another
        // unit leaves the panel open.
        if (unitCode == name)
        {
            OnDismiss();
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        // Repeated calls are ignored until OnDismiss clears isActive.
        if (isActive)
            return;
        isActive = true;
        transform.position = _tarPoint;
        // Places the mask 10 units further along z than the panel; its taps reach OnDismiss
        // through OnMaskTap.
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
		
		ModelCamera.Instance.ShowUnit(unitCode);
        // Update (the countdown) runs only for the unit push currently tracks; OnSuccess disables
        // it again.
        if (unitCode == push.CurrentUnitNameWithContry)
        {
            enabled = true;
        }
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        // Cleanup is deferred to TransitionDelegate so it happens after the dismiss transition
        // ends rather than at once.
        panel.AddTempTransitionDelegate(TransitionDelegate);

        panel.Dismiss();
    }


    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
		// Reverses OnBringIn: cancels the model view, moves the panel off-screen, hides the mask
		// and dequeues the panel.
		ModelCamera.Instance.CancelShow();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Rewrites the countdown every frame while enabled and while the shown unit is push's
        // current one.
        if (unitCode == push.CurrentUnitNameWithContry)
        {
            expireText.Text = push.GetTimeLeft();
        }
    }

    #region Animation
    
	
    /// <summary>
    /// A gold price of -1 means no gold price, so (code, -1, 500, false) sells for 500 silver and
    /// (code, 20, 500, true) for 20 gold. featured shows the limited banner and the expiry timer.
    /// </summary>
    public void SetUp(string _unitCode, int _goldPrice, int _silverPrice, bool featured)
    {
        unitCode = _unitCode;
        if (_goldPrice != -1)
        {
            goodsCost = new Cost(CostType.GOLD, _goldPrice);
        }
        else
        {
            goodsCost = new Cost(CostType.SILVER, _silverPrice);
        }

        if (featured)
        {
            limitBanner.SetActive(true);
            limitText.Text = LanguageManager.Inst.GetText("LIMITED TIME OFFER!");
            expireObj.SetActive(true);
        }
        else
        {
            limitBanner.SetActive(false);
            limitText.Text = LanguageManager.Inst.GetText("LIMITED TIME OFFER!");
            expireObj.SetActive(false);
        }
        Refresh();
    }

    /// <summary>
    /// Price comes from the expand cost. The banner shows "FEATURED UNIT!" only for codes in
    /// modelCamera.hideUnit, and the expiry timer is always hidden.
    /// </summary>
    public void SetUp(string _unitCode)
    {
        unitCode = _unitCode;
        goodsCost = BasicAttrManager.instance.GetExpandCost(unitCode);
        if(modelCamera.hideUnit.Contains(_unitCode)){
			limitBanner.SetActive(true);
			limitText.Text = LanguageManager.Inst.GetText("FEATURED UNIT!");
		}else{
			limitBanner.SetActive(false);
		}
        expireObj.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Rebuilds every field from current player data, so it can be called again after a purchase.
    /// </summary>
    void Refresh()
    {
        UnitAttrWrap _wrap = UnitAttrWrap.GetPlayerUnitAttr(unitCode, true);

        txt_extAttr1.Text = LanguageManager.Inst.GetText("Attack Type") + " : " + LanguageManager.Inst.GetText(GUIDataManager.Inst.GetDisplayUnitAttackType(unitCode));

        // Support units show only attack type and training time; other units also show attack
        // range and speed.
        if (DataUtil.IsSupport(unitCode))
        {
            txt_extAttr3.Hide(true);
            txt_extAttr4.Hide(true);
            txt_extAttr2.Text = LanguageManager.Inst.GetText("Training Time") + " : " + _wrap.buildTime;
        }
        else
        {
            txt_extAttr4.Hide(false);
            txt_extAttr3.Hide(false);
            txt_extAttr2.Text = LanguageManager.Inst.GetText("Attack Range") + " : " + _wrap.atkDist;
            txt_extAttr3.Text = LanguageManager.Inst.GetText("Speed") + " : " + _wrap.moveSpeed;
            txt_extAttr4.Text = LanguageManager.Inst.GetText("Training Time") + " : " + _wrap.buildTime;
        }

        levelText.Text = Player.GetUnitLevel(unitCode).ToString();
        codeText.Text = LanguageManager.Inst.GetText(unitCode);

        List<string> _displayAttrList = GUIDataManager.Inst.GetUnitDisplayAttrList(unitCode);

        // Slots beyond the attribute count are hidden. With 5 slots and 3 attributes, slots 0–2
        // show and 3–4 hide. The loop below skips indexes past either array's length.
        for (int i = 0; i < ps_attrIcon.Length; i++)
        {
            ps_attrIcon[i].gameObject.SetActive(i < _displayAttrList.Count);
        }
        for (int i = 0; i < txt_attrValue.Length; i++)
        {
            txt_attrValue[i].gameObject.SetActive(i < _displayAttrList.Count);
        }

        for (int i = 0; i < _displayAttrList.Count; i++)
        {
            string iconName = GUIDataManager.Inst.GetAttrIconName(_displayAttrList[i]);
            object attrVal = UnitAttrWrap.GetAttrValue(_wrap, _displayAttrList[i]);
            if (i < txt_attrValue.Length)
            {
                txt_attrValue[i].Text = LanguageManager.Inst.GetText(_displayAttrList[i]) + " : " + attrVal.ToString();
                // For codes containing "E4", a label containing "REPAIR" is replaced by "CURE",
                // keeping the value.
                if(unitCode.Contains("E4") && txt_attrValue[i].Text.Contains("REPAIR"))
                {
                    txt_attrValue[i].Text = "CURE" + " : " + attrVal.ToString();
                }
            }
                
            if (i < ps_attrIcon.Length)
                ps_attrIcon[i].PlayAnim(iconName);
        }

        // Level 3 gives frame 2; level 0 or level 8 falls outside 0–5 and shows frame 0.
        int rank = Player.GetUnitLevel(unitCode) - 1;
        if (rank < 0 || rank > 5)
        {
            rank = 0;
        }
        rankSpr.PlayAnim(rank);

        // Capacity picks the buy area: 0 shows price and BUY, a negative value shows BUY EARLY
        // plus the unlock level, and a positive value hides the button and shows the info text.
        int unitCount = Player.GetUnitCapacity(unitCode);

        // Everything is first reset to hidden so state from an earlier Refresh does not carry over
        // into the chosen branch.
        buyBtn.SetActive(true);
        buyBtn.GetComponent<UIButton>().Hide(false);
        infoText.gameObject.SetActive(false);
        payVal.gameObject.SetActive(false);
        buyText.gameObject.SetActive(false);
        unlockLevelText.gameObject.SetActive(false);
        ps_silver.gameObject.SetActive(false);

        if (unitCount == 0)
        {
            ps_silver.gameObject.SetActive(true);
            if(goodsCost.CostType == CostType.GOLD){
                // Frame 1 is the gold icon and frame 0 the silver one.
                ps_silver.PlayAnim(1);
            }else{
                ps_silver.PlayAnim(0);
            }
            payVal.gameObject.SetActive(true);
            buyText.gameObject.SetActive(true);
            buyText.Text = LanguageManager.Inst.GetText("BUY");
            payVal.Text = goodsCost.Value.ToString();
        }
        else if (unitCount < 0)
        {
            ps_silver.gameObject.SetActive(true);
            if(goodsCost.CostType == CostType.GOLD){
                ps_silver.PlayAnim(1);
            }else{
                ps_silver.PlayAnim(0);
            }
            payVal.gameObject.SetActive(true);
            buyText.gameObject.SetActive(true);
            buyText.Text = LanguageManager.Inst.GetText("BUY EARLY");
            buyBtn.GetComponent<UIButton>().Hide(false);
            payVal.Text = goodsCost.Value.ToString();
            unlockLevelText.gameObject.SetActive(true);
            unlockLevelText.Text = "LEVEL " + UnlockUnitData.Instance.GetUnlockLevelByCode(unitCode) + " REQUIRED";
        }
        else
        {
            buyBtn.SetActive(false);
            infoText.Text = LanguageManager.Inst.GetText(unitCode + "info");
            infoText.gameObject.SetActive(true);
        }

		int exp = Player.GetUnitsExp(unitCode);
        pgBar.Value = GetUpgradeProgress(unitCode, exp);
    }

    /// <summary>
    /// Returns how far exp is through the current level. For example, if the level starts at 300
    /// total exp and needs 200 more, exp 350 gives (350-300)/200 = 0.25. exp is truncated to int
    /// first.
    /// </summary>
    public static float GetUpgradeProgress(string _unitCode, float exp)
    {
        int totalExp = (int)exp;

        int curLv = UnitWeightData.Instance.CalcUnitLevel(_unitCode, totalExp);
        int curLvMinTotalExp = UnitWeightData.Instance.CalcUnitMinTotalExp(_unitCode, curLv);
        int oddExp = totalExp - curLvMinTotalExp;

        return (float)oddExp / UnitWeightData.Instance.CalcUnitUpgradeExp(_unitCode, curLv);
    }

    /// <summary>
    /// Writes the base value with any tech bonus, as built by AddVal.
    /// </summary>
    void ShowAddition(SpriteText txt, int noTechVal, int techVal)
    {
        txt.Text = noTechVal + AddVal(noTechVal, techVal);
    }

    string GetVal(int noTechVal, int techVal)
    {
        return noTechVal + AddVal(noTechVal, techVal);
    }

    /// <summary>
    /// Returns " + difference" only when techVal exceeds noTechVal: (10, 14) gives " + 4", while
    /// (10, 8) or (10, 10) gives an empty string.
    /// </summary>
    string AddVal(int noTechVal, int techVal)
    {
        string str = string.Empty;
        if (techVal > noTechVal)
        {
            str = " + " + (techVal - noTechVal);
        }
        return str;
    }
	
    #endregion

    #region local functions
    void OnTapBack()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoMain();
    }

    void OnTapPurchase()
    {

        DoPurchase();
    }

    /// <summary>
    /// Returns at once while a post is pending. Otherwise isPurchasing doubles as the funds check;
    /// when funds fall short it stays false and the more-gold screen opens.
    /// </summary>
    void DoPurchase()
    {
        if (isPurchasing) return;

        if (goodsCost.CostType == CostType.GOLD)
        {
            isPurchasing = Player.Instance.Gold >= goodsCost.Value;
        }
        else
        {
            isPurchasing = Player.Instance.Silver >= goodsCost.Value;
        }
        if (isPurchasing)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            Dictionary<string, ArmySaveData> armyDataList = new Dictionary<string, ArmySaveData>();
            
            // The bought unit is merged into the exported army data before posting, so the server
            // receives the full army including it.
            ArmySaveData data = new ArmySaveData(0, 1);

            armyDataList.Add(unitCode, data);

            string jsonTestRep = Player.Instance.ExportArmyDataToJsonMergeExtraUnits(armyDataList);

            dict.Add("armyData", jsonTestRep);
            

            // The server receives the already-reduced balance (gold 100, cost 30, sends "70"); the
            // local balance is reduced only in OnSuccess.
            if (goodsCost.CostType == CostType.GOLD)
            {
                dict.Add("gold", (Player.Instance.Gold - goodsCost.Value).ToString());
            }
            else
            {
                dict.Add("silver", (Player.Instance.Silver - goodsCost.Value).ToString());
            }

            Player.Instance.PostPlayerData(dict, OnSuccess, OnFailed, OnTimeOut, false);
        }
        else
        {
            OutUIMgr.Instance.GotoMoreGold(PanelID.Upgrade, goodsCost);
        }
    }

    /// <summary>
    /// A code whose second character is 'F' adds 1 to "planes"; a code containing "T4" sets "tank"
    /// to 1. A star change is recorded in upgradedAchieve. Records are posted only when one of
    /// these matched.
    /// </summary>
    void HandleAchievementAfterPurchaseSuccess()
    {
        bool needPostAchievement = false;
        upgradedAchieve = null;
        if (unitCode[1] == 'F')
        {
            string achieveID = "planes";
            int oldStar = AchievementMgr.Inst.GetStarById(achieveID);
            AchievementMgr.Inst.AddAchievementCount(achieveID, 1);
            int newStar = AchievementMgr.Inst.GetStarById(achieveID);
            if (newStar != oldStar)
            {
                upgradedAchieve = achieveID;
            }
            needPostAchievement = true;
        }
        else if (unitCode.Contains("T4"))
        {
            string achieveID = "tank";
            int oldStar = AchievementMgr.Inst.GetStarById(achieveID);
            AchievementMgr.Inst.SetAchievementCount(achieveID, 1);
            int newStar = AchievementMgr.Inst.GetStarById(achieveID);
            if (newStar != oldStar)
            {
                upgradedAchieve = achieveID;
            }
            needPostAchievement = true;
        }
        if (needPostAchievement)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("achievementRec", AchievementMgr.Inst.ExportAchievementRecDataToJson());
            Player.Instance.PostPlayerData(dict, null, null, null, true);
        }
    }

    /// <summary>
    /// Local state changes only after the server accepts. Refresh runs after ExpandUnit, so the buy
    /// area reflects the new capacity.
    /// </summary>
    void OnSuccess(object result)
    {
        Player.Instance.ExpandUnit(unitCode);
        if (goodsCost.CostType == CostType.GOLD)
        {
            Player.Instance.Gold -= goodsCost.Value;
        }
        else
        {
            Player.Instance.Silver -= goodsCost.Value;

        }
        HandleAchievementAfterPurchaseSuccess();
        isPurchasing = false;
        Messenger<string>.Broadcast("UnitUnlocked", unitCode);
        PrepareBatttleManager.Instance.OnUnitUnlocked(unitCode);
        Refresh();
        // Stops the Update countdown now that the unit is owned.
        enabled = false;
        if(modelCamera.hideUnit.Contains(unitCode)){
			limitBanner.SetActive(true);
			limitText.Text = LanguageManager.Inst.GetText("FEATURED UNIT!");
		}else{
			limitBanner.SetActive(false);
		}

		if(modelCamera.hideUnitUnit.Contains(unitCode)){
            // For codes in hideUnitUnit, stores a LastUnitStartTime of 3 × 24 × 3600 = 259200
            // seconds before now.
            PlayerPrefs.SetString("LastUnitStartTime", DateTime.Now.Subtract(TimeSpan.FromSeconds(3 * 24 * 3600)).ToString());
		}
        expireObj.SetActive(false);
        OutUIMgr.Instance.GotoPurchaseSuccess(DataUtil.Hash("message", "PURCHASE COMPLETED!", "achievement", upgradedAchieve));
        OutUIMgr.Instance.PlayClip("UISuccess");
    }

    /// <summary>
    /// Clears only the pending flag; balances and army stay untouched, so the player can retry.
    /// </summary>
    void OnFailed(object result)
    {
        isPurchasing = false;
    }

    void OnTimeOut()
    {
        isPurchasing = false;
    }
    #endregion
}
