/*
 * Country selection panel. On "TapCountryButton" it closes for the current country, starts a store
 * purchase for an unowned country, or switches to an owned one. A switch resets achievements,
 * tells the rows a switch is underway, and requests that country's profile from the server. On
 * success it stores the profile and loads the Welcome level; the profile is imported into Player
 * in OnDestroy. A validated receipt marks its country as owned. Bring-in and dismiss go through
 * OutUIMgr's panel queue and the shared mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchNationUI : BasePanel
{
    public UIButton btn_X;
    public UIButton btn_back;


    PanelID prePanelID;
    /// <summary>
    /// Profile from the last successful switch. It is kept until OnDestroy, so it is imported only
    /// when this panel is destroyed.
    /// </summary>
    Hashtable newDownloadPlayerData;

    Country switchingCountry;


    void Awake()
    {
        Messenger<Country>.AddListener("TapCountryButton", OnChooseCountry);

        Messenger<string>.AddListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
        InitUIPanel();
    }

    void Start()
    {
        if (btn_back != null)
        {
            EZGUIUtil.BindUIButtonScriptAndMethod(btn_back, this, "OnTapBack");
        }

        EZGUIUtil.BindUIButtonScriptAndMethod(btn_X, this, "OnTapClose");

        if (!Player.Instance.IsLoadedProfile)
        {
            btn_X.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        Messenger<Country>.RemoveListener("TapCountryButton", OnChooseCountry);
        Messenger<string>.RemoveListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);

        if (newDownloadPlayerData != null)
        {
            Player.Instance.ImportUserInfoFromHashtable(newDownloadPlayerData);
        }
    }

    public void OnBringIn(Vector3 _tarPoint, PanelID _prePanelID)
    {
        if (isActive)
            return;

        isActive = true;
        transform.position = _tarPoint;
        prePanelID = _prePanelID;

        // The mask is placed 10 units further along +Z than the panel, and tapping it dismisses
        // the panel.
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        MaskUI.OnMaskTap += OnMaskTap;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    void OnMaskTap()
    {
        OnDismiss();
    }

    public override void OnDismiss()
    {
        if (!isActive)
            return;
        isActive = false;
        // Unsubscribing here, together with the isActive check, stops a second mask tap from
        // dismissing twice.
        MaskUI.OnMaskTap -= OnMaskTap;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    /// <summary>
    /// When the dismiss transition ends, this drops the mask, moves the panel to OutUIMgr's
    /// disappear position and removes it from the panel queue.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

  

    void CloseTransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        if (transition.name == "Dismiss Forward")
        {
            GameController.Instance.DisactiveMask();
            transform.position = OutUIMgr.Instance.DisappearPosition;
            OutUIMgr.Instance.GotoMain();
        }
    }

    void OnTapClose()
    {
        OnMaskTap();
    }

    void OnTapBack()
    {
        // Dismisses this panel first, then opens the player info panel.
        OnMaskTap();
        OutUIMgr.Instance.GotoPlayerInfoUI();
    }

    void OnChooseCountry(Country _country)
    {
        // Tapping the current country only closes the panel, and only once a profile is loaded.
        if (Player.Instance.IsLoadedProfile && GlobalStateKeeper.Instance.PlayerCountry == _country)
        {
            OnDismiss();
            return;
        }

        Country _tar = _country;
        // Countries that are not open are ignored.
        if (!DataUtil.IsCountryOpen(_tar))
        {
            return;
        }

        if (!GlobalStateKeeper.Instance.IsOwnedCountry(_country))
        {
            Debug.LogWarning(_country + "  not own" + Time.time);
            IAPProductName _productName = IAPProductManager.Inst.GetOpenCountryProduct(_country);
            string _productID = IAPProductManager.Inst.GetProductIdentifier(_productName);
            // Starts a quantity-one purchase for an unowned country. Ownership is granted only in
            // OnValidationReceiptSuccess.
            IAPManagerGooglePlay.Inst.PurchaseProduct(_productID, 1);
        }
        else
        {
            SwitchCountry(_tar);
        }
    }

    void OnUploadSuccess()
    {
        LoadingUtil.LoadLevel("Welcome");
    }

    void SwitchCountry(Country _country)
    {
        AchievementMgr.Inst.Reset();
        Messenger<Country>.Broadcast("SwitchingCountry", _country);

        newDownloadPlayerData = null;

        Dictionary<string, string> param = new Dictionary<string, string>();
        // The country is sent as its integer enum value.
        param.Add("country", ((int)_country).ToString());
        GameController.WWW.SyncData("profile:getOrCreateUserData", param, OnUserInfoUpdateSuccess, OnUserInfoUpdateError, OnUserInfoUpdateTimeout, false);
    }

    void OnUserInfoUpdateSuccess(object result)
    {
        if (result.GetType() == typeof(string))
            Debug.LogError(result.GetType().Name + " / " + result);

        Hashtable playerData = (Hashtable)result;
        newDownloadPlayerData = playerData;


        OnUploadSuccess();
    }

    void OnUserInfoUpdateError(object result)
    {
        Debug.LogError("Update Error");
    }

    void OnUserInfoUpdateTimeout()
    {
        Debug.LogError("UserInfo Update Timeout!");
    }

    void OnValidationReceiptSuccess(string _productId)
    {
        // Only the USA and DE product ids are matched; a receipt for any other product changes
        // nothing here.
        Country[] owendContries = new Country[] { Country.USA, Country.DE };
        foreach (Country _tarCountry in owendContries)
        {
            IAPProductName _productName = IAPProductManager.Inst.GetOpenCountryProduct(_tarCountry);
            string _productID = IAPProductManager.Inst.GetProductIdentifier(_productName);
            if (_productID == _productId)
            {
                Debug.LogWarning("purchase :" + _tarCountry + " success!");
                GlobalStateKeeper.Instance.AddOwnedCountry(_tarCountry);
                break;
            }
        }
    }
}
