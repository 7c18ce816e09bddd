// Stand-in for the EasyAnalytics (Google Analytics) plug-in: calls are only recorded, nothing is sent.
using System.Collections.Generic;

public class EasyAnalytics {
	public static EasyAnalytics Instance { get; } = new EasyAnalytics();

	// Each call as "name(args)", in order, for tests to look at.
	public readonly List<string> Calls = new List<string>();

	public void trackerWithTrackingId(string trackingId) { Calls.Add("trackerWithTrackingId(" + trackingId + ")"); }

	public void sendEventWith(string category, string action, string label, long value) {
		Calls.Add("sendEventWith(" + category + ", " + action + ", " + label + ", " + value + ")");
	}

	public void sendException(string description, bool fatal) { Calls.Add("sendException(" + description + ", " + fatal + ")"); }
}
