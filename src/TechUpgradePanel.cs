/*
 * Presents the technology upgrade list for one unit. SetUp titles the panel with the unit's name
 * and rank and binds every row to the same tech record, and bring-in scrolls the list toward the
 * selected slot. Tapping the mask or the back button dismisses the panel; back also returns to the
 * main screen.
 */
using UnityEngine;
public class TechUpgradePanel : BasePanel
{
    public SpriteText text_tittle;
    public UIButton backBtn;
    public UIScrollList scrollList_techList;
    public TechItem[] techItems;
    private int techIndex;
    void Awake()
    {
        InitUIPanel();
    }
    public void OnBringIn(Vector3 _tarPoint)
    {
        if (isActive)
            return;
        isActive = true;
        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        // Subscribed only while the panel is shown; OnDismiss removes the handler again.
        MaskUI.OnMaskTap += OnDismiss;
        FucosCurrentItem();
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }
    public override void OnDismiss()
    {
        if (!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }
    /// <summary>
    /// Runs after the dismiss transition: it moves the panel off screen, removes the mask and
    /// dequeues the panel.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }
    public void SetUp(TechRecord _record,int _techIndex)
    {
        techIndex = _techIndex;
        string unitcode = _record.unitCode;
        int unitLevel = Player.GetUnitLevel(unitcode);
        text_tittle.Text = LanguageManager.Inst.GetText(unitcode) + "    RANK : " + unitLevel.ToString();
        foreach (TechItem techItem in techItems)
        {
            techItem.BindTechRecord(_record);
        }
    }
    void Start()
    {
        backBtn.scriptWithMethodToInvoke = this;
        backBtn.methodToInvoke = "OnTapClose";
        FucosCurrentItem();
    }
    void OnTapClose()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoMain();
    }
    void FucosCurrentItem()
    {
        // Slots 0 to 2 scroll the list to its top; any later slot scrolls it to its end.
        if (techIndex < 3)
        {
            scrollList_techList.ScrollListTo(0);
        }
        else
        {
            scrollList_techList.ScrollListTo(1.0f);
        }
    }
}
