// Stand-in for the ChartBoost ads plug-in: calls are recorded; an interstitial cached for a location is ready at once
// and showing it (printed) uses it up.
using System.Collections.Generic;
using UnityEngine;

public class ChartBoostAndroid {
	// Each call as "name(args)", in order, for tests to look at.
	public static readonly List<string> Calls = new List<string>();
	// Locations with an interstitial cached and not yet shown.
	static readonly HashSet<string> cached = new HashSet<string>();

	// A started plug-in has nothing cached yet.
	public static void init(string appId, string appSignature) {
		Calls.Add("init(" + appId + ", " + appSignature + ")");
		cached.Clear();
	}

	public static void onStart() { Calls.Add("onStart()"); }

	public static void cacheInterstitial(string location) {
		Calls.Add("cacheInterstitial(" + location + ")");
		cached.Add(location);
	}

	public static bool hasCachedInterstitial(string location) {
		Calls.Add("hasCachedInterstitial(" + location + ")");
		return cached.Contains(location);
	}

	public static void showInterstitial(string location) {
		Calls.Add("showInterstitial(" + location + ")");
		if (cached.Remove(location)) Debug.Log("ChartBoost: interstitial shown");
	}
}
