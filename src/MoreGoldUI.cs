/*
 * Asks the player whether to get more of a currency they lack, and on OK opens the shop for the
 * given cost. OnBringIn stores the calling panel and the cost, then sets the icon and texts. It
 * also takes over the mask: it saves the mask's current tap handlers, clears them and adds
 * OnDismiss, and OnDismiss puts the saved handlers back. Screen cleanup runs only once the dismiss
 * transition finishes.
 */
using UnityEngine;

public class MoreGoldUI : BasePanel 
{
	[SerializeField]
	private UIButton btn_ok;
	[SerializeField]
	private SpriteText text_warn;
	[SerializeField]
	private SpriteText text_title;
    [SerializeField]
    private PackedSprite ps_icon_coin;
    [SerializeField]
    private PackedSprite ps_icon_diamond;

	private PanelID prePanel;
	private Cost cost;

	/// <summary>
	/// These mask tap handlers are saved at bring-in and restored at dismiss, so the panel
	/// underneath gets its own mask behaviour back.
	/// </summary>
	private System.Delegate[] delegates;
	
	private void Awake()
    {
        InitUIPanel();
	}

	private void Start()
	{
		// The button is bound by method name, so renaming OnTapOK breaks the OK button.
		EZGUIUtil.BindUIButtonScriptAndMethod(btn_ok, this, "OnTapOK");
	}
	
    public void OnBringIn(Vector3 _tarPoint,PanelID _prePanel,Cost _cost)
    {
        if(isActive)
            return;
        isActive=true;

		prePanel = _prePanel;
		cost = _cost;
		Refresh(_cost);

        transform.position= _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward*10f);
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if(!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        MaskUI.SetDelegates(delegates);
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

    void OnTapClose()
    {
        OnDismiss();
    }

	void OnTapOK()
	{
        OnDismiss();
        // From any panel other than the shop, the main panel is opened first and the shop is
        // opened from there.
        if (prePanel != PanelID.Shop)
        {
            OutUIMgr.Instance.GotoMain();
            OutUIMgr.Instance.GotoShopPanel(cost);
        }
		else OutUIMgr.Instance.GotoShopPanel(cost); 
	}

	// refresh icons and texts based on the cost type
	private void Refresh(Cost _cost)
	{
		// GOLD shows the diamond icon with crystal text and SILVER shows the coin icon with gold
		// text; any other cost type leaves the icons and texts as the last call set them.
		switch(_cost.CostType)
		{
		case CostType.GOLD:
            ps_icon_coin.gameObject.SetActive(false);
            ps_icon_diamond.gameObject.SetActive(true);
			text_warn.Text = "GET MORE CRYSTAL?";
			text_title.Text = "NOT ENOUGH CRYSTAL";
			break;
		case CostType.SILVER:
            ps_icon_coin.gameObject.SetActive(true);
            ps_icon_diamond.gameObject.SetActive(false);
			text_warn.Text = "GET MORE GOLD?";
			text_title.Text = "NOT ENOUGH GOLD";
			break;
		}
		
	}
}
