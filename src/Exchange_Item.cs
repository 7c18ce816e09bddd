/*
 * Runs a shop entry that trades gold for silver at a rate the server supplies. In Awake it
 * subscribes to "UpdateProductInfo" broadcasts. When a broadcast matches its product identifier,
 * it parses the gold and silver amounts, shows them and keeps them as the rate; taps are ignored
 * until then. A tap opens a confirmation panel that receives this item and can call DoExchange,
 * which either posts new balances to the server or sends the player to buy gold. Local balances
 * change only in the success callback, and isSynchro blocks new taps while a post is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  gold  <----> silver
/// </summary>
public class Exchange_Item : MonoBehaviour
{
    public ExchangePack product = ExchangePack.SilverPack1;
    public SpriteText text_Value, text_Cost, text_ProductName;
    public UIButton btn_exchange;
    /// <summary>
    /// Holds the gold cost and silver amount from the latest matching product info; its fields are
    /// zero until UpdateProductInfo succeeds.
    /// </summary>
    private ExchangeData eData;

    //是否和服务器进行数据同步
    private bool isSynchro = false;
    /// <summary>
    /// Set true only after both amounts parse, and reset to false when parsing fails.
    /// </summary>
    private bool isUpdateProductInfo;

    void Awake()
    {
        // Paired with the removal in OnDestroy, so the messenger holds no delegate to this item
        // after it is destroyed.
        Messenger<string, System.Collections.Hashtable>.AddListener("UpdateProductInfo", UpdateProductInfo);
    }

    void Start()
    {
        text_ProductName.Text = LanguageManager.Inst.GetText(product.ToString());
        btn_exchange.scriptWithMethodToInvoke = this;
        btn_exchange.methodToInvoke = "OnTap";
    }

    void OnDestroy()
    {
        Messenger<string, System.Collections.Hashtable>.RemoveListener("UpdateProductInfo", UpdateProductInfo);
    }
    void OnTap()
    {
		// Taps that arrive before valid product info are dropped, so the confirmation path never
		// sees the zero defaults in eData.
		if(!isUpdateProductInfo) return;

        if (!isSynchro)
        {
            OutUIMgr.Instance.GoToExchangeConfirmPanel(this);
        }
    }

    public void DoExchange()
    {
        if (Player.Instance.Gold >= eData.goldValue)
        {
            isSynchro = true;

            // The post carries absolute totals, not deltas: with 100 gold, 50 silver and a rate of
            // 10 gold for 200 silver, it sends gold 90 and silver 250.
            int changeGold = Player.Instance.Gold - eData.goldValue;
            int changeSilver = Player.Instance.Silver + eData.silverValue;

            Dictionary<string, string> jsonData = new Dictionary<string, string>();
            jsonData.Add("gold", changeGold.ToString());
            jsonData.Add("silver", changeSilver.ToString());
            Player.Instance.PostPlayerData(jsonData, OnSuccess, OnFailed, OnTimeOut, false);

            Analytics._inst.SendEvent_BuyGoldBtn(product);
        }
        else
        {
            //跳转Gold购买界面
            OutUIMgr.Instance.GotoMoreGold(PanelID.Shop, new Cost(CostType.GOLD, eData.goldValue));
        }
    }
    void OnSuccess(object result)
    {
        // The local balances change only after the server accepts the post, by applying the rate
        // to the current values.
        Player.Instance.Gold -= eData.goldValue;
        Player.Instance.Silver += eData.silverValue;

        //购买成功
        OutUIMgr.Instance.GotoPurchaseSuccess(DataUtil.Hash("message", "PURCHASE COMPLETED!"));

        OutUIMgr.Instance.PlayClip("UISuccess");
        // isSynchro is cleared on success, failure and timeout alike, so any outcome makes the
        // item tappable again.
        isSynchro = false;
    }
    void OnFailed(object result)
    {
        isSynchro = false;
    }
    void OnTimeOut()
    {
        isSynchro = false;
    }

    void UpdateProductInfo(string _productID, System.Collections.Hashtable _infoTable)
    {
        if (IAPProductManager.Inst.GetExchangeProducIdentifier(product) == _productID)
        {
            try
            {
                // If a key is missing, ToString on the null entry throws; if the text is not an
                // integer, Parse throws. Either case lands in the catch and disables the item.
                string goldStr = _infoTable["gold"].ToString();
                string silverStr = _infoTable["silver"].ToString();
                int goldInt = int.Parse(goldStr);
                int silverInt = int.Parse(silverStr);
                text_Cost.Text = goldStr;
                text_Value.Text = silverStr;
                eData = new ExchangeData(goldInt, silverInt);

                isUpdateProductInfo = true;
            }
            catch
            {
				isUpdateProductInfo = false;
                Debug.LogError("UpdateProductInfo  Error");
            }
        }
    }

    public struct ExchangeData
    {
        public int goldValue;
        public int silverValue;

        public ExchangeData(int _goldValue, int _silverValue)
        {
            goldValue = _goldValue;
            silverValue = _silverValue;
        }
    }
}
