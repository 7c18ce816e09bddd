/*
 * Shows the bundle push button only while Push reports a bundle. The UpdatePushProductName message
 * enables the button, shows the icon with animation 0, 1 or 2 and sets the label, while Null or
 * any other name hides them. A tap reopens the bundle offer and logs an analytics event.
 */
using UnityEngine;

public class PushButtonControl : MonoBehaviour
{

    public UIButton btn_push;
    public PackedSprite ps_pushIcon;

    public Push push;

    public SpriteText name_text;

    void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_push, this, "OnTapPush");
        // The button stays disabled and hidden until the first UpdatePushProductName message
        // arrives.
        btn_push.controlIsEnabled = false;
        ps_pushIcon.Hide(true);
        name_text.Hide(true);
    }

    void OnEnable()
    {
        Messenger<IAPProductName>.AddListener("UpdatePushProductName", OnUpdatePushProductName);
    }

    void OnDisable()
    {
        Messenger<IAPProductName>.RemoveListener("UpdatePushProductName", OnUpdatePushProductName);
    }

    void OnTapPush()
    {
        // Clears the shared auto-show flag so that a manual tap always opens the offer.
        push.someOneAlreadyAutoShow = false;
        push.AutoShowBundlePack();
        Analytics._inst.SendEvent_OpenStagePushPage();
    }

    void OnUpdatePushProductName(IAPProductName _productName)
    {
        int index = -1;
        switch (_productName)
        {
            case IAPProductName.BundlePack1:
                index = 0;
                name_text.Text = "Starter";
                break;
            case IAPProductName.BundlePack2:
                index = 1;
                name_text.Text = "Level up";
                break;
            case IAPProductName.BundlePack3:
                index = 2;
                name_text.Text = "Elite";
                break;
        }
        if (index != -1)
        {
            btn_push.controlIsEnabled = true;
            ps_pushIcon.Hide(false);
            ps_pushIcon.PlayAnim(index);
            name_text.Hide(false);
        }
        else
        {
            btn_push.controlIsEnabled = false;
            ps_pushIcon.Hide(true);
            name_text.Hide(true);
        }
    }
}
