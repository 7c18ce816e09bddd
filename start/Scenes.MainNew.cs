// The start's Main_New scene: the main menu's root objects as the scene holds them.
using System;
using UnityEngine;

public static partial class Scenes {
	static void MainNew() {
		Make<OutUIMgr>("OutUIMgr", null, false, o => {
			o.banner = Make<MainBanner>("banner", o.transform);
			o.upgradeUI = Make<UpgradeUI>("upgradeUI", o.transform);
			o.cmUI = Make<ChooseModelUI>("cmUI", o.transform);
			o.joinRoomPanel = Make<JoinRoomPanel>("joinRoomPanel", o.transform);
			o.prepareBattleUI = Make<PrepareBattleUI>("prepareBattleUI", o.transform);
			o.shopUI = Make<ShopUI>("shopUI", o.transform);
		});
		Make<ModelCamera>("ModelCamera");
		MainNewPrepare(OutUIMgr.Instance);
		MainNewShop(OutUIMgr.Instance);
	}
}
