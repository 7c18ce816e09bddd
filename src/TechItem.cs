/*
 * Drives one row of a unit's technology upgrade list. It resolves which technology its slot index
 * maps to, shows the effect, price or rank requirement and a level bar, and performs the purchase.
 * A purchase is applied to the local tech record first, and then the new tech data and balance are
 * posted. The currency is deducted only on success, while failure or timeout restores the saved
 * level and achievement count. Upgrades made elsewhere arrive through the UnitTechUpgraded message
 * and rebind the row.
 */
using System.Collections.Generic;
using UnityEngine;
public class TechItem : MonoBehaviour
{
    /// <summary>
    /// Slot position within the unit's technology list; BindTechRecord uses it to look up the
    /// technology and its type.
    /// </summary>
    public int techIndex;
    public PackedSprite ps_techIcon;
    public PackedSprite ps_cionIcon;
    public PackedSprite ps_diamondIcon;
    public SpriteText text_techName;
    public SpriteText text_techEffect;
    public SpriteText text_techCost;
    public SpriteText text_rankLimit;
    public UIButton btn_upgrade;
    public TechLevelProgress levelProgress;
    private _Tech _tech;
    private TechRecord techRecord;
    public TechnologyType techType;
    private string unitCode;
    /// <summary>
    /// Set while a post is pending, so TryUpgrade ignores further requests until a success, failure
    /// or timeout callback clears it.
    /// </summary>
    private bool isBuying;
    /// <summary>
    /// This field, curBuyTechLevel and achiementCnt snapshot the state before an upgrade so
    /// DataRollBack can restore it.
    /// </summary>
    private TechnologyType curBuyTechType;
    private int curBuyTechLevel;
    private Cost curBuyTechCost;
    private int achiementCnt;
    /// <summary>
    /// Holds the achievement id when this upgrade raised its star tier, otherwise null; it is
    /// passed on to the success panel.
    /// </summary>
    private string upgradedAchieve;
    private void Awake()
    {
        Messenger<string, TechnologyType>.AddListener("UnitTechUpgraded", OnUnitTechUpgraded);
    }
    private void OnDestroy()
    {
        Messenger<string, TechnologyType>.RemoveListener("UnitTechUpgraded", OnUnitTechUpgraded);
    }
    void Start()
    {
        btn_upgrade.scriptWithMethodToInvoke = this;
        btn_upgrade.methodToInvoke = "OnTapUpgrade";
    }
    void OnUnitTechUpgraded(string _unitCode,TechnologyType _techType)
    {
        // Only the row showing this unit and technology reacts; it rebinds from the manager's
        // record and animates the newest star.
        if(unitCode == _unitCode && techType == _techType)
        {
            BindTechRecord(TechnologyManager.Instance.GetTechRecord(unitCode));
            RefreshLevelProgressOnUpdate();
        }
    }
    void RefreshLevelProgress()
    {
        if(_tech != null && techRecord != null) {
            levelProgress.Refresh(_tech._maxLevel, techRecord.GetTechLevel(techType));
        } else {
            levelProgress.Refresh(0, 0);
        }
    }
    void RefreshLevelProgressOnUpdate()
    {
        if(_tech != null && techRecord != null) {
            levelProgress.RefreshOnUpdate(_tech._maxLevel, techRecord.GetTechLevel(techType));
        } else {
            levelProgress.RefreshOnUpdate(0, 0);
        }
    }
    void OnEnable()
    {
            Refresh();
    }
    void OnTapUpgrade()
    {
        // Re-checks the same limits as BindTechRecord, so a row at max level or above the unit's
        // rank never opens the confirm panel.
        int techLevel = techRecord.GetTechLevel(techType);
        int unitLevel = Player.GetUnitLevel(unitCode);
        if (techLevel >= _tech._maxLevel || _tech.GetUnlockLevel(techLevel + 1) > unitLevel) return;
        OutUIMgr.Instance.GoToUpgradeConfirmPanel(this);
    }
    public void BindTechRecord(TechRecord _techRecord)
    {
        techRecord = _techRecord;
        unitCode = techRecord.unitCode;
        _UnitTech unitTech = TechnologyManager.Instance.GetUnitTech(unitCode);
        // HP1 is only a default. GetTech overwrites techType with the slot's real type when it
        // succeeds; when it fails, the display is left untouched.
        techType = TechnologyType.HP1;
        if (unitTech.GetTech(techIndex, out _tech, out techType))
        {
            int curTechLevel = techRecord.GetTechLevel(techType);
            int curUnitLevel = Player.GetUnitLevel(unitCode);
            // Rank needed for the next level; at tech level 2 this is the unlock level of level 3.
            int limitRank = _tech.GetUnlockLevel(curTechLevel + 1);
            if ((limitRank > curUnitLevel) || (curTechLevel >= _tech._maxLevel))
            {
                text_rankLimit.gameObject.SetActive(true);
                ps_diamondIcon.gameObject.SetActive(false);
                ps_cionIcon.gameObject.SetActive(false);
                text_techCost.gameObject.SetActive(false);
                // At max level the upgrade button is disabled. When only the rank is missing, the
                // button keeps whatever enabled state it had before.
                if (curTechLevel >= _tech._maxLevel)
                {
                    text_rankLimit.Text = "Max Level";
                    btn_upgrade.controlIsEnabled = false;
                }
                else
                {
                    text_rankLimit.Text = "RANK " + limitRank + " REQUIRED";
                }
            }
            else
            {
                text_rankLimit.gameObject.SetActive(false);
                ps_diamondIcon.gameObject.SetActive(true);
                ps_cionIcon.gameObject.SetActive(true);
                text_techCost.gameObject.SetActive(true);
                Cost cost = unitTech.GetCost(techType, curTechLevel);
                // The diamond icon is shown for GOLD costs and the coin icon for any other cost
                // type.
                bool costIsDiamond = cost.CostType == CostType.GOLD;
                ps_diamondIcon.gameObject.SetActive(costIsDiamond);
                ps_cionIcon.gameObject.SetActive(!costIsDiamond);
                text_techCost.Text = cost.Value.ToString();
                btn_upgrade.controlIsEnabled = true;
            }
            text_techName.Text = string.Empty;
            string techName = LanguageManager.Inst.GetText(techType.ToString().ToUpper());
            int techValue;
            // The effect shows the value at the next level, or at the current level once maxed.
            // For example, _value 5 at level 2 of 5 shows 15, and at max level 5 it shows 25.
            if (curTechLevel< _tech._maxLevel)
            {
                techValue = unitTech.GetTech(techType)._value * (curTechLevel + 1) ;
            }
            else
            {
                techValue = unitTech.GetTech(techType)._value * curTechLevel;
            }

            // These three types show only their name, with no number appended.
            if (techType == TechnologyType.ADDPLANE || techType == TechnologyType.SWEEPMINE || techType == TechnologyType.ADDRIFLEMAN)
            {
            }
            else if (techType == TechnologyType.WARNING)
            {
                // WARNING values are scaled by 0.01 before display, so a techValue of 150 appears
                // as 1.5.
                techName += techValue * 0.01f;
            }
            else
            {
                techName += techValue;
            }
            text_techEffect.Text = techName;
            TechnologyValueType techValueType = TechnologyManager.Instance.GetTechValueType(techType);
            if (techValueType == TechnologyValueType.Percentage)
            {
                text_techEffect.Text += "%";
            }
            RefreshTechIcon(techType, unitCode);
            RefreshLevelProgress();
        }
    }
    private void RefreshTechIcon(TechnologyType _techType,string _unitcode)
    {
        int animIndex = GUIDataManager.Inst.GetTechIconFrameIndex(_techType, _unitcode);
        ps_techIcon.PlayAnim(0, animIndex);
    }
    private void Refresh()
    {
        // OnEnable refreshes only the icon, using whatever techType and unitCode the last bind
        // left.
        RefreshTechIcon(techType, unitCode);
    }
    /// <summary>
    /// Performs the purchase for the given type and looks the tech up by that parameter, not by
    /// this row's techType field. Rank and level limits are checked again, then the balance for the
    /// cost type; an unaffordable cost opens the more-currency screen instead.
    /// </summary>
    public void TryUpgrade(TechnologyType _techType)
    {
        if (isBuying)
        {
            return;
        }
        _UnitTech unitTech = TechnologyManager.Instance.GetUnitTech(unitCode);
        // This local hides the _tech field, which stays unchanged.
        _Tech _tech = unitTech.GetTech(_techType);
        int curUnitLevel = Player.GetUnitLevel(unitCode);
        int curTechLevel = 0;
        curTechLevel = techRecord.GetTechLevel(_techType);
        if (curTechLevel >= _tech._maxLevel||_tech.GetUnlockLevel(curTechLevel + 1) > curUnitLevel) return;
        curBuyTechCost = unitTech.GetCost(_techType, curTechLevel);
        bool _canUpgrade = false;
        switch(curBuyTechCost.CostType)
        {
            case CostType.GOLD:
                if(Player.Instance.Gold >= curBuyTechCost.Value)
                {
                    _canUpgrade = true;
                }
                else
                {
                    OutUIMgr.Instance.GotoMoreGold(PanelID.TechUpgrade,curBuyTechCost);
                }
                break;
            case CostType.SILVER:
                if (Player.Instance.Silver >= curBuyTechCost.Value)
                {
                    _canUpgrade = true;
                }
                else
                {
                    OutUIMgr.Instance.GotoMoreGold(PanelID.TechUpgrade, curBuyTechCost);
                }
                break;
        }
        if (_canUpgrade)
        {
            TechRecord unitTechRecord = TechnologyManager.Instance.GetTechRecord(unitCode);
            // The record is upgraded before posting so ExportTechSystem includes the new level;
            // DataRollBack undoes this if the post fails or times out.
            unitTechRecord.Upgrade(_techType);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("techData", TechnologyManager.Instance.ExportTechSystem());
            if(curBuyTechCost.CostType == CostType.GOLD)
            {
                // Sends the balance after payment while the local balance is still untouched;
                // OnUpgradeSuccess deducts it locally afterwards.
                data.Add("gold", (Player.Instance.Gold - curBuyTechCost.Value).ToString());
            }
            else
            {
                data.Add("silver", (Player.Instance.Silver - curBuyTechCost.Value).ToString());
            }
            upgradedAchieve = null;
            // Saved before any change so a rollback can restore it.
            achiementCnt = AchievementMgr.Inst.GetAchievementCount("tech");
            // The achievement is updated only when this upgrade completes every technology of the
            // unit and the global completed count differs from the stored one.
            if(unitTechRecord.IsAllTechFullLevel())
            {
                string id = "tech";
                // 设置一下是哪个装备的全附满
                Analytics._inst.SetCustomDimension_MaxLevelEquip(unitCode);
                int totalCompleted = TechnologyManager.Instance.GetCompletedTechNum();
                if (totalCompleted != achiementCnt)
                {
                    // 记录升级之前档次
                    int star0 = AchievementMgr.Inst.GetStarById(id);
                    AchievementMgr.Inst.SetAchievementCount(id, totalCompleted);
                    // 记录升级之后档次
                    int star1 = AchievementMgr.Inst.GetStarById(id);
                    // A change in star tier marks the achievement for display on the success
                    // panel.
                    if (star0 != star1)
                    {
                        upgradedAchieve = id;
                    }
                    data.Add("achievementRec", AchievementMgr.Inst.ExportAchievementRecDataToJson());
                }
            }
            curBuyTechType = _techType;
            // Level before the upgrade, which DataRollBack writes back.
            curBuyTechLevel = curTechLevel;
            isBuying = true;
            Player.Instance.PostPlayerData(data, OnUpgradeSuccess, OnUpgradeFailed, OnOnUpgradeTimeout, false);
        }
    }
    /// <summary>
    /// Restores the pre-upgrade level and achievement count, then rebinds so the row shows the old
    /// state again.
    /// </summary>
    private void DataRollBack()
    {
        TechRecord unitTechRecord = TechnologyManager.Instance.GetTechRecord(unitCode);
        unitTechRecord.SetTechLevel(curBuyTechType, curBuyTechLevel);
        AchievementMgr.Inst.SetAchievementCount("tech", achiementCnt);
        BindTechRecord(unitTechRecord);
    }
    private void OnUpgradeSuccess(object result)
    {
        // Clears the pending flag, deducts the posted cost locally, shows the success panel with
        // this upgrade's details and notifies listeners via TechUpgradeMessage.
        isBuying = false;
        if (curBuyTechCost != null)
        {
            if (curBuyTechCost.CostType == CostType.GOLD)
            {
                Player.Instance.AddGold(-curBuyTechCost.Value);
            }
            else
            {
                Player.Instance.AddSilver(-curBuyTechCost.Value);
            }
        }
        OutUIMgr.Instance.GotoPurchaseSuccess(DataUtil.Hash(
            "message", "UPGRADE COMPLETED!",
            "unitCode", unitCode,
            "technology", curBuyTechType,
            "achievement", upgradedAchieve
            ));
        Messenger<string>.Broadcast("TechUpgradeMessage", unitCode);
        OutUIMgr.Instance.PlayClip("UISuccess");
    }
    private void OnUpgradeFailed(object result)
    {
        DataRollBack();
        isBuying = false;
    }
    private void OnOnUpgradeTimeout()
    {
        DataRollBack();
        isBuying = false;
    }
}
