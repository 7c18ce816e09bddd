using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FogWWWTest : MonoBehaviour {
    void Start() {
        TestGetProfile();
    }
    void TestGetProfile() {
        Debug.LogError("Fundjfnjkdfgjkldfnklhbnfgklhnklg");
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("country", "2");
        // Runs once from Start; both callbacks only log what comes back.
        GameController.WWW.SyncData("profile:getOrCreateUserData", args, OnSuccess, OnError, null, false);
    }
    void OnSuccess(object result) {
        // Assumes a successful result is a Hashtable; any other type throws here.
        Hashtable rs = (Hashtable)result;
        Debug.LogError(MiniJsonExtensions.toJson(rs));
    }
    void OnError(object result) {
        Debug.Log(result);
    }
}
