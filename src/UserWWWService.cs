/*
 * Sends JSON-RPC 2.0 calls as encrypted HTTP form posts and routes each reply to the callbacks of
 * its request. Each call registers a WWWRequest under a random ticket, which serves as both the
 * JSON-RPC id and the requestId passed to POST. The envelope is encrypted with PassportEncrypt and
 * posted as the Data field. Successful replies are decrypted and matched by the id inside the
 * body; HTTP errors and timeouts are matched by the requestId carried through the coroutine. A
 * ticket is removed once its reply is dispatched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/*
 * 基于KVP格式HTTP请求。 HTTP Form
 */
public class UserWWWService : BaseWWWService
{
    /// <summary>
    /// Pending requests keyed by ticket. Each entry lives from AddRequestTicket until its reply,
    /// error or timeout is handled.
    /// </summary>
    private Dictionary<int, WWWRequest> requestTicketDict = new Dictionary<int, WWWRequest>();
    
    public void CheckVersion(Action<System.Object> OnCheckSuccess, Action<System.Object> OnCheckError, Action OnTimeOut)
    {

        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        paramDict.Add("Version", GameController.Instance.Config.current_game_build_version);
		paramDict.Add("platform", GameController.Instance.Config.platform.ToString());
        WWWRequest wwwRequest = new WWWRequest(OnCheckSuccess, OnCheckError, null, OnTimeOut);
        int requestId = AddRequestTicket(wwwRequest);

        Dictionary<string, string> dataDict = new Dictionary<string, string>();
        dataDict.Add("jsonrpc", "2.0");
        dataDict.Add("method", "Profile:getVersion");
        dataDict.Add("params", MiniJsonExtensions.toJson(paramDict));
        dataDict.Add("id", requestId.ToString());

        Dictionary<string, string> post = new Dictionary<string, string>();
        if (GameController.isDebugMode())
        {
            Debug.Log("Post Param: " + MiniJsonExtensions.toJson(dataDict));
        }
        post.Add("Data", Util.PassportEncrypt(MiniJsonExtensions.toJson(dataDict), GameController.Instance.Key.profileKey));
        // POST starts the coroutine, which builds the WWWForm and the WWW before its first yield.
        // Clearing post and the other dictionaries below therefore does not affect the request
        // already under way.
        POST(GameController.AppConfig.url_version, post, false, requestId);

        paramDict.Clear();
        paramDict = null;

        dataDict.Clear();
        dataDict = null;

        post.Clear();
        post = null;
    }


    /// <summary>
    /// The caller's paramDict is changed and then cleared. Dictionary.Add throws on a duplicate
    /// key, so it must not already hold userId, passwd, deviceId or lastUpdate. country is added
    /// only when absent.
    /// </summary>
    public void SyncData(string method, Dictionary<string, string> paramDict, Action<System.Object> OnSyncInfoSuccess, Action<System.Object> OnSyncInfoError, Action OnSyncInfoTimeout, bool isBackground = false)
    {
        if (paramDict == null)
        {
            paramDict = new Dictionary<string, string>();
        }

        if (!paramDict.ContainsKey("country")) paramDict.Add("country", Player.Instance.CountryID);
        
        paramDict.Add("userId", Player.Instance.UserId);
        paramDict.Add("passwd", "123456");
        paramDict.Add("deviceId", Player.Instance.DeviceID);

        // Local time, formatted as year-month-day followed by 24-hour hours, minutes and seconds.
        paramDict.Add("lastUpdate", String.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));

        WWWRequest wwwRequest = new WWWRequest(OnSyncInfoSuccess, OnSyncInfoError, null, OnSyncInfoTimeout);
        int requestId = AddRequestTicket(wwwRequest);
        
        Dictionary<string, string> dataDict = new Dictionary<string, string>();
        dataDict.Add("jsonrpc", "2.0");
        dataDict.Add("method", method);
        dataDict.Add("params", MiniJsonExtensions.toJson(paramDict));
        dataDict.Add("id", requestId.ToString());

        Dictionary<string, string> post = new Dictionary<string, string>();
        // The Token field is posted only once a token exists.
        if (GameController.Instance.Token != null)
        {
            post.Add("Token", GameController.Instance.Token);
        }
        if (GameController.isDebugMode())
        {
            Debug.Log("Post Param: " + MiniJsonExtensions.toJson(dataDict));
        }
        post.Add("Data", Util.PassportEncrypt(MiniJsonExtensions.toJson(dataDict), GameController.Instance.Key.profileKey));
        POST(GameController.AppConfig.gate_url, post, isBackground, requestId);

        paramDict.Clear();
        paramDict = null;

        dataDict.Clear();
        dataDict = null;

