/*
 * TeachPanel is a tutorial popup placed at a world point with text and one or two callbacks. It
 * raises a mask, lays out only the buttons that have callbacks, and freezes selection, camera and
 * swipe input until a button tap or destruction dismisses it. A tapped button runs its callback
 * after the dismiss. DailyButton only hides its value text and alert sprite at start. TechButton
 * shows one tech slot, chosen by id, for the unit the main panel focuses, and refreshes its level
 * bar when "UnitTechUpgraded" names its tech type.
 */
using UnityEngine;

public class TeachPanel : MonoBehaviour
{
    [SerializeField]
    private UIButton btn_1, btn_2;
    [SerializeField]
    private SpriteText text_content, text_btn1_tittle, text_btn2_tittle;
    System.Action action1, action2;
    string btn1Tittle, btn2Tittle;

    bool isFocus;
    /// <summary>
    /// These flags record which freezes this panel applied, so ClearFreeze undoes only those, and
    /// each one once.
    /// </summary>
    bool isDoFreezeSelectManager, isDoFreezeCamera, isDoFreezeSwipeOrder;

    Vector3 btn1_ori_Pos, btn2_ori_Pos;

    void Awake()
    {
        // The original button positions are captured before AdjustButtons moves anything, so the
        // two-button layout can be restored and the centre computed.
        btn1_ori_Pos = btn_1.transform.localPosition;
        btn2_ori_Pos = btn_2.transform.localPosition;
    }

    void Start()
    {
        btn_1.scriptWithMethodToInvoke = this;
        btn_2.scriptWithMethodToInvoke = this;
        btn_1.methodToInvoke = "OnTapButton1";
        btn_2.methodToInvoke = "OnTapButton2";
    }

    void OnDestroy()
    {
        ClearFreeze();
    }

    public void OnBringIn(Vector3 _targetPoint, string _textContent, System.Action _action, string _buttonTitle)
    {
        OnBringIn(_targetPoint, _textContent, _action, null, _buttonTitle, null);
    }
    public void OnBringIn(Vector3 _targetPoint, string _textContent, System.Action _action1, System.Action _action2, string _buttonTitle1, string _buttonTitle2)
    {
        action1 = _action1;
        action2 = _action2;
        btn1Tittle = _buttonTitle1;
        btn2Tittle = _buttonTitle2;
        AdjustButtons();

        // If the panel is already shown, it is dismissed first so the earlier mask and freezes are
        // released before DoFreeze applies new ones. OnDismiss leaves the callbacks and titles
        // just set untouched.
        if (isFocus)
        {
            OnDismiss();
        }
        isFocus = true;
        gameObject.SetActive(true);
        this.transform.position = _targetPoint;
        if (GameController.IsExsit)
        {
            // The mask is placed 21 units forward of the target point.
            GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
        }
        text_content.Text = _textContent;
        DoFreeze();
    }

    void OnDismiss()
    {
        // The guard makes repeated dismissals, including the one from OnDestroy, do nothing.
        if (!isFocus) return;

        isFocus = false;
        gameObject.SetActive(false);
        if (GameUIMgr.IsExsit)
        {
            this.transform.localPosition = GameUIMgr.Instance.DisappearPosition;
        }
        if (GameController.IsExsit)
        {
            GameController.Instance.DisactiveMask();
        }
        ClearFreeze();
    }
    void AdjustButtons()
    {
        if (action1 == null)
        {
            btn_1.gameObject.SetActive(false);
        }
        else
        {
            btn_1.gameObject.SetActive(true);
            text_btn1_tittle.Text = btn1Tittle;
        }

        if (action2 == null)
        {
            btn_2.gameObject.SetActive(false);
        }
        else
        {
            btn_2.gameObject.SetActive(true);
            text_btn2_tittle.Text = btn2Tittle;
        }

        // When only one button has a callback, it moves to the midpoint of the two original
        // positions; with originals at x -50 and 50 it lands at 0. With both callbacks, both
        // return to their originals. With neither, both buttons are hidden and nothing moves.
        if (action1 == null)
        {
            if (action2 != null)
            {
                btn_2.transform.localPosition = (btn1_ori_Pos + btn2_ori_Pos) * 0.5f;
            }
        }
        else
        {
            if (action2 == null)
            {
                btn_1.transform.localPosition = (btn1_ori_Pos + btn2_ori_Pos) * 0.5f;
            }
            else
            {
                btn_1.transform.localPosition = btn1_ori_Pos;
                btn_2.transform.localPosition = btn2_ori_Pos;
            }
        }
    }

    void OnTapButton1()
    {
        // The dismiss runs before the callback, so input is unfrozen and a callback that calls
        // OnBringIn again starts from a dismissed panel.
        OnDismiss();
        if (action1 != null)
        {
            action1.Invoke();
        }
    }
    void OnTapButton2()
    {
        OnDismiss();
        if (action2 != null)
        {
            action2.Invoke();
        }
    }

