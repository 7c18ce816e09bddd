// The start's battle scenes: Loading, the mission scenes, and the prepare-battle panel of the main menu.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds a scene that the other scene files don't: Loading and the mission scenes. False when there is none by that name.</summary>
	static bool BuildOther(string name) {
		if (BuildModes(name) || BuildOnline(name)) {
			return true;
		}
		if (name == LoadingUtil.LOADING_SCENE) {
			Make<Loading>("Loading");
			return true;
		}
		if (MissionScene(name)) {
			BattleCommon(800);
			return true;
		}
		return false;
	}

	/// <summary>The scenes that MissionManager.MissionMappingLevel names for the normal missions and their variants.</summary>
	static bool MissionScene(string name) {
		return MissionManager.Instance.GetMissionRecord(name) != null && MissionManager.GetMissionType(name) == MissionType.Normal
			|| name == "endless" || name == "resouceLimit" || name == "timeLimit";
	}

	/// <summary>
	/// The root objects every battle scene holds: the two born points half a field apart, the cameras with the in-game
	/// camera control and the UI manager, the game panel and build bar, the two-finger swipe recogniser, the enemy
	/// commander with its clock, and the managers found by name or type. The tutorial and online scenes call it too.
	/// </summary>
	public static void BattleCommon(float halfWidth) {
		Make<BornPoint>("BornPoint_left", null, false, b => {
			b.battleSite = BattleSite.Left;
			b.transform.position = new Vector3(-halfWidth, 0, 0);
		});
		Make<BornPoint>("BornPoint_right", null, false, b => {
			b.battleSite = BattleSite.Right;
			b.transform.position = new Vector3(halfWidth, 0, 0);
		});
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.SetActive(false);
		// The battle camera shows the field's height, one screen pixel a world unit, as the scripts work in screen pixels.
		cam.AddComponent<Camera>().orthographicSize = Screen.height / 2;
		cam.AddComponent<AudioSource>();
		EngineHost.AddComponent<InGameCameraControl>(cam, null);
		cam.SetActive(true);
		Make<RoadManager>("RoadManager");
		Make<SelectManager>("SelectManager", null, s => s.gameCam = cam.GetComponent<Camera>());
		new GameObject("GameButtonSound").AddComponent<AudioSource>();
		new GameObject("BattlefieldSwipeRecognizer").AddComponent<BattlefieldSwipeRecognizer>();
		GameObject ui = new GameObject("UICamera");
		ui.SetActive(false);
		UICamera(ui);
		GameUIMgr uiMgr = EngineHost.AddComponent<GameUIMgr>(ui, g => WireGameFields(g, 0));
		uiMgr.expAddUI.expAddScrollItemRef = (GameObject)Resources.Load("Prefab/UI/InGame/ExpAddScrollItem");
		// The result screen's three sub-mission rows (a mission has up to three subtasks, one star each).
		uiMgr.gameEndUI.subMissions = Enumerable.Range(0, 3)
			.Select(i => Make<SubMissionResult>("subMission" + i, uiMgr.gameEndUI.transform)).ToArray();
		Park(ui.transform, uiMgr.DisappearPosition);
		// The result screen's rating panel waits beside it off screen, where its own dismissal parks it, until
		// GameEndUI.TryAskComment brings it in.
		uiMgr.gameEndUI.commentUI.transform.position = new Vector3(1000, 2000, 0);
		ui.SetActive(true);
		GamePanelUI panel = Make<GamePanelUI>("GamePanelUI", ui.transform);
		Bind(panel, "btn_pause", "OnTapPause");
		Bind(panel, "btn_speedUp", "OnTapSpeedUp");
		// The build bar lies behind the battle panels' masks.
		Make<BuildBarControl>("BuildBarControl", ui.transform, b => {
			b.sourceItemObj = (GameObject)Resources.Load("Prefab/UI/InGame/BuildItem");
			b.transform.localPosition = BehindMasks;
		});
		new GameObject("BattleLog").AddComponent<BattleLog>();
		GameObject opp = new GameObject("OppositeCommander");
		opp.SetActive(false);
		opp.AddComponent<FightTimeKeeper>();
		opp.AddComponent<OppositeCommander2D>();
		opp.SetActive(true);
	}

	/// <summary>The main menu's mission map and prepare-battle objects.</summary>
	static void MainNewPrepare(OutUIMgr o) {
		PrepareBattleUI p = o.prepareBattleUI;
		// The slide area's icon template: a unit icon whose button taps its PrepareItem; the background is a sprite.
		PrepareBattleSlideArea slide = p.slideArea;
		// A scene's serialized string is empty, never null.
		PrepareItem icon = Make<PrepareItem>("sourceIcon", slide.transform, i => i.unitCode = "");
		UIButton iconButton = icon.gameObject.AddComponent<UIButton>();
		iconButton.scriptWithMethodToInvoke = icon;
		iconButton.methodToInvoke = "OnTap";
		slide.sourceIcon = icon.gameObject;
		slide.bgSpr.AddComponent<PackedSprite>();
		// The equipped bar's slot template.
		p.equipedArea.sourceItem = Make<EquipedItem>("sourceItem", p.equipedArea.transform).gameObject;
	}

	/// <summary>A button under the target whose tap sends it the method, as the inspector binds it.</summary>
	static void Bind(MonoBehaviour target, string name, string method) {
		GameObject go = new GameObject(name);
		go.transform.parent = target.transform;
		UIButton b2 = go.AddComponent<UIButton>();
		b2.scriptWithMethodToInvoke = target;
		b2.methodToInvoke = method;
	}
}

