/*
 * Asks the player to confirm a technology upgrade, copying the effect, cost and currency from the
 * given TechItem. While the panel is shown, it replaces the mask's tap handlers with OnTapClose
 * and restores the saved ones on dismiss. Confirming dismisses the panel and then asks the item to
 * upgrade.
 */
using UnityEngine;

public class UpgradeConfirmPanel : BasePanel 
{
	public SpriteText confirmText;
    public SpriteText infoText;
    public PackedSprite moneyIcon;
    public SpriteText moneyText;

    private TechItem techItem;
    
    private System.Delegate[] delegates;

    public UpgradeConfirmPanel()
    {
    }

	private void Awake()
    {
        InitUIPanel();
	}
	
    public void OnBringIn(Vector3 _tarPoint, TechItem techItem)
    {
        if(isActive)
            return;
        isActive=true;

        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward*10f);
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnTapClose;
        OutUIMgr.Instance.EnqueuePanel(this);
        SetUp(techItem);
        panel.BringIn();
    }

    void SetUp(TechItem techItem)
    {
        this.techItem = techItem;

        confirmText.Text = LanguageManager.Inst.GetText("ARE YOU SURE YOU WANT TO UPGRADE?");
        // Line breaks in the effect text become spaces so that it reads as one line.
        infoText.Text = techItem.text_techEffect.Text.Replace("\n", " ");
        moneyText.Text = techItem.text_techCost.Text;
        // Animation 0 is played when the item's coin icon is active, and animation 1 otherwise.
        if (techItem.ps_cionIcon.gameObject.activeSelf)
        {
            moneyIcon.PlayAnim(0);
        }
        else
        {
            moneyIcon.PlayAnim(1);
        }
    }

    public override void OnDismiss()
    {
        if(!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnTapClose;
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

	/// <summary>
	/// The upgrade is requested after the dismiss starts, using the item that SetUp stored.
	/// </summary>
	private void OnTapOK()
    {
        OnTapClose();
        techItem.TryUpgrade(techItem.techType);
	}

	private void OnTapClose()
    {
        OnDismiss();
	}
}
