// The start's battle scenes: Loading, the mission scenes, and the prepare-battle panel of the main menu.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds a scene that the other scene files don't: the mission scenes. False when there is none by that name.</summary>
	static bool BuildOther(string name) {
		return false;
	}

	/// <summary>The main menu's mission map and prepare-battle objects.</summary>
	static void MainNewPrepare(OutUIMgr o) {
	}
}
