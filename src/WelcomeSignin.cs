/*
 * Sign-in panel. OnBringIn activates and shows it and stores three callbacks from the caller, and
 * each tap handler calls its callback only if one was supplied. In Start, btn_gameCenter is
 * labelled and bound for Google Play, and btn_guest is bound to the guest handler.
 */
using System;
using UnityEngine;

public class WelcomeSignin : BasePanel 
{
    [SerializeField]
    private UIButton btn_gameCenter;

    [SerializeField]
    private UIButton btn_guest;

    private Action tapGameCenter;

    private Action tapGuest;

    private Action tapGooglePlay;

    public SpriteText infoText;


	// Use this for initialization
	private void Awake () 
    {
	    InitUIPanel();
        // The "SignInfo" text is filled with "Google".
        infoText.Text = LanguageManager.Inst.GetText("SignInfo", "Google");
    }
	
	private void Start () 
    {
        // The binding is by method name string, so renaming OnTapGooglePlay would break this
        // button.
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_gameCenter, this, "OnTapGooglePlay");
        btn_gameCenter.Text = LanguageManager.Inst.GetText("GOOGLE PLAY ACCOUNT");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_guest, this, "OnTapGuest");
	}

    public void OnBringIn(Vector3 _targetPoint, Action _tapGameCenter, Action _tapGooglePlay, Action _tapGuest)
    {
        gameObject.SetActive(true);

        // These are replaced on each bring-in and may be null.
        tapGameCenter = _tapGameCenter;
        tapGooglePlay = _tapGooglePlay;
        tapGuest = _tapGuest;

        transform.position = _targetPoint;

        ((UIPanelBase)panel).BringIn();
    }

    public override void OnDismiss()
    {
        ((UIPanelBase)panel).Dismiss();
    }

    private void OnTapGameCenter()
    {
        if (tapGameCenter != null)
            tapGameCenter();
    }

    private void OnTapGooglePlay()
    {
        if (tapGooglePlay != null)
            tapGooglePlay();
    }

    private void OnTapGuest()
    {
        if (tapGuest != null)
            tapGuest();
    }
}
