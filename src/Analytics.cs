/*
 * Sends game events to an analytics tracker as category, action, label and value events. Awake
 * stores the component in the static _inst and sets platform. Start initializes the tracker with
 * trackId, subscribes to receipt-validation success messages, schedules a launch event three
 * seconds later and hooks the Unity log callback so exceptions are reported. OnDestroy removes the
 * subscription and the log hook. The public SendEvent_* helpers all pass through SendEvent and use
 * either an "IAP_" plus platform category or the "ACTION" category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static Analytics _inst;
    string trackId = "YOUR_TRACKING_ID";
    string platform = string.Empty;

    void Awake()
    {
        _inst = this;
        // Set in Awake so the value exists before Start's listener or any public helper builds an
        // "IAP_" category, which then reads "IAP_ANDROID".
        platform = "ANDROID";
    }

    // Use this for initialization
    void Start()
    {
        //初始化 Easy Google Analytics 插件
        EasyAnalytics.Instance.trackerWithTrackingId(trackId);
        Messenger<string>.AddListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
        // The launch event goes through a coroutine, so it is sent three seconds after Start
        // rather than in the same frame.
        StartCoroutine(SendEvent_Launch(3f));

        // OnDestroy passes null to this same call, so the exception hook lasts only as long as
        // this component.
        Application.RegisterLogCallback(HandleLog);
    }

    void HandleLog(string logString, string stackTrace, LogType logType)
    {
        // Only LogType.Exception entries are forwarded; plain logs, warnings and errors are
        // ignored.
        if (logType == LogType.Exception)
        {
            // Keeps only the text before the first colon, so "NullReferenceException: Object
            // reference not set" becomes "NullReferenceException".
            if (logString.Contains(":"))
            {
                logString = logString.Substring(0, logString.IndexOf(":"));
            }
            string description = logString + "@" + stackTrace;
            // The combined "message@stack" text is cut to its first 99 characters, so most of a
            // long stack trace is dropped.
            if (description.Length > 99)
            {
                description = description.Substring(0, 99);
            }

            EasyAnalytics.Instance.sendException(description, true);
        }
    }

    void OnDestroy()
    {
        Messenger<string>.RemoveListener("ValidationReceiptSuccess", OnValidationReceiptSuccess);
        Application.RegisterLogCallback(null);
    }

    /// <summary>
    /// 发送事件到Google Analytics服务器
    /// </summary>
    /// <param name="category">事件类别（比如你希望将按钮的点击分为一个类别）</param>
    /// <param name="action">事件动作（比如点击即谓之“点击”）</param>
    /// <param name="buttonName">标签，比如你点击的按钮名称或途径</param>
    /// <param name="aValue">事件数值</param>
    void SendEvent(string category, string action, string buttonName, long aValue)
    {
        EasyAnalytics.Instance.sendEventWith(category, action, buttonName, aValue);
    }

    void SendPlayerEvent(string eventType, string eventName)
    {
        // The label joins the user id and country with an underscore, so user id 42 with country X
        // gives "42_X", and the value is fixed at 1.
        SendEvent(eventType, eventName, Player.Instance.UserId + "_" + Player.Instance.Country.ToString(), 1);
    }

    void OnValidationReceiptSuccess(string productId)
    {
        // Raised by the "ValidationReceiptSuccess" message; the purchased product id becomes the
        // label.
        SendEvent("IAP_" + platform, "Success_Buy", productId, 0);
    }

    public IEnumerator SendEvent_Launch(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The action is the literal "Android" and the label is the device model.
        SendEvent("Launch", "Android", SystemInfo.deviceModel, 0);
    }

    public void SendEvent_OpenStagePushPage()
    {
        SendEvent("IAP_" + platform, "OpenPage_BuyStagePush", SystemInfo.deviceModel, 0);
    }

    public void SendEvent_IntentBuyStagePush()
    {
        SendEvent("IAP_" + platform, "Intent_BuyStagePush", SystemInfo.deviceModel, 0);
    }

    public void SendEvent_OpenCrystalPushPage()
    {
        SendEvent("IAP_" + platform, "OpenPage_BuyCrystalPush", SystemInfo.deviceModel, 0);
    }

    public void SendEvent_BuyGoldBtn(ExchangePack packName)
    {
        SendEvent("IAP_" + platform, "Intent_BuyGold", packName.ToString(), 0);
    }

    public void SendEvent_BuyCrystalBtn(IAPProductName productName)
    {
        SendEvent("IAP_" + platform, "Intent_BuyCrystal", productName.ToString(), 0);
    }

    public void SendEvent_StartGame(string gameType)
    {
        SendEvent("ACTION", "GameType", gameType, 0);
    }

    public void SendEvent_LastCompleteMission(string mission)
    {
        // The mission is prefixed for the label, so mission "5" is sent as "Mission_5".
        SendEvent("ACTION", "LastCompleteMission", "Mission_" + mission, 0);
    }

    public void SetCustomDimension_Country(string Country)
    {
    }

    public void SetCustomDimension_SwitchCountry(string str)
    {
    }

    public void SetCustomDimension_GameMode(string str)
    {
    }

    public void SetCustomDimension_MaxLevelEquip(string str)
    {
    }

    public void SetCustomDimension_Level(int level)
    {
    }

    public void SetCustomDimension_EndlessWave(int wave)
    {
    }

    public void SetCustomDimension_VSPount(int point)
    {
    }

    public void SendTransaction(string transactionId, long orderTotal, string productSKU, string productName, long productPrice, string productCategory)
    {
    }
}
