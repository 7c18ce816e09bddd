/*
 * Runs a shop entry for a real-money pack. It shows "0" and "$0" until an "UpdateProductInfo"
 * broadcast for its product identifier supplies the price and amount. After that, a tap logs the
 * product, records an analytics event and asks the Google Play purchase manager for one unit of
 * that identifier.
 */
using UnityEngine;
using System.Collections;

public class IAP_Item : MonoBehaviour
{
    public IAPProductName product = IAPProductName.DiamondPack1;
    public SpriteText text_Value, text_Cost, text_ProductName;
    public UIButton btn_purchase;

    private bool isUpdateProductInfo;

    void Awake()
    {
        Messenger<string, System.Collections.Hashtable>.AddListener("UpdateProductInfo", UpdateProductInfo);
    }

    void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_purchase, this, "OnTap");
        text_Value.Text = "0";
        text_Cost.Text = "$0";
        text_ProductName.Text = LanguageManager.Inst.GetText(product.ToString());
    }

    void OnDestroy()
    {
        Messenger<string, System.Collections.Hashtable>.RemoveListener("UpdateProductInfo", UpdateProductInfo);
    }
    void OnTap()
    {
        if (!isUpdateProductInfo) return;

        Debug.LogWarning("Purchase product :" + product);
        Analytics._inst.SendEvent_BuyCrystalBtn(product);
        IAPManagerGooglePlay.Inst.PurchaseProduct(IAPProductManager.Inst.GetProductIdentifier(product), 1);
    }

    void UpdateProductInfo(string _productID, System.Collections.Hashtable _infoTable)
    {
        if (IAPProductManager.Inst.GetProductIdentifier(product) == _productID)
        {
            isUpdateProductInfo = true;
            // Unlike the exchange item, the values are shown as received with no parsing; the cost
            // only gets a dollar sign in front.
            text_Cost.Text = "$" + _infoTable["price"].ToString();
            text_Value.Text = _infoTable["gold"].ToString();
        }
    }
}
