/*
 * Runs the shop panel. On Start, if the player profile is loaded, it fetches product info from the
 * server, or replays a cached copy after two seconds if that copy is under twelve hours old. Each
 * product table in the response is broadcast as "UpdateProductInfo" to the shop entries and stored
 * in the product manager, and "PushIAP" follows. OnBringIn shows the panel with a mask and scrolls
 * to the gold or silver section. OnDismiss plays the transition, and its delegate hides the panel,
 * drops the mask and dequeues it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ShopUI : BasePanel
{
    [SerializeField]
    private UIScrollList scrollList;
    [SerializeField]
    private UIButton btn_close;

    private Cost myCost;

    /// <summary>
    /// The cache and its timestamp are static, so they outlive any single panel instance.
    /// </summary>
    static object productInformation = null;
    /// <summary>
    /// 12 × 60 × 60 = 43200 seconds.
    /// </summary>
    private static readonly float LOAD_INTERVAL = 12.0f * 60.0f * 60.0f;//每12小时同时产品信息
    /// <summary>
    /// Starting at minus the interval makes the age check pass from time zero: 0 - (-43200) =
    /// 43200, which is not less than 43200.
    /// </summary>
    static float lastSynTime = -LOAD_INTERVAL;

    void Awake()
    {
        InitUIPanel();
    }

    void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_close, this, "OnTapClose");
        transform.position = OutUIMgr.Instance.DisappearPosition;

        if (Player.Instance != null && Player.Instance.IsLoadedProfile)
        {
            if (productInformation == null)
            {
                GetProductInfomation();
            }
            else
            {
                if (Time.realtimeSinceStartup - lastSynTime >= LOAD_INTERVAL)
                {
                    GetProductInfomation();
                }
                else
                {
                    StartCoroutine(_UseOldProductInformation());
                }
            }
        }
    }
    IEnumerator _UseOldProductInformation()
    {
        yield return new WaitForSeconds(2.0f);
        OnReqeustSuccess(productInformation);
    }

    void OnEnable()
    {
        Messenger<string>.AddListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
    }
    void OnDisable()
    {
        Messenger<string>.RemoveListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
    }

    public void OnBringIn(Vector3 _tarPoint, Cost _cost)
    {
        // When the panel is already shown, only the scroll focus changes; the position, mask and
        // panel queue are left alone.
        if (isActive)
        {
            Focus(_cost);
            return;
        }

        isActive = true;
        this.transform.position = _tarPoint;
        myCost = _cost;
        Focus(myCost);
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward);
        // A mask tap dismisses the panel. OnDismiss removes the handler, so repeated showings do
        // not stack subscriptions.
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive) return;

        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        // The cleanup waits until the dismiss transition calls back, so the panel stays in place
        // while it animates out.
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        this.transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }

    void OnTapClose()
    {
        OnDismiss();
    }

    void Focus(Cost _cost)
    {
        // A silver cost scrolls to list item 1; every other cost type scrolls to item 0.
        if (_cost.CostType == CostType.SILVER)
        {
            scrollList.ScrollListTo(1);
        }
        else
        {
            scrollList.ScrollListTo(0);
        }
    }


    void OnValidationReceiptSuccess(string productId)
    {
        OutUIMgr.Instance.PlayClip("UISuccess");
    }

    void GetProductInfomation()
    {
        GameController.WWW.SyncData("profile:GetProductInfo", null, OnReqeustSuccess, OnRequestFailed, OnRequestTimeOut, true);
    }


    void OnReqeustSuccess(object result)
    {
        string resultStr = result.ToString();
        Hashtable infoTable = MiniJsonExtensions.hashtableFromJson(resultStr);
        // The cache and timestamp are updated only when the response parses as a table; "PushIAP"
        // is broadcast either way. Replaying the cached copy also passes through here, so it
        // resets lastSynTime too.
        if (infoTable != null)
        {
            // The old product info is cleared before refilling, so products missing from the new
            // response drop out.
            IAPProductManager.Inst.ClearIapProductInfo();

            productInformation = result;
            lastSynTime = Time.realtimeSinceStartup;

            foreach (System.Collections.DictionaryEntry pair in infoTable)
            {
                // Top-level entries that are not tables are skipped; they are neither broadcast
                // nor stored.
                if (pair.Value is Hashtable)
                {
                    Messenger<string, System.Collections.Hashtable>.Broadcast("UpdateProductInfo",pair.Key.ToString(), ((Hashtable)pair.Value));
                    IAPProductManager.Inst.IAPProductInfo[pair.Key.ToString()] = (Hashtable)pair.Value;
                }
            }
        }
        Messenger.Broadcast("PushIAP");
    }

    void OnTapRestore()
    {
        IAPManagerGooglePlay.Inst.RestoreCompletedTransactions();
    }

    void OnRequestFailed(object result)
    {
        // A failed or timed-out request clears the cache, so the next Start fetches again.
        productInformation = null;
        Debug.LogError("OnRequestFailed :" + result.ToString());
    }

    void OnRequestTimeOut()
    {
        productInformation = null;
        Debug.LogError("OnRequestTimeOut :");
    }




}
