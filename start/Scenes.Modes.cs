// The start's tutorial scene, the other offline modes' scenes (endless, time limit, resource limit) and the menu guide after the tutorial.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes {
	/// <summary>Builds the Tutorial scene and the endless / time-limit / resource-limit scenes; false for any other name.</summary>
	static bool BuildModes(string name) {
		switch (name) {
		case LoadingUtil.TUTORIAL_SCENE:
			Tutorial();
			return true;
		case MissionManager.ENDLESS:
			BattleCommon(800);
			ModesCommon();
			// The line the player's ground units hold while the waves come (WaveControl_Endless looks it up by type).
			Make<AreaLimit>("AreaLimit", null, false, a => a.transform.position = new Vector3(-250, 0, 0));
			return true;
		case "timeLimit":
		case "resouceLimit":
			BattleCommon(800);
			ModesCommon();
			return true;
		}
		return false;
	}

	/// <summary>What the challenge scenes add: the game panel's top-right bar (wave, countdown, cost) and the start's log of them.</summary>
	static void ModesCommon() {
		Transform panel = GameObject.Find("GamePanelUI").transform;
		Make<GamePanelTopRightBar>("GamePanelTopRightBar", panel);
		new GameObject("ModesLog").AddComponent<ModesLog>();
	}

	/// <summary>
	/// The Tutorial scene: a short field with the common battle objects, the trench the soldier is led into, the line
	/// that holds the player's ground units until the assault, three warning arrows, and the TeachingManager that runs
	/// the steps.
	/// </summary>
	static void Tutorial() {
		BattleCommon(800);
		Camera main = GameObject.Find("Main Camera").GetComponent<Camera>();
		Camera ui = GameObject.Find("UICamera").GetComponent<Camera>();
		Defence trench = Make<Defence>("Defence", null, false, d => {
			d.site = BattleSite.Left;
			d.transform.position = new Vector3(-350, 0, 0);
		});
		AreaLimit limit = Make<AreaLimit>("AreaLimit", null, false, a => a.transform.position = new Vector3(-250, 0, 0));
		WarnArrow battleArrow = Make<WarnArrow>("battleArrow", null, false, null);
		WarnArrow uiArrow = Make<WarnArrow>("uiArrow", ui.transform, false, null);
		WarnArrow fingerArrow = Make<WarnArrow>("fingerArrow", ui.transform, false, null);
		Make<TeachingManager>("TeachingManager", null, false, t => {
			Set(t, "areaLimit", limit);
			Set(t, "defence", trench);
			Set(t, "mainCamera", main);
			Set(t, "uiCamera", ui);
			Set(t, "battleArrow", battleArrow);
			Set(t, "uiArrow", uiArrow);
			Set(t, "fingerArrow", fingerArrow);
			// The soldier stops short of the trench, for the player to drag it in; the enemy's riflemen come to the middle
			// of the field.
			Set(t, "playerSoldierPosition", new Vector3(-500, 0, 0));
			Set(t, "enemySoldierPosition", new Vector3(-150, 0, 0));
			Set(t, "mapRightX", 500f);
		});
		new GameObject("ModesLog").AddComponent<ModesLog>();
	}

	/// <summary>
	/// Main_New's menu guide: the mission map held by the scene from the start (each guide step sets the map's drag and
	/// tap), the GuideButtons on what the guide leads to (play, mission, the map itself, mission 1's attack button in
	/// the map, the prepare panel's attack), the GuideManager and the start's log of the guide's pointer.
	/// </summary>
	static void MainNewGuide(OutUIMgr o) {
		MissionUI missions = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/Mission/MissionUI"))).GetComponent<MissionUI>();
		missions.name = "MissionUI";
		missions.gameObject.AddComponent<OutGameButtonSound>();
		missions.transform.parent = o.transform;
		missions.transform.position = o.DisappearPosition;
		o.missionUI = missions;
		MapControl2 map = (MapControl2)Get(missions, "mapControl");
		Guide(o.upgradeUI.transform.Find("btn_play").gameObject, "PlayButton", "MissionButton");
		Guide(o.cmUI.transform.Find("btn_mission").gameObject, "MissionButton", "CityButton");
		// The map's step has no button: it ends when a mission is chosen on the map.
		Guide(map.gameObject, "CityButton", "AttackButton");
		Mission first = map.GetComponentsInChildren<Mission>(true).First(m => m.missionID == "1");
		Guide(first.btn_attack.gameObject, "AttackButton", "BattleButton");
		Guide(o.prepareBattleUI.btn_attack.gameObject, "BattleButton", "");
		// Attacking with nothing equipped leads back to the units: the prepare panel's unit item (each icon a copy of it).
		Guide(o.prepareBattleUI.slideArea.sourceIcon, "EquipButton", "BattleButton");
		Make<GuideManager>("GuideManager", null, g => {
			g.uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
			g.guideMask = LayerMask.GetMask("Guide");
			g.normalmask = ~0;
		});
		new GameObject("GuideLog").AddComponent<GuideLog>();
	}

	/// <summary>A GuideButton on the object: its pointer (a GuideAnim child) runs along the object's short path onto it.</summary>
	static void Guide(GameObject target, string step, string next) {
		iTweenLocalPath path = EngineHost.AddComponent<iTweenLocalPath>(target, p => {
			p.pathName = step;
			p.nodes = new List<Vector3> { new Vector3(0, 60, -1), new Vector3(0, 20, -1) };
		});
		// The pointer is drawn on the Guide layer, which the guide's camera still sees while the others are locked.
		GuideAnim anim = Make<GuideAnim>("guideArrow", target.transform, false, a => {
			a.localPath = path;
			a.gameObject.layer = LayerMask.NameToLayer("Guide");
		});
		EngineHost.AddComponent<GuideButton>(target, g => {
			g.guideAnim = anim;
			UIButton own = target.GetComponent<UIButton>();
			// A step without a button (the map): the scene leaves the field empty, so the engine's placeholder goes.
			if (own == null) UnityEngine.Object.Destroy(g.button.gameObject);
			g.button = own;
			g.stepName = step;
			g.nextStep = next;
		});
	}

	static void Set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}

