/*
 * Debug buttons drawn during a fight. One button adds build coins. When global state 32 is set and
 * the NPCBtn toggle is on, further buttons force a win or a loss, spawn any unit named in two
 * comma-separated test strings, and destroy enemy units. The Enemy toggle decides which side
 * spawned units join. The unit lists are split once in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightingDebugGUI : MonoBehaviour
{
	private string[] armyNames1;
	private string[] armyNames2;

	private bool isVsOnline = false;
	private bool createEnemy;
	private bool isLeaving;
	private bool isShowLeaveBtn;
	private bool isShowNPCBtn;

	// Use this for initialization
	void Start()
	{
		armyNames1 = TestOnlyData.debugBuildArmy.Split(',');
		armyNames2 = TestOnlyData.debugBuildArmy2.Split(',');

		// isVsOnline ends true only when state 2 is set and state 128 is not.
		isVsOnline = GlobalStateKeeper.Instance.IsInState(2);
		isVsOnline &= !GlobalStateKeeper.Instance.IsInState(128);
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(60, Screen.height - 100, 100, 20), "Add Coins"))
		{
			PlayerCommander2D.Instance.AddBuildCoin(1000);
		}

		OnGUI_ShowNPCBtn();
	}

	private void OnGUI_ShowNPCBtn()
	{
		if (!GlobalStateKeeper.Instance.IsInState(32))
		{
			return;
		}

		isShowNPCBtn = GUI.Toggle(new Rect(160, Screen.height - 100, 70, 20), isShowNPCBtn, "NPCBtn");
		// Integer division happens before conversion, e.g. a height of 1080 gives 43, not 43.2.
		float temp = Screen.height / 25;
		float temp1 = Screen.width / 10;
		if (isShowNPCBtn)
		{
			createEnemy = GUI.Toggle(new Rect(Screen.width * 0.25f, 0, 70, 20), createEnemy, "Enemy");
			if (GUI.Button(new Rect(10 + temp1 * 5f, 0, temp1, temp1 * 0.5f), "QuickWin"))
			{
				FightingManager.Inst.GameWin(2f);
			}
			if (GUI.Button(new Rect(10 + temp1 * 6f, 0, temp1, temp1 * 0.5f), "QuickLose"))
			{
				FightingManager.Inst.GameLost(2f);
			}
			// Each name becomes a 50-wide button in column x=10 (second list at x=100), with row i
			// starting at y = i*temp.
			for (int i = 0; i < armyNames1.Length; i++)
			{
				if (GUI.Button(new Rect(10, i * temp, 50, temp), armyNames1[i]))
				{
					CreateUnit(createEnemy, armyNames1[i]);
				}
			}
			for (int i = 0; i < armyNames2.Length; i++)
			{
				if (GUI.Button(new Rect(100, i * temp, 50, temp), armyNames2[i]))
				{
					CreateUnit(createEnemy, armyNames2[i]);
				}
			}

			if (GUI.Button(new Rect(Screen.width * 0.95f, Screen.height * 0.95f, Screen.width * 0.05f, Screen.height * 0.05f), "KA"))
			{
				KillAllEnemy();
			}
		}
	}

	//召唤单位
	private void CreateUnit(bool _isEnemy, string _unitCode)
	{
		// Units spawn at the camera's current position with z forced to 0.
		Vector3 pos = InGameCameraControl.Inst.CurPosition;
		pos.z = 0f;
		// Enemy units are created the same way in both branches. On the player side, support units
		// appear at the camera position, while normal units go through CreateNormalArmy without a
		// position.
		if (DataUtil.IsSupport(_unitCode))
		{
			if (createEnemy)
			{
				OppositeCommander2D.Instance.CreateArmy(_unitCode, pos);
			}
			else
			{
				PlayerCommander2D.Instance.CreateSupportArmy(_unitCode, pos);
			}
		}
		else
		{
			if (createEnemy)
			{
				OppositeCommander2D.Instance.CreateArmy(_unitCode, pos);
			}
			else
			{
				PlayerCommander2D.Instance.CreateNormalArmy(_unitCode, false);
			}
		}
	}

	private void OnGUI_LeaveGame()
	{
		isShowLeaveBtn = GUI.Toggle(new Rect(260, Screen.height - 100, 100, 20), isShowLeaveBtn, "LeaveGame");

		// Acts only when the toggle changes. It freezes or restores the time scale and sends the
		// pause state over the network.
		if (isLeaving != isShowLeaveBtn)
		{
			isLeaving = isShowLeaveBtn;
			Debug.Log("isLeaving >>>>>>>>>>> " + isLeaving + "    " + Time.time);
			Time.timeScale = isLeaving ? 0 : 1;
			NetworkManager_F.Instance.SendFightingPaused(isLeaving);
		}
	}

	//删除场上所有enemy
	private void KillAllEnemy()
	{
		// Units are collected first so that ForceDestroy can remove entries from ObjectPoolB
		// without breaking the foreach over its values.
		List<BasicUnit> temp = new List<BasicUnit>();
		foreach (BasicUnit unit in UnitManager2D.Instance.ObjectPoolB.Values)
		{
			// Units coded AB1 and air-force units are spared.
			if (unit.UnitCode == "AB1" || unit.Category == ArmyCategory.AIRFORCE)
			{
				continue;
			}
			temp.Add(unit);
		}
		for (int i = 0; i < temp.Count; i++)
		{
			temp[i].ForceDestroy("killer");
		}
	}
}
