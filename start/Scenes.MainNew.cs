// The start's Main_New scene: the main menu's root objects as the scene holds them.
// Buttons that the scene's inspector binds (the scripts never bind them in code) are children named after what
// they do, e.g. "upgradeUI/btn_play", "upgradeUI/btn_info", "cmUI/btn_mission", "UnitLockArea/btn_purchase".
using System;
using UnityEngine;

public static partial class Scenes {
	static void MainNew() {
		UICamera(new GameObject("UICamera"));
		MainNewOffers();
		// The unit carousel is a camera of its own, in screen pixels as world units (its tap and drag bands are in pixels).
		GameObject models = new GameObject("ModelCamera");
		models.SetActive(false);
		models.AddComponent<Camera>().orthographicSize = Screen.height / 2;
		EngineHost.AddComponent<ModelCamera>(models, null);
		models.SetActive(true);
		OutUIMgr mgr = Make<OutUIMgr>("OutUIMgr", null, false, o => {
			o.banner = Make<MainBanner>("banner", o.transform);
			o.upgradeUI = Make<UpgradeUI>("upgradeUI", o.transform, MainScreen);
			o.cmUI = Make<ChooseModelUI>("cmUI", o.transform, c => {
				Button(c.transform, "btn_mission", c, "OnTapMission");
				Button(c.transform, "btn_photon", c, "OnTapPhoton");
				Button(c.transform, "btn_close", c, "OnTapClose");
				c.btn_GameCenter = Button(c.transform, "btn_GameCenter", c, "OnTapGameCenter");
			});
			// The unit info panel sits in the scene under this name: ModelCamera.ShowUnit finds it by it.
			o.itemInfoUI = Make<ItemInfoUI>("ItemInfoUI", o.transform, i => {
				i.buyBtn = Button(i.transform, "buyBtn", i, "OnTapPurchase").gameObject;
				Button(i.transform, "btn_back", i, "OnTapBack");
			});
			o.joinRoomPanel = Make<JoinRoomPanel>("joinRoomPanel", o.transform);
			o.prepareBattleUI = Make<PrepareBattleUI>("prepareBattleUI", o.transform);
			o.shopUI = Make<ShopUI>("shopUI", o.transform, s => {
				// The shop's silver tab: one exchange item per gold-to-silver pack (tap e.g. "SilverPack1/btn_exchange").
				Transform list = ((Component)Get(s, "scrollList")).transform;
				foreach (ExchangePack p in new[] { ExchangePack.SilverPack1, ExchangePack.SilverPack2, ExchangePack.SilverPack3 })
					Make<Exchange_Item>(p.ToString(), list, e => e.product = p);
			});
		});
		MainNewPrepare(mgr);
		MainNewShop(mgr);
		Make<ChangeGuestName>("ChangeGuestName");
		// The interstitial ad after OutUIMgr and ChangeGuestName: its Start checks the flag theirs set when they show a
		// first visit's panels.
		Make<AD>("AD");
		Make<AndroidBack>("AndroidBack");
		new GameObject("ButtonSound").AddComponent<AudioSource>();
		MainNewGuide(mgr);
		MainNewOnline(mgr);
		Park(mgr.transform, mgr.DisappearPosition);
	}

	/// <summary>
	/// The main screen under UpgradeUI: its buttons, the unit lock area, the four technology buttons and the unit stats
	/// panel, placed behind the menu panels' masks once its children are made (they move with it).
	/// </summary>
	static void MainScreen(UpgradeUI u) {
		Button(u.transform, "btn_play", u, "OnChooseModel");
		Button(u.transform, "btn_info", u, "OnTapInfo");
		Button(u.transform, "btn_soldier", u, "OnButton_ShowSoldier");
		Button(u.transform, "btn_tank", u, "OnButton_ShowTank");
		Button(u.transform, "btn_super", u, "OnButton_ShowSuper");
		Make<UnitLockArea>("UnitLockArea", u.transform, a => {
			Button(a.transform, "btn_purchase", a, "OnPurchaseTap");
			// "Buy early": the button of a unit whose level is not reached yet.
			Button(a.early.transform, "btn_early", a, "OnPurchaseTap");
		});
		for (int i = 1; i <= 4; i++) {
			int id = i;
			Make<TechButton>("tech" + id, u.transform, t => {
				t.id = id;
				Stars(t.levelProgress, 3);
			});
		}
		// The focused unit's stats panel: its name (sized by the text's own UpdateSpriteTextSize) and rank, and one
		// slot per shown stat (a unit shows up to six): value, icon, and bars with and without technology.
		Make<ArmyInfoUI>("ArmyInfoUI", u.transform, false, a => {
			a.modelCamera = ModelCamera.Instance;
			a.updateSize = a.armyNameText.gameObject.AddComponent<UpdateSpriteTextSize>();
			a.txt_attrValue = Slots<SpriteText>(a.transform, "txt_attrValue", 6);
			a.ps_attrIcon = Slots<PackedSprite>(a.transform, "ps_attrIcon", 6);
			a.proBar_withTech = Slots<UIProgressBar>(a.transform, "proBar_withTech", 6);
			a.proBar_noTech = Slots<UIProgressBar>(a.transform, "proBar_noTech", 6);
		});
		u.transform.localPosition = BehindMasks;
	}

	/// <summary>A row of child objects NAME0, NAME1, ... each carrying T.</summary>
	static T[] Slots<T>(Transform parent, string name, int count) where T : Component {
		T[] slots = new T[count];
		for (int i = 0; i < count; i++) {
			slots[i] = new GameObject(name + i).AddComponent<T>();
			slots[i].transform.parent = parent;
		}
		return slots;
	}

	/// <summary>A technology's level stars: empty and full sprites, one pair per level.</summary>
	static void Stars(TechLevelProgress p, int count) {
		p.ps_empty = Slots<PackedSprite>(p.transform, "empty", count);
		p.ps_full = Slots<PackedSprite>(p.transform, "full", count);
	}

	/// <summary>A button as the inspector binds it: a tap sends the method to the script.</summary>
	static UIButton Button(Transform parent, string name, MonoBehaviour script, string method) {
		Transform found = parent.Find(name);
		GameObject go = found != null ? found.gameObject : new GameObject(name);
		go.transform.parent = parent;
		UIButton b = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		b.scriptWithMethodToInvoke = script;
		b.methodToInvoke = method;
		return b;
	}
}