    void DoFreeze()
    {
        if (SelectManager.Instance != null)
        {
            SelectManager.Instance.Freeze();
            isDoFreezeSelectManager = true;
        }
        if (InGameCameraControl.Inst != null)
        {
            InGameCameraControl.Inst.Freeze();
            isDoFreezeCamera = true;
        }
        // The swipe handler is frozen without a null check, unlike the selection manager and
        // camera above.
        SwipeOrderHandler.Inst.Freeze();
        isDoFreezeSwipeOrder = true;
    }
    /// <summary>
    /// Also called from OnDestroy, so a panel destroyed while shown still releases every freeze it
    /// applied.
    /// </summary>
    void ClearFreeze()
    {
        if (isDoFreezeSelectManager)
        {
            isDoFreezeSelectManager = false;
            SelectManager.Instance.UnFreeze();
        }
        if (isDoFreezeCamera)
        {
            isDoFreezeCamera = false;
            InGameCameraControl.Inst.UnFreeze();
        }
        if (isDoFreezeSwipeOrder)
        {
            isDoFreezeSwipeOrder = false;
            SwipeOrderHandler.Inst.UnFreeze();
        }
    }
}



//每日奖励按钮
public class DailyButton : MonoBehaviour
{
    public SpriteText valText;
    public PackedSprite alertSpr;

    void Start()
    {
        valText.Hide(true);
        alertSpr.Hide(true);
    }
}

//科技按钮初始化
public class TechButton : MonoBehaviour
{
    public int id = 1;
    public UIRadioBtn myBtn;
    public PackedSprite ps_techIcon;
    public TechLevelProgress levelProgress;

    TechnologyType techType;
    string unitCode;
    _Tech _tech;
    TechRecord myRecord;

    /// <summary>
    /// Collected once in Awake; Hide toggles every one of them, the tech icon included.
    /// </summary>
    SpriteRoot[] sprites;

    void Awake()
    {
        sprites = GetComponentsInChildren<SpriteRoot>();
        Messenger<string, TechnologyType>.AddListener("UnitTechUpgraded", OnUnitTechUpgraded);
        Messenger<string>.AddListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
    }

    void Start()
    {
        myBtn.scriptWithMethodToInvoke = this;
        myBtn.methodToInvoke = "OnTap";
    }

    void OnEnable()
    {
        // Rebinds the last record each time the button is enabled. On the first enable myRecord is
        // still null, so the button starts hidden.
        BindTechRecord(myRecord);
    }
    void OnDestroy()
    {
        Messenger<string, TechnologyType>.RemoveListener("UnitTechUpgraded", OnUnitTechUpgraded);
        Messenger<string>.RemoveListener("MainPanelFocusUnits", OnMainPanelFocusUnits);
    }

    void BindTechRecord(TechRecord _record)
    {
        myRecord = _record;
        if (myRecord == null)
        {
            Hide(true);
            return;
        }
        unitCode = _record.unitCode;
        _UnitTech unitTech = TechnologyManager.Instance.GetUnitTech(unitCode);
        techType = TechnologyType.HP1;
        // If the unit has no tech in slot id, the whole button stays hidden.
        if (unitTech.GetTech(id, out _tech, out techType))
        {
            Hide(false);
            RefreshTechIcon(techType, unitCode);
        }
        else
        {
            Hide(true);
        }
    }

    void Hide(bool _isHide)
    {
        foreach (SpriteRoot sprite in sprites)
        {
            sprite.Hide(_isHide);
        }
    }

    void OnTap()
    {
        // The upgrade screen opens only when the player's capacity for this unit is above zero.
        if (Player.GetUnitCapacity(unitCode) > 0)
        {
            //转向升级界面
            OutUIMgr.Instance.GotoTechUpgrade(myRecord, id);
        }
    }


    void RefreshTechIcon(TechnologyType _techType, string _unitcode)
    {
        int frameIndex = GUIDataManager.Inst.GetTechIconFrameIndex(_techType, _unitcode);
        ps_techIcon.PlayAnim(0, frameIndex);
        RefreshLevelProgress();
    }
    void RefreshLevelProgress()
    {
        if (_tech != null && myRecord != null)
        {
            levelProgress.Refresh(_tech._maxLevel, myRecord.GetTechLevel(techType));
        }
        else
        {
            levelProgress.Refresh(0, 0);
        }
    }
    void OnUnitTechUpgraded(string _unitCode, TechnologyType _techType)
    {
        // Only the tech type is compared; the unit code in the message is not checked against
        // unitCode.
        if (myRecord != null && techType == _techType)
        {
            RefreshLevelProgress();
        }
    }
    void OnMainPanelFocusUnits(string _unitCode)
    {
        TechRecord techRecord = TechnologyManager.Instance.GetTechRecord(_unitCode);
        BindTechRecord(techRecord);
    }
}
