/*
 * Game-service PvP panel offering invite-friends and auto-match, using GCSessionController on
 * iPhone and GPGSController on Android; other platforms do nothing. It closes on the
 * "DismissGCPVPPanel" message, a mask tap, or the X button, which also returns to the main screen.
 * The isActive flag keeps bring-in and dismiss from running twice in a row.
 */
using UnityEngine;

public class GCPvPPanel : BasePanel
{
    public UIButton btn_invite;
    public UIButton btn_auto;
    public UIButton btn_X;
    public SpriteText titleText;

    void Awake()
    {
        Messenger.AddListener("DismissGCPVPPanel", DismissGCPVPPanel);
        InitUIPanel();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("DismissGCPVPPanel", DismissGCPVPPanel);
    }

    void DismissGCPVPPanel()
    {
        OnDismiss();
    }

    void Start()
    {
        btn_invite.scriptWithMethodToInvoke = this;
        btn_auto.scriptWithMethodToInvoke = this;
        btn_X.scriptWithMethodToInvoke = this;

        // Buttons call these methods by name, so renaming a method silently breaks its button.
        btn_invite.methodToInvoke = "InviteFriends";
        btn_auto.methodToInvoke = "AutoMatch";
        btn_X.methodToInvoke = "OnTapClose";
        titleText.Text = LanguageManager.Inst.GetText("GAME SERVICE PVP");
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        if (this.isActive)
            return;
        this.isActive = true;

        this.transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
        // While the panel is shown, mask taps dismiss it. The handler is removed in OnDismiss, and
        // the isActive guard keeps it from being added twice.
        MaskUI.OnMaskTap += this.OnDismiss;

        OutUIMgr.Instance.EnqueuePanel(this);

        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!this.isActive)
            return;
        this.isActive = false;

        MaskUI.OnMaskTap -= this.OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        this.transform.position = OutUIMgr.Instance.DISAPPEAR_OFFSET;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }

    void InviteFriends()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GCSessionController.inst.ShowInvite();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            GPGSController.inst.InvitePlayersGame();
        }
    }

    void AutoMatch()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone the panel closes and the room-prepare screen opens before matchmaking
            // starts; on Android the panel stays up.
            OnDismiss();
            OutUIMgr.Instance.GotoRoomPrepare();
            GCSessionController.inst.FindMatch();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            GPGSController.inst.StartQuickGame();
        }
    }

    /// <summary>
    /// Only the Android branch opens an invitations inbox; elsewhere this does nothing.
    /// </summary>
    void ShowInvitations()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GPGSController.inst.ShowInvitationsInbox();
        }
    }

    private void OnTapClose()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoMain();
    }
}
