/*
 * Confirms a purchase with a message, then triggers follow-ups described by a Hashtable. OnBringIn
 * shows the panel over the mask, saving and replacing the mask's tap handlers, and sets the text
 * from the optional message key. On dismiss the handlers are restored, and an achievement panel
 * opens if an achievement key is present. After the dismiss transition ends, a unitCode key
 * focuses that unit and, together with technology, announces its upgrade.
 */
using UnityEngine;
using System.Collections;

public class PurchaseSuccessUI : BasePanel 
{
	public SpriteText infoText;

    private string currentUnitCode;
    /// <summary>
    /// The keys read are message, achievement, unitCode and technology. Each is optional, but the
    /// table itself must not be null.
    /// </summary>
    private Hashtable infoTable;

    private System.Delegate[] delegates;

    public PurchaseSuccessUI()
    {
    }

	private void Awake()
    {
        InitUIPanel();
	}
    public void OnBringIn(Vector3 _tarPoint, Hashtable _info)
    {
        if(isActive)
            return;
        
        infoTable = _info;
        isActive = true;
        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward*10f);
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();

        // Without a message key, the text keeps whatever the previous bring-in set.
        if (infoTable.Contains("message"))
        {
            infoText.Text = infoTable["message"].ToString();
        }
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

        // goto gain advanced item achievement
        if (infoTable.Contains("achievement"))
        {
            object achiveItem = infoTable["achievement"];
            if (achiveItem != null && !string.IsNullOrEmpty(achiveItem.ToString()))
            {
                OutUIMgr.Instance.GotoGainAchievementPanel(achiveItem.ToString());
            }
        }
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
        
        // upgrade unit technology
        if (infoTable.Contains("unitCode"))
        {
            string val = infoTable["unitCode"].ToString();
            if (!string.IsNullOrEmpty(val))
            {
                // show match up
                Messenger<string>.Broadcast("MainPanelFocusUnits", val);
                if (infoTable.Contains("technology"))
                {
                    // The technology value must be a boxed int, because unboxing any other type
                    // throws.
                    TechnologyType tType = (TechnologyType)(int)infoTable["technology"];
                    Messenger<string, TechnologyType>.Broadcast("UnitTechUpgraded", val, tType);
                }
            }
        }
    }

    void OnTapClose()
    {
        OnDismiss();
    }
}