/// <summary>The start's view of a battle: prints the game's own unit and fight events as log lines.</summary>
public class BattleLog : MonoBehaviour {
	void Awake() {
		UnitManager2D.UnitStartedEndEvent += OnStarted;
		UnitManager2D.UnitDestroyEvent += OnDestroyed;
		Messenger.AddListener("GameStartEvent", OnGameStart);
		Messenger.AddListener("GameEndEvent", OnGameEnd);
		Messenger.AddListener("GameSpeedChange", OnSpeed);
		Messenger<string, Vector3>.AddListener("PlayerCreateSupport", OnSupport);
	}

	void OnDestroy() {
		UnitManager2D.UnitStartedEndEvent -= OnStarted;
		UnitManager2D.UnitDestroyEvent -= OnDestroyed;
		Messenger.RemoveListener("GameStartEvent", OnGameStart);
		Messenger.RemoveListener("GameEndEvent", OnGameEnd);
		Messenger.RemoveListener("GameSpeedChange", OnSpeed);
		Messenger<string, Vector3>.RemoveListener("PlayerCreateSupport", OnSupport);
	}

	static string Side(BasicUnit u) { return u.IsA ? "player" : "enemy"; }

	void OnStarted(BasicUnit u) {
		Debug.Log(string.Format("Battle {0:0.0}s: {1} {2} enters at x={3:0}", Time.timeSinceLevelLoad, Side(u), u.UnitCode, u.transform.position.x));
	}

	void OnDestroyed(BasicUnit u) {
		Debug.Log(string.Format("Battle {0:0.0}s: {1} {2} destroyed at x={3:0}", Time.timeSinceLevelLoad, Side(u), u.UnitCode, u.transform.position.x));
	}

	void OnGameStart() {
		Debug.Log(string.Format("Battle: the fight starts, build coin {0}", PlayerCommander2D.Instance.BuildCoin));
	}

	void OnSpeed() {
		Debug.Log(string.Format("Battle {0:0.0}s: game speed x{1}", Time.timeSinceLevelLoad, Time.timeScale));
	}

	void OnSupport(string code, Vector3 target) {
		Debug.Log(string.Format("Battle {0:0.0}s: player calls {1} at x={2:0} y={3:0}", Time.timeSinceLevelLoad, code, target.x, target.y));
	}

	void OnGameEnd() {
		StartCoroutine(Result());
	}

	// The result text is set right after the end event.
	System.Collections.IEnumerator Result() {
		yield return null;
		Debug.Log(string.Format("Battle {0:0.0}s: the fight ends: {1}", Time.timeSinceLevelLoad, FightingManager.Inst.GameEndText));
	}
}
