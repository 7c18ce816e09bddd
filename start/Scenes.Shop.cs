// The start's shop, offer and ad objects of the main menu scene.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>The main menu's offer (Push), ad and shop objects.</summary>
	static void MainNewShop(OutUIMgr o) {
	}
}
