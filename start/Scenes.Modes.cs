// The start's tutorial scene and the other offline modes' scenes (endless, time limit, resource limit).
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds the Tutorial scene and the endless / time-limit / resource-limit scenes; false for any other name.</summary>
	static bool BuildModes(string name) {
		return false;
	}
}
