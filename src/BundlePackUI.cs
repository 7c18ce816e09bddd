/*
 * Shows a bundle offer with a 3D unit preview. SetUp fills the price, currency, name and discount
 * labels, and OnBringIn places the panel, turns on the tap mask, queues the panel with OutUIMgr
 * and starts the preview. OnDismiss starts the dismiss transition, and TransitionDelegate then
 * undoes the placement, mask, queue entry and preview. Buying purchases whatever product the Push
 * component currently holds, and a "ValidationReceiptSuccess" message closes the panel.
 */
using System;
using UnityEngine;

public class BundlePackUI : BasePanel
{
    public SpriteText silverText;

    public SpriteText goldText;

    public SpriteText priceText;

    public SpriteText titleText;

    public SpriteText bundleName;

    public SpriteText textScale;

    private Push push;

    /// <summary>
    /// This is the default unit code until SetUp replaces it. Its second character chooses the
    /// preview offset in OnBringIn.
    /// </summary>
    private string mUnitCode = "AE1";

    void Awake()
    {
        push = FindObjectOfType(typeof(Push)) as Push;
        InitUIPanel();
        // This is paired with the removal in OnDestroy, so later broadcasts do not reach a
        // destroyed panel.
        Messenger<string>.AddListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
    }

    void OnDestroy()
    {
        Messenger<string>.RemoveListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
    }

    void OnValidationReceiptSuccess(string productId)
    {
        push.IAPPush();
        OnDismiss();
        // The test is a substring match on the product id, so any product id containing that
        // prefix counts.
        if (productId.Contains("com.fenverix.rts.2d.iap.bundle")) // IAP buy success, reload model
        {
            ModelCamera.Instance.LoadModels();
        }
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        // The isActive guard makes a repeated call do nothing, so the mask handler is added only
        // once and the panel is enqueued only once.
        if (isActive) return;

        isActive = true;

        transform.position = _tarPoint;
        // The mask sits one unit further along z than the panel.
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward);
        MaskUI.OnMaskTap += OnDismiss;

        OutUIMgr.Instance.EnqueuePanel(this);

        Vector3 pos = new Vector3(-52, 0, 0);
        // The unit code must have at least two characters. For example, "AE1" has 'E' at index 1
        // and keeps (-52,0,0), while a code like "AF2" moves the preview to (-80,-20,0).
        if (mUnitCode[1] == 'F')
        {
            pos = new Vector3(-80, -20, 0);
        }

        ModelCamera.Instance.ShowUnit(mUnitCode,pos, 0.7f);
        ((UIPanelBase)panel).BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive) return;

        isActive = false;

        // This matches the subscription made in OnBringIn.
        MaskUI.OnMaskTap -= OnDismiss;
        ((UIPanelBase)panel).AddTempTransitionDelegate(TransitionDelegate);
        ((UIPanelBase)panel).Dismiss();
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        // This is the temporary callback that OnDismiss registers, so this cleanup waits for the
        // dismiss transition.
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);

        ModelCamera.Instance.CancelShow();
    }

    public void SetUp(string unitCode, int gold, int silver, float price, string scale)
    {
        mUnitCode = unitCode;

        goldText.Text = gold.ToString();
        silverText.Text = silver.ToString();
        // The price uses the default float formatting, so 4.99f shows as "$4.99".
        priceText.Text = "$" + price.ToString();
        bundleName.Text = LanguageManager.Inst.GetText(mUnitCode);

        // The title comes from Push's current product, so that product must be set before SetUp is
        // called.
        titleText.Text = LanguageManager.Inst.GetText(push.currentProductName.ToString());
        textScale.Text = scale + " OFF ";

    }

    void OnTapClose()
    {
        OnDismiss();
    }

    void OnTapBuy()
    {
        // With no current product, a tap does nothing and sends no analytics event.
        if (push.currentProductName == IAPProductName.Null) return;
        Analytics._inst.SendEvent_IntentBuyStagePush();
        IAPManagerGooglePlay.Inst.PurchaseProduct(IAPProductManager.Inst.GetProductIdentifier(push.currentProductName), 1);
    }

}
