/*
 * Maps logical product names to store product IDs per country. ResetProductData rebuilds the name
 * table, the exchange-pack table and a flat array of the mapped IDs, and the getters read those
 * tables. The class is a lazily created plain singleton, so ResetProductData must run before
 * GetProductIdentifiers or GetExchangeProducIdentifier return anything useful. The iapProductInfo
 * table is only exposed and cleared here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAPProductManager
{

    private static IAPProductManager _inst;

    private string[] productIdentifiers;

    /// <summary>
    /// Handed out by reference through IAPProductInfo, so callers fill it in place, and
    /// ClearIapProductInfo empties that same instance.
    /// </summary>
    private Dictionary<string, Hashtable> iapProductInfo = new Dictionary<string, Hashtable>();
    public Dictionary<string, Hashtable> IAPProductInfo
    {
        get
        {
            return iapProductInfo;
        }
    }

    private Dictionary<IAPProductName, string> nameToIdDic = new Dictionary<IAPProductName, string>();
    private Dictionary<ExchangePack, string> exchangePackDic = new Dictionary<ExchangePack, string>();

    private IAPProductManager()
    { }

    public static IAPProductManager Inst
    {
        get
        {

            if (_inst == null)
            {
                _inst = new IAPProductManager();
            }
            return _inst;
        }
    }

    public void ClearIapProductInfo()
    {
        iapProductInfo.Clear();
    }

    /// <summary>
    /// USA and DE share the DiamondPack and BundlePack names but map them to different IDs: diamond
    /// 1–5 and bundle 1–3 for USA, diamond 6–10 and bundle 4–6 for DE. Both countries get the same
    /// two country products. Any other country leaves nameToIdDic empty.
    /// </summary>
    public void ResetProductData(Country _country)
    {
        nameToIdDic.Clear();
        exchangePackDic.Clear();

        if (_country == Country.USA)
        {
            nameToIdDic[IAPProductName.DiamondPack1] = "com.fenverix.rts.2d.iap.diamond.1";
            nameToIdDic[IAPProductName.DiamondPack2] = "com.fenverix.rts.2d.iap.diamond.2";
            nameToIdDic[IAPProductName.DiamondPack3] = "com.fenverix.rts.2d.iap.diamond.3";
            nameToIdDic[IAPProductName.DiamondPack4] = "com.fenverix.rts.2d.iap.diamond.4";
            nameToIdDic[IAPProductName.DiamondPack5] = "com.fenverix.rts.2d.iap.diamond.5";
            nameToIdDic[IAPProductName.CountryUSA] = "com.fenverix.rts.2d.iap.usa";
            nameToIdDic[IAPProductName.CountryDE] = "com.fenverix.rts.2d.iap.ger";
            nameToIdDic[IAPProductName.BundlePack1] = "com.fenverix.rts.2d.iap.bundle.1";
            nameToIdDic[IAPProductName.BundlePack2] = "com.fenverix.rts.2d.iap.bundle.2";
            nameToIdDic[IAPProductName.BundlePack3] = "com.fenverix.rts.2d.iap.bundle.3";
        }
        else if (_country == Country.DE)
        {
            nameToIdDic[IAPProductName.DiamondPack1] = "com.fenverix.rts.2d.iap.diamond.6";
            nameToIdDic[IAPProductName.DiamondPack2] = "com.fenverix.rts.2d.iap.diamond.7";
            nameToIdDic[IAPProductName.DiamondPack3] = "com.fenverix.rts.2d.iap.diamond.8";
            nameToIdDic[IAPProductName.DiamondPack4] = "com.fenverix.rts.2d.iap.diamond.9";
            nameToIdDic[IAPProductName.DiamondPack5] = "com.fenverix.rts.2d.iap.diamond.10";
            nameToIdDic[IAPProductName.CountryUSA] = "com.fenverix.rts.2d.iap.usa";
            nameToIdDic[IAPProductName.CountryDE] = "com.fenverix.rts.2d.iap.ger";
            nameToIdDic[IAPProductName.BundlePack1] = "com.fenverix.rts.2d.iap.bundle.4";
            nameToIdDic[IAPProductName.BundlePack2] = "com.fenverix.rts.2d.iap.bundle.5";
            nameToIdDic[IAPProductName.BundlePack3] = "com.fenverix.rts.2d.iap.bundle.6";
        }

        // The three silver exchange packs are set the same way for every country.
        exchangePackDic = new Dictionary<ExchangePack, string>();
        exchangePackDic[ExchangePack.SilverPack1] = "com.fenverix.rts.2d.iap.gold.1";
        exchangePackDic[ExchangePack.SilverPack2] = "com.fenverix.rts.2d.iap.gold.2";
        exchangePackDic[ExchangePack.SilverPack3] = "com.fenverix.rts.2d.iap.gold.3";

        // Copies the mapped IDs into an array sized to the table: 10 entries for USA or DE, 0 for
        // any other country. Before the first call this array is null.
        productIdentifiers = new string[nameToIdDic.Count];
        int index = 0;
        foreach (KeyValuePair<IAPProductName, string> kv in nameToIdDic)
        {
            productIdentifiers[index++] = kv.Value;
        }
    }

    /// <summary>
    /// Returns an empty string for a name with no mapping, for example any name after
    /// ResetProductData ran for an unsupported country.
    /// </summary>
    public string GetProductIdentifier(IAPProductName _name)
    {
        if (nameToIdDic.ContainsKey(_name))
        {
            return nameToIdDic[_name];
        }
        return string.Empty;

    }

    /// <summary>
    /// Unlike GetProductIdentifier, this indexes directly and throws KeyNotFoundException for a
    /// pack not set by ResetProductData.
    /// </summary>
    public string GetExchangeProducIdentifier(ExchangePack _pack)
    {
        return exchangePackDic[_pack];
    }

    public string[] GetProductIdentifiers()
    {
        return productIdentifiers;
    }



    /// <summary>
    /// Returns IAPProductName.Null for any country other than USA and DE.
    /// </summary>
    public IAPProductName GetOpenCountryProduct(Country _country)
    {
        IAPProductName name = IAPProductName.Null;
        switch (_country)
        {
            case Country.USA:
                name = IAPProductName.CountryUSA;
                break;
            case Country.DE:
                name = IAPProductName.CountryDE;
                break;
        }
        return name;
    }
}
