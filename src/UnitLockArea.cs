/*
 * Shows the purchase or unlock state of the unit the main panel focuses on. BindUnit hides every
 * widget, then picks a state from the unit's capacity: zero means buyable at its expand cost,
 * negative means locked by player level with an early-unlock price, and positive shows the
 * technology buttons. A unit offered by Push with zero capacity shows an expiry countdown instead,
 * which Update keeps current. OnPurchaseTap routes the tap by the same states.
 */
using UnityEngine;

public class UnitLockArea : MonoBehaviour
{
    private string unitCode;
    public PackedSprite ps_silver;
    public SpriteText text_cost;
    public SpriteText text_purchase;
    public SpriteText text_unlock;
    public UIButton btn_unlock;
    public SpriteText text_expire;
    public SpriteText text_expire_day;

    public GameObject techBtns;
    public GameObject backBtn;

    public GameObject newIcon;

    public GameObject early;
    public SpriteText text_cost_early;
    public PackedSprite ps_silver_early;

    private Push push;
    /// <summary>
    /// Early-unlock price that BindUnit computes for locked units; OnPurchaseTap passes it on, so a
    /// bind must come first.
    /// </summary>
    private int money;

    void Awake()
    {
        push = FindObjectOfType(typeof(Push)) as Push;
        Messenger<string>.AddListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
        Messenger.AddListener("ReimportUserProfile", OnReimportUserProfile);
        Messenger<string>.AddListener("UnitUnlocked", OnUnitUnlocked);
    }
    void OnDestroy()
    {
        Messenger<string>.RemoveListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
        Messenger.RemoveListener("ReimportUserProfile", OnReimportUserProfile);
        Messenger<string>.RemoveListener("UnitUnlocked", OnUnitUnlocked);
    }
    private void BindUnit(string _unitCode)
    {
        unitCode = _unitCode;

        // Default state: technology buttons visible and everything else hidden until a case below
        // shows it.
        techBtns.SetActive(true);
        backBtn.SetActive(false);
        
        ps_silver.gameObject.SetActive(false);
        text_cost.gameObject.SetActive(false);
        text_purchase.gameObject.SetActive(false);
        text_unlock.gameObject.SetActive(false);
        btn_unlock.gameObject.SetActive(false);
        text_expire.gameObject.SetActive(false);
        text_expire_day.gameObject.SetActive(false);
        early.SetActive(false);
        newIcon.SetActive(false);

        int capacity = Player.GetUnitCapacity(unitCode);
        if (capacity == 0)
        {
            backBtn.SetActive(true);
            if (!PersistentDataHelper.IsWatchedNewUnit(unitCode))
            {
                newIcon.SetActive(true);
            }
            Cost expandCost = BasicAttrManager.instance.GetExpandCost(unitCode);
            techBtns.SetActive(false);
            ps_silver.gameObject.SetActive(true);

            // Frame 1 of the currency sprite is used for GOLD costs, frame 0 otherwise.
            if (expandCost.CostType == CostType.GOLD)
            {
                ps_silver.PlayAnim(1);
            }
            else
            {
                ps_silver.PlayAnim(0);
            }
            text_cost.gameObject.SetActive(true);
            text_purchase.gameObject.SetActive(true);
            text_cost.Text = expandCost.Value.ToString();
            
        }
        else if (capacity < 0)
        {
            backBtn.SetActive(true);
            techBtns.SetActive(false);
            // On the pad layout the unlock button is moved to y 114.
            if(GameController.Instance.deviceModel==DeviceModel.Pad) {
                Vector3 temPos=btn_unlock.gameObject.transform.localPosition;
                temPos.y= 114f;
                btn_unlock.gameObject.transform.localPosition=temPos;
            }
            btn_unlock.gameObject.SetActive(true);
            text_unlock.gameObject.SetActive(true);
            text_unlock.Text = "LEVEL "+UnlockUnitData.Instance.GetUnlockLevelByCode(_unitCode) + " "+LanguageManager.Inst.GetText("REQUIRED");
            early.SetActive(true);

            Cost expandCost = BasicAttrManager.instance.GetExpandCost(unitCode);
            money = 0;
            if(expandCost.CostType == CostType.SILVER) {
                ps_silver_early.PlayAnim(0);
                money = expandCost.Value;
                // The price grows with the gap between player level and unlock level. A silver
                // base of 2000 at level 3 with unlock level 7 gives 2000 + 800 × 4 = 5200; GOLD
                // costs add 5 per level instead.
                money += 800 * Mathf.Abs(Player.Instance.Level - UnlockUnitData.Instance.GetUnlockLevelByCode(_unitCode));
            } else {
                ps_silver_early.PlayAnim(1);
                money = expandCost.Value;
                money += 5 * Mathf.Abs(Player.Instance.Level - UnlockUnitData.Instance.GetUnlockLevelByCode(_unitCode));
            }
            text_cost_early.Text = money.ToString();
        }
        // Overrides the states above for Push's current unit while it has zero capacity. It also
        // enables the component so Update refreshes the countdown.
        if (_unitCode == push.CurrentUnitNameWithContry && Player.Instance.UnitCapacity(_unitCode) == 0)
        {
            backBtn.SetActive(true);
            if (!PersistentDataHelper.IsWatchedNewUnit(unitCode))
            {
                newIcon.SetActive(true);
            }
            techBtns.SetActive(false);
            ps_silver.gameObject.SetActive(false);
            text_cost.gameObject.SetActive(false);
            text_purchase.gameObject.SetActive(false);
            text_cost.gameObject.SetActive(false);
            btn_unlock.gameObject.SetActive(false);
            early.SetActive(false);
            text_unlock.gameObject.SetActive(false);
            text_expire.gameObject.SetActive(true);
            text_expire_day.gameObject.SetActive(true);
            enabled = true;
            text_expire.Text = LanguageManager.Inst.GetText("EXPIRES IN : ");
            text_expire_day.Text = push.GetTimeLeft();
        }
    }