/// <summary>
/// The start's view of the tutorial and the challenge modes: prints the panels and messages the battle shows
/// (tutorial steps, "WAVE 2"), each endless wave, the time limit and the build budget, as log lines.
/// </summary>
public class ModesLog : MonoBehaviour {
	string panelText, messageText;

	void Awake() {
		Messenger.AddListener("GameStartEvent", OnGameStart);
		Messenger.AddListener("EndlessWaveIncrease", OnWave);
		InvokeRepeating("Watch", 0.1f, 0.1f);
	}

	void OnDestroy() {
		Messenger.RemoveListener("GameStartEvent", OnGameStart);
		Messenger.RemoveListener("EndlessWaveIncrease", OnWave);
	}

	void OnGameStart() {
		MissionRecord record = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
		switch (MissionManager.Instance.CurMissionType) {
		case MissionType.TimeLimit:
			Debug.Log(string.Format("Battle: time limit {0}s (level {1})", MissionManager.GetLimitTime(record.GetMissionLevel()), record.GetMissionLevel()));
			break;
		case MissionType.ResourceLimit:
			Debug.Log(string.Format("Battle: build budget {0} (level {1})", PlayerCommander2D.Instance.BuildCoinLimit, record.GetMissionLevel()));
			break;
		}
	}

	void OnWave() {
		if (AI_Endless.WAVEINDEX >= 0) {
			Debug.Log(string.Format("Battle {0:0.0}s: wave {1}, build coin {2}", Time.timeSinceLevelLoad, AI_Endless.WAVEINDEX + 1, PlayerCommander2D.Instance.BuildCoin));
		}
	}

	// The tutorial panel and the message dialog are made by the game on first use; their texts are read as shown.
	void Watch() {
		TeachPanel panel = FindObjectOfType(typeof(TeachPanel)) as TeachPanel;
		string p = panel != null && panel.gameObject.activeInHierarchy ? Label(panel, "text_content") : null;
		if (p != panelText && p != null) {
			string b1 = Control(panel, "btn_1", "text_btn1_tittle"), b2 = Control(panel, "btn_2", "text_btn2_tittle");
			Debug.Log(string.Format("Battle {0:0.0}s: tutorial panel \"{1}\" [{2}]", Time.timeSinceLevelLoad, p, b2 == null ? b1 : b1 + "|" + b2));
		}
		panelText = p;
		MessageDialog dialog = FindObjectOfType(typeof(MessageDialog)) as MessageDialog;
		string m = dialog != null && dialog.gameObject.activeInHierarchy ? Label(dialog, "text_messageContent") : null;
		if (m != messageText && m != null) {
			Debug.Log(string.Format("Battle {0:0.0}s: message \"{1}\"", Time.timeSinceLevelLoad, m));
		}
		messageText = m;
	}

	static string Label(Component c, string field) {
		SpriteText t = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(c) as SpriteText;
		return t == null ? null : t.Text;
	}

	static string Control(Component c, string button, string title) {
		UIButton b = c.GetType().GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c) as UIButton;
		return b != null && b.gameObject.activeSelf ? Label(c, title) + " = " + button : null;
	}
}

/// <summary>The start's view of the menu guide: prints where the guide's pointer shows on screen, each time it moves or goes.</summary>
public class GuideLog : MonoBehaviour {
	string shown;

	void Awake() {
		InvokeRepeating("Watch", 0.1f, 0.1f);
	}

	void Watch() {
		string now = null;
		foreach (GuideAnim a in FindObjectsOfType(typeof(GuideAnim))) {
			if (a.gameObject.activeInHierarchy && UIManager.instance.Sees(a.gameObject)) now = a.transform.parent.parent.name + "/" + a.transform.parent.name;
		}
		if (now != shown) Debug.Log(now == null ? "Menu guide: no pointer" : "Menu guide: pointer on " + now);
		shown = now;
	}
}
