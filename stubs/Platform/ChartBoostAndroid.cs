// Stand-in for the ChartBoost ads plug-in: calls are only recorded, no ad is ever cached or shown.
using System.Collections.Generic;

public class ChartBoostAndroid {
	// Each call as "name(args)", in order, for tests to look at.
	public static readonly List<string> Calls = new List<string>();

	public static void init(string appId, string appSignature) { Calls.Add("init(" + appId + ", " + appSignature + ")"); }

	public static void onStart() { Calls.Add("onStart()"); }

	public static void cacheInterstitial(string location) { Calls.Add("cacheInterstitial(" + location + ")"); }

	public static bool hasCachedInterstitial(string location) {
		Calls.Add("hasCachedInterstitial(" + location + ")");
		return false;
	}

	public static void showInterstitial(string location) { Calls.Add("showInterstitial(" + location + ")"); }
}