        post.Clear();
        post = null;
    }

    protected override void OnHTTPResponseSuccess(string successData)
    {
        string msg = Util.PassportDecrypt(successData, GameController.KEY.profileKey);
        Hashtable resultTable = MiniJsonExtensions.hashtableFromJson(msg);
        

        if (resultTable == null) 
        {
            Debug.LogError("Decrypt Error");
            return; 
        }
        if (GameController.isDebugMode())
        {
            Debug.Log("HTTP Success!: " + msg);
        }

        if (!resultTable.Contains("id"))
        {
            Debug.LogError("return json data error: no response Id !");
            return;
        }
        // The body's id must parse as an int and match a pending ticket, or the reply is dropped.
        int requestId = int.Parse(resultTable["id"].ToString());

        if (!requestTicketDict.ContainsKey(requestId))
        {
            Debug.LogError("return json data error: response Id not match!");
            return;
        }
        
        
        WWWRequest thisRequest = requestTicketDict[requestId];
        
        if (resultTable["result"] != null)
        {
            if (thisRequest.JsonSuccessAction != null)
            {

                thisRequest.JsonSuccessAction(resultTable["result"]);
            }
        }
        else if (resultTable["error"] != null)
        {
            // For code -32014, an info box shows the localized code and message with a Reload
            // button. Neither JsonErrorAction nor the default handler runs in that case.
            if (((Hashtable)resultTable["error"])["code"].ToString()=="-32014")
            {
                if (OutUIMgr.Exit())
                {
                    Hashtable error = (Hashtable)resultTable["error"];
                    OutUIMgr.Instance.ShowInfoBox(LanguageManager.Inst.GetText(error["code"].ToString()), LanguageManager.Inst.GetText(error["message"].ToString()), LanguageManager.Inst.GetText("Reload"), error["code"].ToString());
                }
            }
            
            else if (thisRequest.JsonErrorAction != null)
            {
                thisRequest.JsonErrorAction(resultTable["error"]);
            }
            else
            {
                OnDefaultJsonError(resultTable["error"]);
            }
        }
        else
        {
            Debug.LogError("Invalid Response!");
        }
        // Reached on every branch past the id check, including an invalid response, so the ticket
        // is freed once the reply is dispatched.
        RemoveRequestTicket(requestId);
    }

    /// <summary>
    /// Here JsonErrorAction receives the raw HTTP error string, while the success path passes it
    /// the error Hashtable, so a shared handler must accept both types.
    /// </summary>
    protected override void OnHTTPResponseError(string errorData, int requestId)
    {
        if (requestTicketDict.ContainsKey(requestId))
        {
            WWWRequest thisRequest = requestTicketDict[requestId];
            if (thisRequest.JsonErrorAction == null)
            {
                DefaultHTTPError(errorData);
            }
            else
            { 
                thisRequest.JsonErrorAction(errorData);
            }
            RemoveRequestTicket(requestId);
        }
    }
    /// <summary>
    /// A ticket that was already removed is ignored. Otherwise HttpTimeoutAction, or DefaultTimeout
    /// when it is absent, runs before the ticket is removed.
    /// </summary>
    protected override void OnHTTPResponseTimeout(int requestId)
    {
        if (requestTicketDict.ContainsKey(requestId))
        {
            WWWRequest thisRequest = requestTicketDict[requestId];
                
            if (thisRequest.HttpTimeoutAction == null)
            {
                DefaultTimeout();
            }
            else
            {
                thisRequest.HttpTimeoutAction();
            }

            RemoveRequestTicket(requestId);
        }
    }
    ////////Default method
    private void OnDefaultJsonError(System.Object errorData)
    {
        if (GameController.isDebugMode())
        {
            Debug.LogError("JSON Response Error: " + ((Hashtable)errorData)["code"] + " - " + ((Hashtable)errorData)["message"]);
        }
    }


    private void DefaultTimeout()
    {
        if (GameController.isDebugMode()){
            Debug.LogError("Request Timeout");
        }
    }
    private void DefaultHTTPError(string error)
    {
        if (GameController.isDebugMode()){
            Debug.LogError("Request Http Error : "+error);    
        }
        
    }

    /// <summary>
    /// Draws tickets from 1 to 9999, since Random.Range excludes its int maximum, until one is
    /// free; -1 only marks "none found yet". For example, drawing 42 while 42 is pending simply
    /// draws again.
    /// </summary>
    private int AddRequestTicket(WWWRequest request){
        int ticket=-1;
        while (ticket == -1)
        {
            int tmp = UnityEngine.Random.Range(1, 10000);
            if (!requestTicketDict.ContainsKey(tmp))
            {
                ticket = tmp;
                requestTicketDict.Add(ticket, request);
            }
        }
        return ticket;
    }

    private void RemoveRequestTicket(int requestId){
        requestTicketDict.Remove(requestId);
    }
}