    /// <summary>
    /// Refreshes the countdown every frame while the expire text is shown, and disables the
    /// component once it is hidden so Update stops running.
    /// </summary>
    void Update()
    {
        if (text_expire.gameObject.activeSelf)
        {
            text_expire.Text = LanguageManager.Inst.GetText("EXPIRES IN : ");
            text_expire_day.Text = push.GetTimeLeft();
        }
        else
        {
            enabled = false;
        }
    }

    void OnPurchaseTap()
    {
        // The Push unit opens its pack offer. Otherwise a buyable unit opens an empty item info
        // view, and a locked unit passes the early price as the gold or the silver argument,
        // depending on the cost type.
        if (unitCode == push.CurrentUnitNameWithContry)
        {
            push.someOneAlreadyAutoShow = false;
            push.AutoShowUnitPack();
            Analytics._inst.SendEvent_OpenCrystalPushPage();
        }
        else
        {
            int capacity = Player.GetUnitCapacity(unitCode);
            if (capacity == 0)
            {
                OutUIMgr.Instance.GotoItemInfo(string.Empty, -1, -1, false);
            }
            else if (capacity < 0)
            {
                Cost expandCost = BasicAttrManager.instance.GetExpandCost(unitCode);
                if(expandCost.CostType == CostType.GOLD) {
                    OutUIMgr.Instance.GotoItemInfo(ModelCamera.Instance.GetCurrentUnit(), money, -1, false);
                } else {
                    OutUIMgr.Instance.GotoItemInfo(ModelCamera.Instance.GetCurrentUnit(), -1, money, false);
                }
                
            }
        }
    }

    private void OnReimportUserProfile()
    {
        // Rebinds the same unit so the shown state follows the reloaded profile data.
        BindUnit(unitCode);
    }

    private void OnMainPanelFocusUnits(string _unitCode)
    {
        BindUnit(_unitCode);
    }

    private void OnUnitUnlocked(string _unitCode)
    {
        // Only rebinds when the unlocked unit is the one on display.
        if (_unitCode == unitCode)
        {
            BindUnit(_unitCode);
        }
    }
}
