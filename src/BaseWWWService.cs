using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 基于KVP格式HTTP请求。 HTTP Form
 */
public abstract class BaseWWWService : MonoBehaviour
{

    /// <summary>
    /// Seconds a request may run before it counts as timed out.
    /// </summary>
    public static readonly float MAX_WAIT_TIME = 20f;

    protected abstract void OnHTTPResponseSuccess(string successData);
    protected abstract void OnHTTPResponseError(string errorData, int requestId);
    protected abstract void OnHTTPResponseTimeout(int requestId);


    public void POST(string url, Dictionary<string, string> post, bool isBackground, int requestId)
    {
        StartCoroutine(WaitForRequest(url, post, isBackground, requestId));

    }

    /// <summary>
    /// Unless isBackground, blocks UI input and shows a spinner for the whole request; every path below must clear both
    /// again.
    /// </summary>
    protected IEnumerator WaitForRequest(string url, Dictionary<string, string> post, bool isBackground, int requestId)
    {
        if (!isBackground && UIManager.Exists())
        {
            UIManager.instance.blockInput = true;
        }
        if (!isBackground) Util.ShowActivityIndicator();
        // show the waiting spinning UI
        WWWForm form = new WWWForm();

        if (post == null)
        {
            // A null form makes WWW send a GET instead of a POST.
            form = null;
        }
        else
        {
            foreach (KeyValuePair<string, string> post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }
        }
        
        WWW www = new WWW(url, form);
        float waitTime = 0f;
        bool isTimeOut = false;
        
        // Wait for request
        while (!www.isDone)
        {
            yield return null;
            waitTime += Time.deltaTime;
            if (waitTime > MAX_WAIT_TIME)
            {
                if (GameController.isDebugMode()){
                    Debug.LogError("HTTP Timeout!");
                }
                isTimeOut = true;
                // The WWW is left running; its late result is ignored because only the timeout
                // callback fires.
                break;
            }
        }
        if (isTimeOut)
        {
            if (OutUIMgr.Exit()) OutUIMgr.Instance.ShowConnectFailedBox();
            // Very important, ui will blocked before
            if (!isBackground && UIManager.Exists()) UIManager.instance.blockInput = false;
            if (!isBackground) Handheld.StopActivityIndicator();
            OnHTTPResponseTimeout(requestId);
        }
        else
        {
            // Unblock the input, maybe  should not do this here in case of overlap with other web requests
            if (!isBackground && UIManager.Exists()) UIManager.instance.blockInput = false;
            if (!isBackground) Handheld.StopActivityIndicator();
            // Print Error
            if (www.error != null)
            {
                if (GameController.isDebugMode())
                {
                    Debug.LogError("HTTP Error: " + www.error);
                }

                // Show Dialog Error
                if (OutUIMgr.Exit()) OutUIMgr.Instance.ShowConnectFailedBox();

                OnHTTPResponseError(www.error, requestId);
            }
            // Response Success!
            else
            {
                // The raw body is handed on; decoding and error checks are up to the subclass.
                OnHTTPResponseSuccess(www.text);
            }
        }
    }
}
