// The start's online battle scene (NetLevel01).
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds the online battle scene; false for any other name.</summary>
	static bool BuildOnline(string name) {
		return false;
	}
}
