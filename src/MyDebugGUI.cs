/*
 * A debug panel behind a ShowDebug checkbox. It edits the player's gold, silver, experience,
 * rating and unit records, resets missions and local flags, and opens the account or country
 * screens. Most actions change the local Player first and then post only the changed fields
 * through PostPlayerData as string pairs, with army and mission data encoded as JSON. Unlocking
 * all units also pushes the same JSON into Player through reflection, then broadcasts
 * ReimportUserProfile and rereads PROFILES data so other screens pick up the new records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class MyDebugGUI : MonoBehaviour
{
	private bool isShowDebug;

	private void OnGUI()
	{
		OnGUI_ShowDebug();
	}

	/// <summary>
	/// Sets every unit code of the player's country to the record string "0,0", posts it as
	/// armyData and applies it locally. OpenAllUnits1 does the same with "0,1".
	/// </summary>
	private void OpenAllUnits0()
	{
		List<string> keyList = BasicAttrManager.instance.GetCodeList(GlobalStateKeeper.Instance.PlayerCountry);

		// Hashtable.Add throws if GetCodeList returns the same code twice.
		Hashtable newDic = new Hashtable();
		foreach (string key in keyList)
		{
			string value = "0,0";
			newDic.Add(key, value);
		}

		string data = MiniJsonExtensions.toJson(newDic);
		Dictionary<string, string> playerDataDic = new Dictionary<string, string>();
		playerDataDic.Add("armyData", data);
		Player.Instance.PostPlayerData(playerDataDic, null, null, null, false);

		// The import runs before the broadcast so listeners reading the profile see the new army
		// data.
		ImportArmyData(data);

		Messenger.Broadcast("ReimportUserProfile");
		PrepareBatttleManager.Instance.ReadPROFILESData();
	}

	private void OpenAllUnits1()
	{
		List<string> keyList = BasicAttrManager.instance.GetCodeList(GlobalStateKeeper.Instance.PlayerCountry);

		Hashtable newDic = new Hashtable();
		foreach (string key in keyList)
		{
			string value = "0,1";
			newDic.Add(key, value);
		}

		string data = MiniJsonExtensions.toJson(newDic);
		Dictionary<string, string> playerDataDic = new Dictionary<string, string>();
		playerDataDic.Add("armyData", data);
		Player.Instance.PostPlayerData(playerDataDic, null, null, null, false);

		ImportArmyData(data);

		Messenger.Broadcast("ReimportUserProfile");
		PrepareBatttleManager.Instance.ReadPROFILESData();
	}

	//导入数据
	private void ImportArmyData(string _armyData)
	{
		// ImportArmyData is a non-public instance method of Player. If it is renamed or made
		// static, GetMethod returns null and the Invoke call throws.
		string method = "ImportArmyData";
		MethodInfo mi = typeof(Player).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
		mi.Invoke(Player.Instance, new object[] { _armyData });
	}

	private void ClearWatchUnits()
	{
		PersistentDataHelper.ClearWatchedNewUnitsRecord();
	}

	/// <summary>
	/// Opens every recorded mission, then posts the full mission export.
	/// </summary>
	private void OpenAllMission()
	{
		foreach (KeyValuePair<string, MissionRecord> pair in MissionManager.Instance.MissionRecordDic)
		{
			pair.Value.SetMissionState(MissionStateType.Open);
		}
		SynMissionData();
	}

	/// <summary>
	/// Re-posts the current gold unchanged, exercising the sync path alone.
	/// </summary>
	private void DoTestSynData()
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("gold", Player.Instance.Gold.ToString());
		Player.Instance.PostPlayerData(dic, null, null, null, false);
	}

	private void Tutorial()
	{
		TeachingManager.StartTutorial();
	}

	private void LogPlayerData()
	{
		Player.Instance.LogData();
	}

	private void DefaultMission()
	{
		MissionManager.Instance.DefaultInit();
		SynMissionData();
	}

	/// <summary>
	/// Sends the complete mission result export under missionData after bulk mission changes.
	/// </summary>
	private void SynMissionData()
	{
		Dictionary<string, string> missionDataDic = new Dictionary<string, string>();
		missionDataDic.Add("missionData", MissionManager.Instance.ExportMissionResultData());
		Player.Instance.PostPlayerData(missionDataDic, null, null, null, false);
	}

	private void ClearMissionFreeze()
	{
		PersistentDataHelper.ClearMissionFreeze();
	}

	/// <summary>
	/// Frees loaded assets that nothing references any more.
	/// </summary>
	private void UnloadResource()
	{
		Resources.UnloadUnusedAssets();
	}

	private void OnGUI_ShowDebug()
	{
		// Buttons sit in rows 50 pixels apart starting at y=30, with extra buttons in a row at
		// x=120 and x=230.
		isShowDebug = GUI.Toggle(new Rect(10, 0, 100, 20), isShowDebug, "ShowDebug");
		if (isShowDebug)
		{
			int startY = 30;
			int v = 50;

			if (GUI.Button(new Rect(10, startY, 100, 20), "AddGold"))
			{
				Player.Instance.AddGold(1000);

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("gold", Player.Instance.Gold.ToString());
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AddSilver"))
			{
				Player.Instance.AddSilver(10000);

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("silver", Player.Instance.Silver.ToString());
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AddEXP"))
			{
				Player.Instance.AddExp(1000);

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("exp", Player.Instance.Exp.ToString());
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AddVSRating"))
			{
				// Raises the rating by 10 and posts it as rankCredit.
				Player.Instance.RankCredit += 10;

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("rankCredit", Player.Instance.RankCredit.ToString());
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AddUnitEXP"))
			{
				Dictionary<string, string> newDic = new Dictionary<string, string>();
				// Adds 1000 exp to every unit record. For codes containing T4 it recomputes the
				// level to update the tank achievement. It then posts all records as one JSON map
				// keyed by unit code.
				foreach (KeyValuePair<string, ArmySaveData> pair in Player.Instance.ArmyData)
				{
					if (pair.Key != null)
					{
						pair.Value.AddExp(1000);

						int newLv = DataUtil.GetUnitLevel(pair.Key, pair.Value.Exp);
						if (pair.Key.Contains("T4"))
							AchievementMgr.Inst.SetAchievementCount("tank", newLv);

						newDic.Add(pair.Key, pair.Value.ToString());
					}
				}

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("armyData", MiniJsonExtensions.toJson(newDic));
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "ClearMoney"))
			{
				// Adding the negated balance brings gold and silver to zero, and both are posted
				// together.
				Player.Instance.AddGold(-Player.Instance.Gold);
				Player.Instance.AddSilver(-Player.Instance.Silver);

				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("silver", Player.Instance.Silver.ToString());
				dic.Add("gold", Player.Instance.Gold.ToString());
				Player.Instance.PostPlayerData(dic, null, null, null, false);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "Country"))
			{
				OutUIMgr.Instance.GotoSwitchCountryUI(PanelID.Upgrade);
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AllUnits0"))
			{
				OpenAllUnits0();
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "AllUnits1"))
			{
				OpenAllUnits1();
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "UnloadResource"))
			{
				UnloadResource();
			}
			if (GUI.Button(new Rect(120, startY, 100, 20), "ClearWatchUnits"))
			{
				ClearWatchUnits();
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "ChooseAccount"))
			{
				OutUIMgr.Instance.GotoSignin();
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "OpenMission"))
			{
				OpenAllMission();
			}

			if (GUI.Button(new Rect(120, startY, 100, 20), "InitMission"))
			{
				DefaultMission();
			}

			if (GUI.Button(new Rect(230, startY, 100, 20), "ClearFreeze"))
			{
				ClearMissionFreeze();
			}

			startY += v;
			if (GUI.Button(new Rect(10, startY, 100, 20), "TestSynData"))
			{
				DoTestSynData();
			}

			if (GUI.Button(new Rect(120, startY, 100, 20), "LogPlayerData"))
			{
				LogPlayerData();
			}

			if (GUI.Button(new Rect(230, startY, 100, 20), "Tutorial"))
			{
				Tutorial();
			}
		}
	}
}
