/*
 * Shows a modal info box with a title, message and button label over a screen mask, and dismisses
 * it on a mask or close tap. The isActive flag turns repeated bring-ins or dismissals into no-ops.
 * The mask, position and OutUIMgr cleanup waits until the dismiss transition finishes. A close tap
 * may also start a rematch, or reset the account and reload the welcome scene.
 */
using UnityEngine;

public class InfoBoxUI : BasePanel 
{
    public SpriteText infoText;
    public SpriteText titleText;
    public SpriteText butText;

    private string errorCode = string.Empty;
    
    private void Awake()
    {
        InitUIPanel();
    }
	
    public void OnBringIn(Vector3 _tarPoint,string title, string info, string but, string code)
    {
        if(isActive)
            return;
        
        isActive = true;
        titleText.Text = title;
        infoText.Text =  info;
        butText.Text = but;
        errorCode = code;

        transform.position = _tarPoint;
        // The mask is placed 10 units further along z than the box.
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward*10f);
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();

		Messenger.Broadcast("InfoBoxUIBringIn");
    }

    public override void OnDismiss()
    {
        if(!isActive)
            return;
        
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);

		Messenger.Broadcast("InfoBoxUIDismissed");
    }

    void OnTapClose()
    {
        OnDismiss();

        // The rematch choice depends on the button label text, so changing the label passed to
        // OnBringIn changes this branch.
        if (butText.Text == "AGAIN")
        {
            if (GameController.Instance.networkMode == GameController.NetworkMode.GameCenter
                || GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
            {
                Messenger.Broadcast("GameCenterAgain");
            }
            else if (GameController.Instance.networkMode == GameController.NetworkMode.Photon)
            {
                Messenger.Broadcast("PhotonFindMatchAgain");
            }
        }
        // Only this exact code string clears the stored account type, resets achievements and
        // reloads the Welcome scene.
        if (errorCode == "-32014")
        {
            PersistentDataHelper.Remove("AccountType");
            AchievementMgr.Inst.Reset();
            Application.LoadLevel("Welcome");
        }
    }
}
