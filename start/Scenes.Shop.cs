// The start's shop, offer and ad objects of the main menu scene.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// The main menu's offer object (Push) and its button on the main screen ("btn_push"), made before the scene's
	/// other objects: several of those look Push up in their Awake (a scene's objects all exist before any Awake runs),
	/// and the offer button must be set up before the product list arrives. The button lies as deep as the main screen.
	/// </summary>
	static void MainNewOffers() {
		Make<Push>("Push");
		Make<PushButtonControl>("PushButton", null, b => b.transform.position = BehindMasks);
	}

	/// <summary>
	/// The shop's IAP tab: one item per gold pack in its scroll list (tap e.g. "DiamondPack1/btn_purchase"); and the
	/// offer panel placed in the scene as OutUIMgr.bundlePackUI (ModelCamera.ShowUnit finds it by its name), parked.
	/// </summary>
	static void MainNewShop(OutUIMgr o) {
		Transform list = ((Component)Get(o.shopUI, "scrollList")).transform;
		foreach (IAPProductName p in new[] { IAPProductName.DiamondPack1, IAPProductName.DiamondPack2, IAPProductName.DiamondPack3,
			IAPProductName.DiamondPack4, IAPProductName.DiamondPack5 }) Make<IAP_Item>(p.ToString(), list, i => i.product = p);
		GameObject bundle = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/BundlePackUI"));
		bundle.name = "BundlePackUI";
		bundle.transform.parent = o.transform;
		bundle.transform.position = o.DisappearPosition;
		o.bundlePackUI = bundle.GetComponent<BundlePackUI>();
	}
}
