/*
 * Runs the scripted tutorial battle as a state machine over TechingState. EnterStep sets curState
 * and prepares that step: it adds build items, places arrows, shows a dialog and arms a detector.
 * Detectors then call ComplatedStep when the player does what the step asks. These are repeating
 * polls, unit start or destroy events, a two-finger swipe or the game-end message. ComplatedStep
 * handles each state once, cleans up and schedules the following state. GetNextStep finds that
 * state by enum declaration order. The Init and TutorialComplated states open a panel whose
 * buttons continue the sequence or jump to GotoMainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TeachingManager : MonoBehaviour
{
	/// <summary>
	/// Seconds between runs of each polling detector, and also the delay before its first run.
	/// </summary>
	private const float CHECK_INTERVEL=0.5f;
	private TechingState curState=TechingState.Init;
	/// <summary>
	/// States whose completion was already handled; several detectors can fire for the same state,
	/// and only the first call advances.
	/// </summary>
	private List<TechingState> complatedState=new List<TechingState>();
	[SerializeField]
	private AreaLimit areaLimit;
	private PointRevealer pointRevealer;
	[SerializeField]
	private Vector3 playerSoldierPosition;
	[SerializeField]
	private Vector3 enemySoldierPosition;
	[SerializeField]
	private float mapRightX;
	[SerializeField]
	private Defence defence;
	[SerializeField]
	private Camera mainCamera;
	[SerializeField]
	private Camera uiCamera;
	[SerializeField]
	private WarnArrow battleArrow;
	[SerializeField]
	private WarnArrow uiArrow;
	[SerializeField]
	private WarnArrow fingerArrow;
	/// <summary>
	/// Stored without the country prefix; Start prepends the player's country head code, so the
	/// unit codes compared in the unit event handlers carry that prefix.
	/// </summary>
	private string soldierCode = "E1";
	private string wacthAircraftCode = "F1";
	private string fighterAircraftCode = "F5";
	private BuildItem soldierBuildItem;
	private BuildItem wacthAircaftBuildItem;
	private BuildItem fighterAircraftBuildItem;
	/// <summary>
	/// True only while this class holds the camera frozen, so Freeze and UnFreeze are issued in
	/// pairs and never twice in a row.
	/// </summary>
	private bool isDoFreezeCamera = false;
	private ScreenInformation battlefieldScreen;
	
	/// <summary>
	/// Records the real play, switches the game into tutorial mode, selects the "tutorial" mission,
	/// prepares a local battle and loads the "Tutorial" scene.
	/// </summary>
	public static void StartTutorial()
	{
		PersistentDataHelper.RecordRealyPlayTutorial();
		GlobalStateKeeper.Instance.EnterState(GameState.IS_TUTORIAL_MODE);
		MissionManager.Instance.SelectedMission("tutorial");
		BattleManager.Inst.PrepareLocalBattle();
		LoadingUtil._inst.LoadScene("Tutorial");
	}
	
	/// <summary>
	/// States without their own case show the enum name as their text.
	/// </summary>
	private string GetWarnMessage(TechingState _state)
	{
		string text = string.Empty;
		switch(_state)
		{
		case TechingState.Init:
			text = LanguageManager.Inst.GetText("TUTORIAL1");
			break;
		case TechingState.CreateSoldier:
			text = LanguageManager.Inst.GetText("TUTORIAL2");
			break;
		case TechingState.TutorialComplated:
			text = LanguageManager.Inst.GetText("TUTORIAL13");
			text = text.ToUpper();
			break;
		default:
			text = _state.ToString();
			break;
		}
		return text;
	}
	
	void Awake()
	{
		UnitManager2D.UnitStartedEndEvent += OnUnitStartedEnd;
		UnitManager2D.UnitDestroyEvent += OnUnitDestroy;
		Messenger<BattlefieldSwipeRecognizer.SwipeDirection>.AddListener("TwoFingerSwipe", OnTwoFingerSwipeEvt);
		Messenger.AddListener("GameEndEvent", OnGameEnd);
		battlefieldScreen = ScreenInformation.BattlefieldScreen;
	}
	
	void OnDestroy()
	{
		UnitManager2D.UnitStartedEndEvent -= OnUnitStartedEnd;
		UnitManager2D.UnitDestroyEvent -= OnUnitDestroy;
		Messenger<BattlefieldSwipeRecognizer.SwipeDirection>.RemoveListener("TwoFingerSwipe", OnTwoFingerSwipeEvt);
		Messenger.RemoveListener("GameEndEvent", OnGameEnd);
	}
	
	// controller
	private IEnumerator _StartTeaching(float _delay)
	{
		yield return new WaitForSeconds(1.5f);
		
		yield return new WaitForSeconds(_delay);
		
        ComplatedStep();
    }
	
	private void Start()
	{
		curState = TechingState.Init;
		complatedState.Clear();
		StartCoroutine(_StartTeaching(1f));
		ClearFOW();
		areaLimit.StartWork();
		FreezeCamera();
		string countryHeadCode = DataUtil.GetCountryHeadCode(GlobalStateKeeper.Instance.PlayerCountry);
		soldierCode = countryHeadCode + soldierCode;
		wacthAircraftCode = countryHeadCode + wacthAircraftCode;
		fighterAircraftCode = countryHeadCode + fighterAircraftCode;
		HideUIArrowWarn();
		HideBattleArrowWarn();
		HideFingerArrow();
	}
	
	/// <summary>
	/// At TutorialComplated the panel offers only HOME, wired to OnContinueTap, so it enters the
	/// state after TutorialComplated. Earlier panels also offer SKIP, which jumps to GotoMainScene.
	/// </summary>
	private void PopTutorialPanelDelay()
	{
		Invoke("PopTutorialPanel", 1);
	}
	
	private void PopTutorialPanel()
	{
		if(curState == TechingState.TutorialComplated)
		{
			GameUIMgr.Instance.GotoTutorialPanel(GetWarnMessage(curState), OnContinueTap, "HOME");
		}
		else
		{
			GameUIMgr.Instance.GotoTutorialPanel(GetWarnMessage(curState), OnSkipTap, OnContinueTap, "SKIP", "CONTINUE");
		}
	}
	
	private void OnSkipTap()
	{
		EnterStep(TechingState.GotoMainScene);
	}
	
	private void OnContinueTap()
	{
		EnterStep(GetNextStep());
	}
	
	/// <summary>
	/// Point above the item's centre: for y = 100 and Height 80, it returns 100 + 40 + 30 = 170.
	/// </summary>
	private Vector3 GetBuildItemPoint(BuildItem _buildItem)
	{
		Vector3 buildItemPoint = _buildItem.transform.position;
		buildItemPoint.y += _buildItem.Height * 0.5f;
		buildItemPoint.y += 30;
		return buildItemPoint;
	}
	
	private void UIArrowWarnAtPoint(Vector3 _point)
	{
		if (uiArrow != null)
		{
			_point.z = 15;
			uiArrow.WarnAtPoint(_point, WarnArrow.Direction.down, uiCamera.transform, true);
		}
	}
	
	private void BattleArrowWarnAtPointTransform(Vector3 _point, Transform _bindTrans)
	{
		if (battleArrow != null)
		{
			_point.z = -50;
			battleArrow.WarnAtPoint(_point, WarnArrow.Direction.down, _bindTrans, true);
		}
	}
	
	private void HideUIArrowWarn()
	{
		if (uiArrow != null)
		{
			uiArrow.Hide();
		}
	}
	
	private void HideBattleArrowWarn()
	{
		if (battleArrow != null)
		{
			battleArrow.Hide();
		}
	}
	
	private void HideFingerArrow()
	{
		fingerArrow.Hide();
	}
	
	/// <summary>
	/// Maps a point rendered by the UI camera to the main-camera world point at the same screen
	/// position.
	/// </summary>
	private Vector3 CastUICameraPointToMainCameraPoint(Vector3 _worldPoint)
	{
		Vector3 screenPoint = uiCamera.WorldToScreenPoint(_worldPoint);
		Vector3 worldPoint = mainCamera.ScreenToWorldPoint(screenPoint);
		return worldPoint;
	}
	
	private void PointerSoldier(bool _isA)
	{
		// Takes the first unit in dictionary order that has Category 0 and Index 0. The arrow is
		// placed 150 units above it and parented to it so that it follows the unit; if no unit
		// matches, no arrow is shown.
		Dictionary<string, BasicUnit> infantryDict = _isA ? UnitManager2D.Instance.ObjectPoolA : UnitManager2D.Instance.ObjectPoolB;
		BasicUnit closestInf = null;
		foreach (BasicUnit curUnit in infantryDict.Values)
		{
			if (curUnit != null && (int)curUnit.Category == 0 && curUnit.Index == 0)
			{
				closestInf = curUnit;
				break;
			}
		}
		
		if (closestInf != null)
		{
			BattleArrowWarnAtPointTransform(closestInf.transform.position + Vector3.up * 150, closestInf.transform);
		}
	}
	
	private void PointerMoveMap()
	{
		Vector3 posPoint = Vector3.zero;
		// For a 1000×600 screen the arrow targets screen point (900, 480), converted to world
		// space. It is parented to the camera so it stays in place on screen while the map
		// scrolls.
		posPoint.x = Screen.width * 0.9f;
		posPoint.y = Screen.height * 0.8f;
		posPoint = mainCamera.ScreenToWorldPoint(posPoint);
		if (battleArrow != null)
		{
			posPoint.z = -50;
			battleArrow.WarnAtPoint(posPoint, WarnArrow.Direction.right, mainCamera.transform, true);
		}
	}
	
	private void ShowFingerArrow(WarnArrow.Direction _direction)
	{
		fingerArrow.WarnAtPoint(fingerArrow.transform.position, _direction, fingerArrow.transform.parent, true);
	}
	
	/// <summary>
	/// Holds only one pending state. If EnterStepDelay runs again before its Invoke fires, both
	/// scheduled calls enter the newest state.
	/// </summary>
	private TechingState delayState = TechingState.Init;
	
	private void EnterStepDelay(TechingState _state, float _delay)
	{
		delayState = _state;
		Invoke("DoEnterDelayState", _delay);
	}
	
	private void DoEnterDelayState()
	{
		EnterStep(delayState);
	}

	private void EnterStep(TechingState _state)
	{
		// curState is set before the setup runs, so detectors and ComplatedStep already see the
		// new state.
		curState = _state;
		switch (_state)
		{
		case TechingState.Welome:
		{
			// This state waits for nothing; completing it at once schedules the next state one
			// second later.
			ComplatedStep();
			break;
		}
		case TechingState.CreateSoldier:
		{
			// The returned BuildItem is kept so later states can freeze and unfreeze it.
			soldierBuildItem = BuildBarControl.BuildBar.InsertItem(soldierCode);
			MakeSureBuildCoinEnough(soldierBuildItem);
			UIArrowWarnAtPoint(GetBuildItemPoint(soldierBuildItem));
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL2"));
			break;
		}
		case TechingState.CreateSoldierCompleted:
		{
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL3"));
			// This state has no player action; it completes itself after 2 s.
			Invoke("ComplatedStep", 2);
			break;
		}
		case TechingState.MoveToDefense:
		{
			InvokeRepeating("CheckMoveToDefenseUpdate", CHECK_INTERVEL, CHECK_INTERVEL);
			PointerSoldier(true);
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL4"), HelpIconType.OneFingerHoriz);
			break;
		}
		case TechingState.CreateWatcher:
		{
			wacthAircaftBuildItem = BuildBarControl.BuildBar.InsertItem(wacthAircraftCode);
			MakeSureBuildCoinEnough(wacthAircaftBuildItem);
			SpeedUpBuildCoolingTime(wacthAircaftBuildItem);
			UIArrowWarnAtPoint(GetBuildItemPoint(wacthAircaftBuildItem));
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL7"));
			break;
		}
		case TechingState.MoveMap:
		{
			// Spawns an enemy and lets the camera move. MapMoveDetect then waits for the player to
			// scroll far enough right.
			CreateEnemy();
			UnFreezeCamera();
			InvokeRepeating("MapMoveDetect", CHECK_INTERVEL, CHECK_INTERVEL);
			PointerMoveMap();
			PopMessageDialog(0.3f, LanguageManager.Inst.GetText("TUTORIAL6"), HelpIconType.OneFingerHoriz);
			break;
		}
		case TechingState.CreateFighterAircraft:
		{
			// This step completes when no enemy unit of Category 0 remains; see DetectEnemy.
			InvokeRepeating("DetectEnemy", CHECK_INTERVEL, CHECK_INTERVEL);
			fighterAircraftBuildItem = BuildBarControl.BuildBar.InsertItem(fighterAircraftCode);
			MakeSureBuildCoinEnough(fighterAircraftBuildItem);
			SpeedUpBuildCoolingTime(fighterAircraftBuildItem);
			UIArrowWarnAtPoint(GetBuildItemPoint(fighterAircraftBuildItem));
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL9"), HelpIconType.OneFingerAim);
			PointerSoldier(false);
			break;
		}
		case TechingState.CreateSoldierAgain:
		{
			// Brings the camera back to the player's spawn and leaves only the soldier item
			// buildable. The camera is frozen again until CmdRightMove completes.
			InGameCameraControl.Inst.FocusTaget( BornPointMgr.Instance.GetOriBornPoint(true) );
			soldierBuildItem.SetFreeze(false);
			fighterAircraftBuildItem.SetFreeze(true);
			MakeSureBuildCoinEnough(soldierBuildItem);
			UIArrowWarnAtPoint(GetBuildItemPoint(soldierBuildItem));
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL10"));
			FreezeCamera();
			break;
		}
		case TechingState.CmdRightMove:
		{
			// This step waits for a two-finger swipe to the right; see OnTwoFingerSwipeEvt.
			areaLimit.StopWork();
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL11"), HelpIconType.TwoFingerHoriz);
			ShowFingerArrow(WarnArrow.Direction.right);
			break;
		}
		case TechingState.Assult:
		{
			// All three items become buildable again and another enemy is spawned. Player units
			// started in this state follow the assault direction in StartMove, and the step ends
			// through the "GameEndEvent" message.
			soldierBuildItem.SetFreeze(false);
			wacthAircaftBuildItem.SetFreeze(false);
			fighterAircraftBuildItem.SetFreeze(false);
			areaLimit.StopWork();
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL12"));
			DismissMessageDialogDelay(6);
			CreateEnemy();
			break;
		}
		case TechingState.TutorialComplated:
		{
			// Ends any running fight, then completes at once, which opens the final HOME panel.
			DismissMessageDialog();
			if(GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
			{
				FightingManager.Inst.EndFight();
			}
			ComplatedStep();
			break;
		}
		case TechingState.GotoMainScene:
		{
			if(GlobalStateKeeper.Instance.IsInState(GameState.IS_IN_FIGHT))
			{
				FightingManager.Inst.EndFight();
			}
			GameUIMgr.Instance.GotoMainScene();
			break;
		}
		}
	}

	private void ComplatedStep()
	{
		// The guard makes completion idempotent per state. A second call for the same state, for
		// example from another matching unit, returns here.
		if(complatedState.Contains(curState)) 
		{
			return;
		}
		complatedState.Add(curState);
		// Each case hides what its state showed and schedules the following state. The delays give
		// the player time to read the dialog that is still showing.
		switch(curState)
		{
		case TechingState.Init:
		{
			PopTutorialPanelDelay();
			break;
		}
		case TechingState.Welome:
		{
			EnterStepDelay(GetNextStep(), 1);
			break;
		}
		case TechingState.CreateSoldier:
		{
			DismissMessageDialog();
			HideUIArrowWarn();
			EnterStepDelay(GetNextStep(), 2);
			break;
		}
		case TechingState.CreateSoldierCompleted:
		{
			DismissMessageDialog();
			HideUIArrowWarn();
			EnterStepDelay(GetNextStep(), 2);
			break;
		}
		case TechingState.MoveToDefense:
		{
			HideBattleArrowWarn();
			EnterStepDelay(GetNextStep(), 4);
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL5"));
			DismissMessageDialogDelay(3);
			break;
		}
		case TechingState.MoveMap:
		{
			HideBattleArrowWarn();
			EnterStepDelay(GetNextStep(), 2);
			DismissMessageDialog();
			break;
		}
		case TechingState.CreateWatcher:
		{
			PopMessageDialog(0.8f, LanguageManager.Inst.GetText("TUTORIAL8"));
			EnterStepDelay(GetNextStep (), 4);
			DismissMessageDialogDelay(3);
			break;
		}
		case TechingState.CreateFighterAircraft:
		{
			HideUIArrowWarn();
			HideBattleArrowWarn();
			DismissMessageDialogDelay(1);
			EnterStepDelay(GetNextStep(), 4);
			break;
		}
		case TechingState.CreateSoldierAgain:
		{
			HideUIArrowWarn();
			EnterStepDelay(GetNextStep(), 2);
			DismissMessageDialogDelay(1);
			break;
		}
		case TechingState.CmdRightMove:
		{
			HideFingerArrow();
			EnterStepDelay(GetNextStep(), 3);
			DismissMessageDialogDelay(4);
			UnFreezeCamera();
			break;
		}
		case TechingState.Assult:
		{
			// Assult moves on immediately, without a delay, because the game has already ended.
			EnterStep(GetNextStep());
			break;
		}
		case TechingState.TutorialComplated:
		{
			PopTutorialPanelDelay();
			break;
		}
		}
	}
	
	private TechingState GetNextStep()
	{
		// Returns the enum value declared after curState. GotoMainScene returns itself, so it acts
		// as the terminal state.
		TechingState states = curState;
		if (curState != TechingState.GotoMainScene)
		{
			states++;
		}
		return states;
	}
	
	private void PopMessageDialog(float _screenHeight, string _messageContent, HelpIconType _helpIcon = HelpIconType.None)
	{
		// Cancels a pending dismiss so it cannot close this new message. When CmdRightMove
		// completes, it schedules Assult at 3 s and a dismiss at 4 s. Assult's dialog appears at 3
		// s and cancels that dismiss, then keeps only its own dismiss 6 s later.
		CancelInvoke("DismissMessageDialog");
		GameUIMgr.Instance.PopMessageDialog(_screenHeight, _messageContent, 26, _helpIcon);
	}
	
	private void DismissMessageDialogDelay(float _delay)
	{
		Invoke("DismissMessageDialog", _delay);
	}
	
	private void DismissMessageDialog()
	{
		GameUIMgr.Instance.DismissMessageDialog();
	}
	
	// detector
	private void CheckMoveToDefenseUpdate()
	{
		if (curState == TechingState.MoveToDefense)
		{
			// The defence stays highlighted on every poll until a player unit is in the defence
			// with CurState 0.
			DefenceManager.Instance.HighlightDefence(defence);
			Dictionary<string, BasicUnit> playerUnitsDict = UnitManager2D.Instance.ObjectPoolA;
			foreach (BasicUnit curUnit in playerUnitsDict.Values)
			{
				if (curUnit.IsInDefence && (int)curUnit.CurState == 0)
				{
					DefenceManager.Instance.HighlightDefence(null);
					CancelInvoke("CheckMoveToDefenseUpdate");
					// ComplatedStep only schedules the next state, so curState is still
					// MoveToDefense here. Further matching units in this pass reach the completion
					// guard and do nothing.
					ComplatedStep();
				}
				if(curState != TechingState.MoveToDefense)
				{
					break;
				}
			}
		}
	}

	private void OnUnitStartedEnd(BasicUnit _unit)
	{
		if (_unit is MovableUnit)
		{
			MovableUnit curUnit = (MovableUnit)_unit;
			// Every unit that starts and is a MovableUnit gets a path, on both sides and in every
			// state.
			StartCoroutine(StartMove(curUnit));
		}
		
		if (_unit.IsA)
		{
			if (curState == TechingState.CreateSoldier || curState == TechingState.CreateSoldierAgain)
			{
				if(_unit.UnitCode == soldierCode)
				{
					soldierBuildItem.SetFreeze(true);
					ComplatedStep();
				}
			}
			else if (curState == TechingState.CreateWatcher)
			{
				// Starting the watcher does not complete the step; completion waits until the
				// watcher is destroyed, in OnUnitDestroy.
				if(_unit.UnitCode == wacthAircraftCode)
				{
					wacthAircaftBuildItem.SetFreeze(true);
					HideUIArrowWarn();
					InGameCameraControl.Inst.BindTarget(_unit.transform);
					DismissMessageDialog();
				}
			}
		}
	}
	
	private void OnUnitDestroy(BasicUnit _unit)
	{
		if (_unit.IsA)
		{
			if (curState == TechingState.CreateWatcher)
			{
				if(_unit.UnitCode == wacthAircraftCode)
				{
					InGameCameraControl.Inst.BindTarget(null);
					// Spawns a fresh revealer, so pointRevealer now refers to this new one.
					ClearFOW();
					ComplatedStep();
				}
			}
			else if (curState == TechingState.CreateFighterAircraft)
			{
				if(_unit.UnitCode == fighterAircraftCode)
				{
					// Losing the fighter refills coins and shortens cooling so the player can
					// build it again.
					MakeSureBuildCoinEnough(fighterAircraftBuildItem);
					SpeedUpBuildCoolingTime(fighterAircraftBuildItem);
				}
			}
		}
	}
	
	private void OnTwoFingerSwipeEvt(BattlefieldSwipeRecognizer.SwipeDirection _direction)
	{
		if (curState == TechingState.CmdRightMove && _direction == BattlefieldSwipeRecognizer.SwipeDirection.Right)
		{
			ComplatedStep();
		}
	}
	
	private IEnumerator StartMove(MovableUnit _unit)
	{
		yield return new WaitForSeconds(0.01f);
		// Only ungrouped units and group members with Index 0 get a path.
		if (_unit.GroupID < 0 || ((_unit.GroupID >= 0) && (_unit.Index == 0)))
		{
			int ignoreOb = ObstacleManager.Instance.GetIgnoreObstacle(_unit.UnitCode);
			List<Vector3> points = null;
			// In Assult, player units follow the assault direction; otherwise each side walks to
			// its fixed position set in the inspector.
			if (_unit.IsA && curState == TechingState.Assult)
			{
				points = ObstacleManager.Instance.DirectionPath(_unit.transform.position, BattleManager.Inst.GetAssultDirection(true), ignoreOb);
			}
			else
			{
				Vector3 tarPoint = _unit.IsA ? playerSoldierPosition : enemySoldierPosition;
				points = ObstacleManager.Instance.FindPath(_unit.transform.position, tarPoint, ignoreOb);
			}
			GroupManager.Instance.SetPathPoints(_unit, points.ToArray());
		}
	}
	
	private void MapMoveDetect()
	{
		if (curState == TechingState.MoveMap)
		{
			// Completes when the view's right edge passes mapRightX. Camera x 800 with a screen
			// width of 600 gives 800 + 300 = 1100, which passes a mapRightX of 1000.
			if (InGameCameraControl.Inst.CurPosition.x + battlefieldScreen.ScreenWidth * 0.5f > mapRightX)
			{
				CancelInvoke("MapMoveDetect");
				pointRevealer.StopWork();
				ComplatedStep();
			}
		}
	}

	private void DetectEnemy()
	{
		bool hasA = false;
		Dictionary<string, BasicUnit> enemyUnits = UnitManager2D.Instance.ObjectPoolB;
		foreach (BasicUnit curUnit in enemyUnits.Values)
		{
			if ((int)curUnit.Category == 0)
			{
				hasA = true;
				break;
			}
		}
		
		// An empty enemy pool also counts as cleared.
		if (hasA == false)
		{
			ComplatedStep();
			CancelInvoke("DetectEnemy");
		}
	}
	
	private void OnGameEnd()
	{
		// Completes whatever state is current, for example Assult, which then enters the next
		// state immediately.
		ComplatedStep();
	}
	
	private void MakeSureBuildCoinEnough(BuildItem _buildItem)
	{
		// Tops the player up to exactly the cost: with 30 coins and a cost of 50, it adds 20.
		if (PlayerCommander2D.Instance.BuildCoin < _buildItem.BuildCoin) 
		{
			PlayerCommander2D.Instance.AddBuildCoin(_buildItem.BuildCoin - PlayerCommander2D.Instance.BuildCoin);
		}
	}
	
	private void SpeedUpBuildCoolingTime(BuildItem _buildItem)
	{
		_buildItem.SetTempCoolingTimeRate(0.0001f);
	}
	private void ClearFOW()
	{
		Transform trans = BornPointMgr.Instance.GetOriBornPoint(false);
		// The revealer is placed at the born point given by GetOriBornPoint(false) and works for
		// float.MaxValue. MapMoveDetect stops it.
		GameObject pr = ObjectPoolManager.createPooled(Resources.Load("Prefab/Others/PointRevealer") as GameObject, trans.position, Quaternion.identity);
		pointRevealer = pr.GetComponent<PointRevealer>();
		pointRevealer.StartWork(float.MaxValue, new Vector2(400, 600));
	}
	private void CreateEnemy()
	{
		// The enemy army code is the opposite country's head code plus "E1".
		string nextArmyName = DataUtil.GetCountryHeadCode(GlobalStateKeeper.Instance.OppositeCountry) + "E1";
		OppositeCommander2D.Instance.CreateArmy(nextArmyName, true);
	}
	
	private void FreezeCamera()
	{
		if (!isDoFreezeCamera)
		{
			isDoFreezeCamera = true;
			InGameCameraControl.Inst.Freeze();
		}
	}

	private void UnFreezeCamera()
	{
		if (isDoFreezeCamera)
		{
			isDoFreezeCamera = false;
			InGameCameraControl.Inst.UnFreeze();
		}
	}
}
