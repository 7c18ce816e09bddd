/*
 * Decides which offer to promote to the player. IAPPush picks a bundle pack by player level, and
 * UnitPush rotates through four unit offers over time; both skip items the player already owns at
 * capacity 1. Offer details arrive per product ID through the UpdateProductInfo message and must
 * be stored before a push runs, because the lookups index those tables directly. The PushIAP
 * message triggers both pushes outside the guide. Times stored as strings in PlayerPrefs throttle
 * automatic opening, someOneAlreadyAutoShow lets only one offer open, and GetTimeLeft counts down
 * the current unit offer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Push : MonoBehaviour
{
    /// <summary>
    /// Unit offer keys, which are also the product IDs matched in UpdateProductInfo; UnitPush
    /// cycles through them in this order.
    /// </summary>
    public List<string> unitNames = new List<string>()
    {"1", "2", "3", "4"};
    public Dictionary<string, Hashtable> unitInfos = new Dictionary<string, Hashtable>();
    public string currentUnitName;

    public List<IAPProductName> productNames = new List<IAPProductName>()
    {IAPProductName.BundlePack1, IAPProductName.BundlePack2, IAPProductName.BundlePack3};

    public IAPProductName currentProductName = IAPProductName.Null;
    public Dictionary<IAPProductName, Hashtable> productInfos = new Dictionary<IAPProductName, Hashtable>();

    /// <summary>
    /// Set by whichever auto-show runs first; later auto-shows do nothing until something resets it
    /// to false.
    /// </summary>
    public bool someOneAlreadyAutoShow = false;
    public int bundleAutoShowIntervalInMinutes = 30;

    /// <summary>
    /// Counts UnitPush attempts for this component's lifetime and is never reset, so UnitPush does
    /// work at most four times (count 0 to 3); the guard also keeps unitNames[count] within the
    /// four names.
    /// </summary>
    int count = 0;
    /// <summary>
    /// How many extra steps ahead in unitNames to look while retrying after a skipped offer; it is
    /// incremented around the recursive call and restored after it.
    /// </summary>
    int unitRetryOffset = 0;
    public int unitShowDataFromFirstPlay = 20;             //分钟
    public int unitShowTimeInMiuntesInterval = 10;     //分钟
    /// <summary>
    /// 259200 seconds is 3 days (4320 minutes), the lifetime of one unit offer as counted by
    /// GetTimeLeft.
    /// </summary>
    public int unitShowTimeInSeconds = 259200;           //4320分钟

    public int unitAutoShowIntervalInMiuntes = 20;     //分钟



    void Awake()
    {

    }

    /// <summary>
    /// The player's country prefix followed by the offer's Unit value; empty when no unit offer is
    /// active.
    /// </summary>
    public string CurrentUnitNameWithContry
    {
        get
        {
            if (string.IsNullOrEmpty(currentUnitName)) return string.Empty;
            return DataUtil.GetCountryHeadCode(Player.Instance.Country) + unitInfos[currentUnitName]["Unit"];
        }
    }

    void OnEnable()
    {
        Messenger<string, Hashtable>.AddListener("UpdateProductInfo", UpdateProductInfo);
        Messenger.AddListener("PushIAP", StartPush);
    }

    void OnDisable()
    {
        Messenger<string, Hashtable>.RemoveListener("UpdateProductInfo", UpdateProductInfo);
        Messenger.RemoveListener("PushIAP", StartPush);
    }

    /// <summary>
    /// One product ID may fill both tables. Dictionary.Add throws if the same ID is reported twice
    /// into the same table.
    /// </summary>
    void UpdateProductInfo(string _productID, Hashtable _infoTable)
    {
        foreach (IAPProductName name in productNames)
        {
            if (IAPProductManager.Inst.GetProductIdentifier(name) == _productID)
            {
                productInfos.Add(name, _infoTable);
            }
        }

        if (unitNames.Contains(_productID))
        {
            unitInfos.Add(_productID, _infoTable);
        }
    }

    void Start()
    {

    }

    void StartPush()
    {
        // Nothing is pushed while the guide is running.
        if (!GuideManager._inst.inGuide)
        {
            IAPPush();
            UnitPush();
        }
    }

    #region IAP Push

    public void IAPPush()
    {
        currentProductName = IAPProductName.Null;

        // Levels 1–3 offer BundlePack1, levels 4–7 prefer BundlePack2 then 1, and level 8 or more
        // prefers 3, then 2, then 1. For example, a level 9 player who owns BundlePack3's unit at
        // capacity 1 gets BundlePack2. Levels below 1 leave Null.
        if (Player.Instance.Level >= 1 && Player.Instance.Level <= 3)
        {
            if (BundlePack(IAPProductName.BundlePack1))
            {
                currentProductName = IAPProductName.BundlePack1;
            }
        }
        else if (Player.Instance.Level >= 4 && Player.Instance.Level <= 7)
        {
            if (BundlePack(IAPProductName.BundlePack2))
            {
                currentProductName = IAPProductName.BundlePack2;
            }
            else if (BundlePack(IAPProductName.BundlePack1))
            {
                currentProductName = IAPProductName.BundlePack1;
            }
        }
        else if (Player.Instance.Level >= 8)
        {
            if (BundlePack(IAPProductName.BundlePack3))
            {
                currentProductName = IAPProductName.BundlePack3;
            }
            else if (BundlePack(IAPProductName.BundlePack2))
            {
                currentProductName = IAPProductName.BundlePack2;
            }
            else if (BundlePack(IAPProductName.BundlePack1))
            {
                currentProductName = IAPProductName.BundlePack1;
            }
        }

        // Auto-shows on the first run, or once bundleAutoShowIntervalInMinutes (30) have passed
        // since the stored time. An unparsable stored time is reset to now, which restarts the
        // wait.
        if (currentProductName != IAPProductName.Null)
        {
            if (PlayerPrefs.HasKey("LastBundlePackAutoShowTime"))
            {
                DateTime lastAutoShowTime = DateTime.Now;
                if (!TryParseTime(PlayerPrefs.GetString("LastBundlePackAutoShowTime"), out lastAutoShowTime))
                {
                    lastAutoShowTime = DateTime.Now;
                    PlayerPrefs.SetString("LastBundlePackAutoShowTime", DateTime.Now.ToString());
                }
                TimeSpan ts = DateTime.Now - lastAutoShowTime;
                if (ts.TotalMinutes >= bundleAutoShowIntervalInMinutes)
                {
                    PlayerPrefs.SetString("LastBundlePackAutoShowTime", DateTime.Now.ToString());
                    AutoShowBundlePack();
                }

            }
            else
            {
                PlayerPrefs.SetString("LastBundlePackAutoShowTime", DateTime.Now.ToString());
                AutoShowBundlePack();
            }
        }
        // Broadcast even when Null, so listeners can hide the push button.
        Messenger<IAPProductName>.Broadcast("UpdatePushProductName", currentProductName);

    }
    #endregion

    #region Unit Push
    void UnitPush()
    {
        if (count > 3)
        {
            return;
        }
        string needShowUnitName = string.Empty;

        // The first call only records FirstPlayTime and uses up one count; offers start once
        // unitShowDataFromFirstPlay (20 minutes) have passed since then.
        if (PlayerPrefs.HasKey("FirstPlayTime"))
        {
            DateTime firstPlayTime = DateTime.Now;
            if (!TryParseTime(PlayerPrefs.GetString("FirstPlayTime"), out firstPlayTime))
            {
                firstPlayTime = DateTime.Now;
                PlayerPrefs.SetString("FirstPlayTime", DateTime.Now.ToString());
            }
            TimeSpan firstPlayTimespan = DateTime.Now - firstPlayTime;
            if (firstPlayTimespan.TotalMinutes >= unitShowDataFromFirstPlay)
            {
                // With no previous offer the name is picked by count, so a retry moves to the next
                // name through the incremented count rather than the offset.
                if (!PlayerPrefs.HasKey("LastUnitName"))
                {
                    needShowUnitName = unitNames[count];
                }
                else
                {
                    DateTime lastStartTime = DateTime.Now;
                    if (!TryParseTime(PlayerPrefs.GetString("LastUnitStartTime"), out lastStartTime))
                    {
                        lastStartTime = DateTime.Now;
                        PlayerPrefs.SetString("LastUnitStartTime", DateTime.Now.ToString());
                    }
                    TimeSpan lastStartTimespan = DateTime.Now - lastStartTime;
                    // After 4330 minutes (4320 plus the 10-minute interval) the rotation moves on.
                    // For example, last offer "4" is at index 3, the final entry, so the next is
                    // "1", or "2" when retrying with offset 1. A last name missing from the list
                    // gives index -1 and also starts at "1".
                    if (lastStartTimespan.TotalMinutes >= unitShowTimeInMiuntesInterval + 4320)
                    {
                        int index = unitNames.IndexOf(PlayerPrefs.GetString("LastUnitName"));
                        int nextIndex = index + 1;
                        if (index == unitNames.Count - 1)
                        {
                            nextIndex = 0;
                        }
                        needShowUnitName = unitNames[(nextIndex + unitRetryOffset) % unitNames.Count];
                    }
                    else
                    {
                        int lastIndex = unitNames.IndexOf(PlayerPrefs.GetString("LastUnitName"));
                        // Within that period the same offer is kept, except when retrying, where
                        // the choice steps offset places past the last one, modulo four.
                        needShowUnitName = unitRetryOffset == 0 ? PlayerPrefs.GetString("LastUnitName") : unitNames[(lastIndex + unitRetryOffset) % unitNames.Count];
                    }
                }
                count++;
                if (UnitPack(needShowUnitName))
                {
                    currentUnitName = needShowUnitName;
                    ModelCamera.Instance.LoadModels();
                    // The start time is reset only when the offer changes, so a kept offer keeps
                    // its original 3-day window.
                    if (needShowUnitName != PlayerPrefs.GetString("LastUnitName"))
                    {
                        PlayerPrefs.SetString("LastUnitName", needShowUnitName);
                        PlayerPrefs.SetString("LastUnitStartTime", DateTime.Now.ToString());
                    }
                    if (!string.IsNullOrEmpty(needShowUnitName))
                    {
                        if (PlayerPrefs.HasKey("LastUnitPackAutoShowTime"))
                        {
                            DateTime lastAutoShowTime = DateTime.Now;
                            if (!TryParseTime(PlayerPrefs.GetString("LastUnitPackAutoShowTime"), out lastAutoShowTime))
                            {
                                lastAutoShowTime = DateTime.Now;
                                PlayerPrefs.SetString("LastUnitPackAutoShowTime", DateTime.Now.ToString());
                            }

                            TimeSpan ts = DateTime.Now - lastAutoShowTime;
                            if (ts.TotalMinutes >= unitAutoShowIntervalInMiuntes)
                            {
                                PlayerPrefs.SetString("LastUnitPackAutoShowTime", DateTime.Now.ToString());
                                AutoShowUnitPack();
                            }
                        }
                        else
                        {
                            PlayerPrefs.SetString("LastUnitPackAutoShowTime", DateTime.Now.ToString());
                            AutoShowUnitPack();
                        }
                    }

                }
                else
                {
                    // The player already owns this unit at capacity 1, so the next name is tried;
                    // the recursion is bounded by count.
                    unitRetryOffset++;
                    UnitPush();
                    unitRetryOffset--;
                }
            }
        }
        else
        {
            count++;
            PlayerPrefs.SetString("FirstPlayTime", DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// Counts down from LastUnitStartTime over unitShowTimeInSeconds. An expired offer hides its
    /// UI, clears currentUnitName, reloads models and returns an empty string.
    /// </summary>
    public string GetTimeLeft()
    {
        if (string.IsNullOrEmpty(currentUnitName)) return string.Empty;

        if (!PlayerPrefs.HasKey("LastUnitStartTime")) return string.Empty;

        DateTime startTime = DateTime.Now;
        string lastStartTimeString = PlayerPrefs.GetString("LastUnitStartTime");
        if (!TryParseTime(lastStartTimeString, out startTime))
        {
            return string.Empty;
        }
        TimeSpan total = TimeSpan.FromSeconds(unitShowTimeInSeconds);
        TimeSpan startTimespan = DateTime.Now - startTime;
        TimeSpan left = total - startTimespan;

        if (left.TotalSeconds <= 0)
        {
            Messenger<string>.Broadcast("HideItemInfoUI", CurrentUnitNameWithContry);
            currentUnitName = string.Empty;
            ModelCamera.Instance.LoadModels();
            return string.Empty;
        }

        int days = left.Days;
        int hours = left.Hours;
        int minutes = left.Minutes;
        int seconds = left.Seconds;

        string leftTimeString = string.Empty;
        // Whole days round up, so 2 days 5 hours left shows "3 Days"; anything under a day shows
        // zero-padded time such as "05:03:09".
        if (days > 0)
        {
            days++;
            leftTimeString = days + " " + LanguageManager.Inst.GetText("Days");
        }
        else
        {
            leftTimeString = string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", seconds);
        }
        return leftTimeString;

    }

    public void AutoShowUnitPack()
    {
        if (someOneAlreadyAutoShow) return;
        someOneAlreadyAutoShow = true;

        // Requires currentUnitName to have an entry in unitInfos, and that entry's gold value must
        // parse as an int.
        string unitName = DataUtil.GetCountryHeadCode(Player.Instance.Country) + unitInfos[currentUnitName]["Unit"];
        OutUIMgr.Instance.HideAll();
        OutUIMgr.Instance.GotoItemInfo(unitName, int.Parse(unitInfos[currentUnitName]["gold"].ToString()), -1, true);
    }

    public void AutoShowBundlePack()
    {
        if (someOneAlreadyAutoShow) return;
        someOneAlreadyAutoShow = true;

        // Reads Unit, gold, silver, price and scale from the current bundle's info; every field
        // must be present, and the parsed ones must be numeric.
        string unitName = productInfos[currentProductName]["Unit"].ToString();
        int gold = int.Parse(productInfos[currentProductName]["gold"].ToString());
        int silver = int.Parse(productInfos[currentProductName]["silver"].ToString());
        float price = float.Parse(productInfos[currentProductName]["price"].ToString());
        string scale = productInfos[currentProductName]["scale"].ToString();
        OutUIMgr.Instance.HideAll();
        OutUIMgr.Instance.ShowBundlePackUI(unitName, gold, silver, price, scale);
    }

    /// <summary>
    /// True means the offer is still worth showing, because the player lacks the unit or its
    /// capacity is not 1. Bundle info names the unit without a country prefix.
    /// </summary>
    bool BundlePack(IAPProductName pack)
    {
        string unitName = productInfos[pack]["Unit"].ToString();
        if (!Player.Instance.ArmyData.ContainsKey(unitName)) return true;
        if (Player.Instance.UnitCapacity(unitName) != 1) return true;
        return false;
    }

    /// <summary>
    /// Unlike BundlePack, this adds the player's country prefix to the unit name before the
    /// ownership check.
    /// </summary>
    bool UnitPack(string unitName)
    {
        string tmpUnitName = unitInfos[unitName]["Unit"].ToString();
        tmpUnitName = DataUtil.GetCountryHeadCode(Player.Instance.Country) + tmpUnitName;
        if (!Player.Instance.ArmyData.ContainsKey(tmpUnitName)) return true;
        if (Player.Instance.UnitCapacity(tmpUnitName) != 1) return true;
        return false;
    }
    /// <summary>
    /// DateTime.TryParse uses the current culture, which matches the format of the
    /// DateTime.Now.ToString() strings used to store these times.
    /// </summary>
    bool TryParseTime(string _timeStr, out DateTime _time)
    {
        bool success = DateTime.TryParse(_timeStr, out _time);
        return success;
    }
    #endregion
}
