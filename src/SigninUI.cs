/*
 * Runs a sign-in panel with guest and Google account buttons. Picking the account type already
 * stored under "AccountType" while a profile is loaded only dismisses the panel. Any other pick
 * saves the type, resets achievements, greys out the chosen button and loads the "Welcome" scene.
 * Guest sign-in first calls the server logout and switches only if that call succeeds. The panel
 * destroys itself after its dismiss transition.
 */
using UnityEngine;

public class SigninUI : BasePanel
{
    public UIButton btn_gameCenter, btn_guest;
    public SpriteText infoText;

    void Awake()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_guest, this, "OnTapGuest");
        // The button field named for Game Center is wired to OnTapGooglePlay and relabelled for a
        // Google account.
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_gameCenter, this, "OnTapGooglePlay");
        btn_gameCenter.Text = "GOOGLE ACCOUNT";
        InitUIPanel();
        infoText.Text = LanguageManager.Inst.GetText("SignInfo", "Google");
    }

    public void OnBringIn(Vector3 _targetPoint)
    {
        // A second call while shown is ignored entirely; the mask and position are not updated.
        if (isActive)
        {
            return;
        }
        isActive = true;

        GameController.Instance.ActiveMask(_targetPoint + Vector3.forward);
        MaskUI.OnMaskTap += OnDismiss;
        this.transform.position = _targetPoint;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }
    public override void OnDismiss()
    {
        if (!isActive) return;

        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        this.transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
        // The panel is destroyed once it has animated out, so each showing needs a new instance.
        Destroy(this.gameObject);
    }

    void OnTapGameCenter()
    {
        // When Game Center is unavailable, it shows an alert and returns without changing any
        // stored state.
        if (!GKSessionBinding.isGameCenterAvailable())
        {
            EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton("Warn", "GameCenter not Available !", "OK");
            Debug.LogWarning("GameCenter not Available !");
            return;
        }

        bool isSameType = PersistentDataHelper.GetValue("AccountType") == "GameCenter";
        if (isSameType && Player.Instance.IsLoadedProfile)
        {
            OnDismiss();
            return;
        }

        PersistentDataHelper.SetValueAndSave("AccountType", "GameCenter");
        AchievementMgr.Inst.Reset();
        FreezeBtn();
        LoadingUtil.LoadLevel("Welcome");
    }

    void OnTapGuest()
    {
        bool isSameType = PersistentDataHelper.GetValue("AccountType") == "Anonymous";
        if (isSameType && Player.Instance.IsLoadedProfile)
        {
            OnDismiss();
            return;
        }
        // On logout failure or timeout, only an error is logged; the stored account type stays as
        // it was.
        GameController.WWW.SyncData("profile:Logout", null, OnReqeustSuccess, OnRequestFailed, OnRequestTimeOut, true);
    }

    void OnReqeustSuccess(object result)
    {
        PersistentDataHelper.SetValueAndSave("AccountType", "Anonymous");
        AchievementMgr.Inst.Reset();
        FreezeBtn();
        LoadingUtil.LoadLevel("Welcome");
    }
    void OnRequestFailed(object result)
    {
        Debug.LogError("OnRequestFailed :" + result.ToString());
    }
    void OnRequestTimeOut()
    {
        Debug.LogError("OnRequestTimeOut :");
    }
    void OnTapGooglePlay()
    {
        bool isSameType = PersistentDataHelper.GetValue("AccountType") == "GooglePlayGame";
        if (isSameType && Player.Instance.IsLoadedProfile)
        {
            OnDismiss();
            return;
        }

        PersistentDataHelper.SetValueAndSave("AccountType", "GooglePlayGame");
        AchievementMgr.Inst.Reset();
        FreezeBtn();
        LoadingUtil.LoadLevel("Welcome");
    }

    void OnTapClose()
    {
        OnDismiss();
    }

    void FreezeBtn()
    {
        // This reads the type just saved: "Anonymous" greys out the guest button, and any other
        // type greys out the Google button.
        string type = PersistentDataHelper.GetValue("AccountType");
        UIButton btn = null;
        if (type == "Anonymous")
        {
            btn = btn_guest;
        }
        else
        {
            btn = btn_gameCenter;
        }
        EZGUIUtil.SetBtnInActiveState(btn);
    }
}
