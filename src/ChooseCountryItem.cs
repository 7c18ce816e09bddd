/*
 * One row of the country picker. It shows a country's flag, name and play time, plus a button
 * labelled CHOSEN, CHOOSE or an unlock price. Through Messenger it listens for play-time updates,
 * a switch in progress, newly owned countries and store price info, and acts only when the event
 * matches its own country or product. Tapping the button broadcasts "TapCountryButton" for the
 * panel to act on. Listeners added in Awake are removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class ChooseCountryItem : MonoBehaviour
{
    public Country country;
    public PackedSprite ps_icon;
    public SpriteText text_name;
    public SpriteText text_time;
    public UIButton btn_choose;
    public SpriteText text_choose;



    bool isUpdateProductInfo;
    IAPProductName countryProductName;

    /// <summary>
    /// Price text shown until the store's product info arrives.
    /// </summary>
    string openCost = "0.99";


    void Awake()
    {
        // country has to be set already (serialized) when Awake runs, because its store product is
        // resolved here.
        countryProductName = IAPProductManager.Inst.GetOpenCountryProduct(country);

        Messenger<Country, int>.AddListener("UpdatePlayGameTime", OnUpdatePlayGameTime);
        Messenger<Country>.AddListener("SwitchingCountry", OnSwitchingCountry);
        Messenger<Country>.AddListener("OwnNewCountry", OnOwnNewCountry);
        Messenger<string, Hashtable>.AddListener("UpdateProductInfo", UpdateProductInfo);
        text_time.Text = "00:00:00";
    }

    void OnDestroy()
    {
        Messenger<Country, int>.RemoveListener("UpdatePlayGameTime", OnUpdatePlayGameTime);
        Messenger<Country>.RemoveListener("SwitchingCountry", OnSwitchingCountry);
        Messenger<Country>.RemoveListener("OwnNewCountry", OnOwnNewCountry);
        Messenger<string, Hashtable>.RemoveListener("UpdateProductInfo", UpdateProductInfo);
    }


    void Start()
    {
        // A country without a case falls back to the US flag and name.
        string iconName = "USA";
        string contryName = "United States";
        switch (country)
        {
            case Country.USA:
                iconName = "USA";
                contryName = "United States";
                break;
            case Country.DE:
                iconName = "GER";
                contryName = "Germany";
                break;
            case Country.UK:
                iconName = "UK";
                contryName = "United Kingdom";
                break;
            default:
                iconName = "USA";
                contryName = "United States";
                break;
        }

        ps_icon.PlayAnim(iconName);
        text_name.Text = contryName;

        EZGUIUtil.BindUIButtonScriptAndMethod(btn_choose, this, "OnTap");


        string idName = IAPProductManager.Inst.GetProductIdentifier(countryProductName);
        // A price already cached by the IAP manager is used at once; otherwise UpdateProductInfo
        // fills it in later.
        if (IAPProductManager.Inst.IAPProductInfo.ContainsKey(idName))
        {
            Hashtable _table = IAPProductManager.Inst.IAPProductInfo[idName];
            openCost = _table["price"].ToString();
            isUpdateProductInfo = true;
        }

        RefreshChooseState();
    }


    void OnTap()
    {
        Messenger<Country>.Broadcast("TapCountryButton", country);
    }

    void RefreshChooseState()
    {
        bool isOpen = false;
        // Every country counts as open while nothing is owned; after that, only owned countries
        // do.
        if (GlobalStateKeeper.Instance.OwnedCounty.Count == 0 || GlobalStateKeeper.Instance.IsOwnedCountry(country))
        {
            isOpen = true;
        }
        else
        {
            isOpen = false;
        }


        if (isOpen)
        {
            if (Player.Instance.Country == country)
            {
                text_choose.Text = "CHOSEN";
            }
            else
            {
                text_choose.Text = "CHOOSE";
            }
        }
        else
        {
            text_choose.Text = "$ " + openCost;
        }
    }

    void OnUpdatePlayGameTime(Country _country, int _gameTime)
    {
        if (_country == country)
        {
            text_time.Text = Util.GetTimeStr(_gameTime);
        }
    }

    void OnSwitchingCountry(Country _country)
    {
        if (_country == country)
        {
            EZGUIUtil.SetBtnInActiveState(btn_choose);
            // The button is disabled while a switch is in progress. It is re-enabled after
            // BaseWWWService.MAX_WAIT_TIME unless a level is loading by then.
            Invoke("BtnBackToNormal", BaseWWWService.MAX_WAIT_TIME);
        }
    }

    void BtnBackToNormal()
    {
        if (!Application.isLoadingLevel)
        {
            btn_choose.controlIsEnabled = true;
        }
    }

    void OnOwnNewCountry(Country _country)
    {
        if (_country == country)
        {
            RefreshChooseState();
        }
    }

    void UpdateProductInfo(string _productID, Hashtable _infoTable)
    {
        // Only applies price updates for this row's product; the table must contain a "price" key.
        if (IAPProductManager.Inst.GetProductIdentifier(countryProductName) == _productID)
        {
            isUpdateProductInfo = true;

            openCost = _infoTable["price"].ToString();
            RefreshChooseState();
        }
    }
}
