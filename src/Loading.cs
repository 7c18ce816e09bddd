/*
 * Drives the loading screen. It sets game state for the target scene, preloads unit, bullet and
 * explosion resources for battle scenes, and loads the scene held in LoadingUtil.toLoadScene
 * additively while a progress bar moves toward the load's progress. _Load waits for LoadingCamera
 * to report started before loading. Once the scene is in, it destroys its own object and
 * broadcasts "LoadingCompleted". Unit preloading runs as many coroutines on this component, each
 * filling the pool for one unit code one object per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour {
	public UIProgressBar progressBar;
	public SpriteText textInfo ;
	public LoadingCamera loadingCamera ;

	private float loadingProgress ;

	private GameObject initUnitRoot ;
	/// <summary>
	/// Initial pool sizes for the listed unit codes; any other code gets 1.
	/// </summary>
	private static Dictionary <string, int> poolUnitCnt ;
	private Dictionary <string, int> pooledCnt = new Dictionary<string, int> ();

	static Loading ()
	{
		poolUnitCnt = new Dictionary<string, int> () ;
		poolUnitCnt["AE1"] = 12 ;
		poolUnitCnt["AE2"] = 4 ;
		poolUnitCnt["AE4"] = 4 ;
		poolUnitCnt["GE1"] = 12 ;
		poolUnitCnt["GE2"] = 4 ;
		poolUnitCnt["GE4"] = 4 ;
	}

	private static int GetInitPoolCnt (string _unitCode)
	{
		int _cnt = 1;
		if (!poolUnitCnt.TryGetValue (_unitCode, out _cnt)) {
			// TryGetValue sets the out value to 0 on a miss, so the default of 1 is assigned again
			// here.
			_cnt = 1;
		}
		return _cnt;
	}

	//已预加载池化个数
	private int GetPooledCnt (string _unitCode)
	{
		int _cnt = 0;
		if (!pooledCnt.TryGetValue (_unitCode, out _cnt)) {
			_cnt = 0;
		}
		return _cnt;
	}

	//设置已预加载池化个数
	private void SetPooledCnt (string _unitCode, int _cnt)
	{
		pooledCnt [_unitCode] = _cnt;
	}

	private IEnumerator InitPoolUnit (string _unitCode)
	{
		int needPoolCnt = GetInitPoolCnt (_unitCode);
		int pooledCnt = GetPooledCnt (_unitCode);
		if (pooledCnt < needPoolCnt) {
			// Only the shortfall is created, one per frame. Example: "AE1" with nothing pooled yet
			// creates 12 objects over 12 frames and then records 12, so a later call for it
			// creates none.
			for (int i = pooledCnt; i < needPoolCnt; i++) {
				var newObj = UnitFactory2D.Instance.PreLoadUnitResource (_unitCode);
				SetRelattion (newObj);
				yield return null;
			}
			SetPooledCnt (_unitCode, needPoolCnt);
		}
		yield return null;
		// Runs whether or not any new units were created.
		FragmentManager.instance.PreloadUnitBlastResource (_unitCode);
	}

	private void SetRelattion (GameObject _child)
	{
		if (_child != null && initUnitRoot != null) {
			_child.transform.parent = initUnitRoot.transform;
		}
	}

	void Awake ()
	{
		initUnitRoot = new GameObject ("initUnitRoot");
	}
	
	void Start () {
		// Random.Range with ints excludes the upper bound, so the key ends in 1 to 34.
		textInfo.Text = LanguageManager.Inst.GetText ("LoadingText" + Random.Range (1, 35));
		
		UnitFactory2D.Instance.ClearUnitPool ();

		if (GameController.IsExsit) {
			GameController.Instance.ClearMaskPointsRecord ();
		}

		GlobalStateKeeper.Instance.ExitState (GameState.CAN_TALK);
		if (LoadingUtil.toLoadScene == LoadingUtil.MAIN_MENU_SCENE) {
			GlobalStateKeeper.Instance.EnterState (GameState.CITY);
			GlobalStateKeeper.Instance.ExitState (1182);
		} else {
			GlobalStateKeeper.Instance.ExitState (GameState.CITY);
		}
		
		StartCoroutine (_Load (LoadingUtil.toLoadScene));
		
		// This reset runs after StartCoroutine, which has already run _Load up to its first yield.
		progressBar.Value = 0;
		loadingProgress = 0;
	}
	
	void Update () 
	{
		if (progressBar.Value < 1.0f) {
			if (progressBar.Value >= loadingProgress) {
				// When the bar has caught up, it creeps toward 1 by a tenth of the remaining gap
				// per second; when it is behind, it gains 1 per second. Example at 60 fps: from
				// 0.5 with target 0.5 it adds about 0.0008 a frame, and from 0.2 with target 0.9
				// about 0.017.
				progressBar.Value += (1-progressBar.Value) * Time.deltaTime * 0.1f;
			} else {
				progressBar.Value += Time.deltaTime * 1f;
			}
		}
	}

	IEnumerator _Load (string _toLoadScene) {
		bool isLoadBattleScene = SceneManager.IsInBattleScene (_toLoadScene);
		if (!isLoadBattleScene) {
			GlobalStateKeeper.Instance.ExitState (GameState.IN_BATTLE);
		}
		// IsStarted becomes true in LoadingCamera.Start.
		while (!loadingCamera.IsStarted) {
			yield return null ;
		}
		if (SceneManager.IsInBattleScene (_toLoadScene)) {
			BulletMgr2D.instance.InitPrefabs ();
			ExplosionManager.instance.InitPrefabs ();
			LoadUnitsResources ();
			// LoadUnitsResources only starts coroutines, so preloading continues during this wait
			// and the scene load that follows.
			yield return new WaitForSeconds (0.5f);
		}
		AsyncOperation asyn = Application.LoadLevelAdditiveAsync (_toLoadScene);
		while (!asyn.isDone) {
			loadingProgress = asyn.progress;
			yield return null;
		}
		if (isLoadBattleScene) {
			GlobalStateKeeper.Instance.EnterState (GameState.IN_BATTLE);
		}
		yield return new WaitForSeconds (1.5f);
		// Destroy takes effect at the end of the frame, so the lines below still run; coroutines
		// started on this component, including any unfinished preloads, stop with it.
		Destroy (gameObject);
		Resources.UnloadUnusedAssets ();

		Messenger.Broadcast ("LoadingCompleted");
	}

	private void LoadUnitsResources ()
	{
		//预加载爆炸对象池
		FragmentManager.instance.PreCreateOriginalPiece (20);

		//预加载兵营出兵和炮台
		string[] citadelUnits = {"E9", "B1", "C2"} ;
		Country playCountry	= GlobalStateKeeper.Instance.PlayerCountry ;
		Country oppCountry	= GlobalStateKeeper.Instance.OppositeCountry ;

		foreach (var code in citadelUnits) {
			// Each citadel code is prefixed with a country head code, once for the player's
			// country and once for the opponent's.
			string cMyCode = DataUtil.GetCountryHeadCode (playCountry) + code;
			StartCoroutine (InitPoolUnit (cMyCode));
			string cOppCode = DataUtil.GetCountryHeadCode (oppCountry) + code;
			StartCoroutine (InitPoolUnit (cOppCode));
		}

		//预加载已配兵列表
		List<string> equipedUnit = PrepareBatttleManager.Instance.GetEquipedUnitList ();
		for (int i = 0; i < equipedUnit.Count; i++) {
			StartCoroutine (InitPoolUnit (equipedUnit [i]));
		}

		bool isCrossBattle = GlobalStateKeeper.Instance.IsInState (GameState.IN_BATTLE_CROSS);
		bool isGuideBattle = GlobalStateKeeper.Instance.IsInState (GameState.IS_TUTORIAL_MODE);

		if (isCrossBattle) {
			// Cross battles preload every unit code of the opposing country.
			equipedUnit = BasicAttrManager.instance.GetCodeList (oppCountry);
			for (int i = 0; i < equipedUnit.Count; i++) {
				StartCoroutine (InitPoolUnit (equipedUnit [i]));
			}
		} else if (!isGuideBattle) {//如果是新手战斗，不加载
			WaveDataItem	waveData = null;
			equipedUnit = null;
			switch (MissionManager.Instance.CurMissionType) {
			case MissionType.Normal:
				waveData = WaveDataManager.Instance.GetNormalDataItem (MissionManager.Instance.CurMission);
				break;
			case MissionType.ResourceLimit:
				MissionRecord missionR = MissionManager.Instance.GetMissionRecord (MissionManager.Instance.CurMission);
				// Resource-limit and time-limit missions look up wave data by a key built from the
				// mission's level, such as "rLimit_" followed by the level.
				waveData = WaveDataManager.Instance.GetNormalDataItem ("rLimit_" + missionR.GetMissionLevel ());
				break;
			case MissionType.TimeLimit:
				missionR = MissionManager.Instance.GetMissionRecord (MissionManager.Instance.CurMission);
				waveData = WaveDataManager.Instance.GetNormalDataItem ("tLimit_" + missionR.GetMissionLevel ());
				break;
			case MissionType.Endless:
				equipedUnit = BasicAttrManager.instance.GetCodeList (oppCountry);
				break;
			}
			if (waveData != null) {
				// When wave data was found, its unit list is used; for Endless, the opposing
				// country's codes are used instead.
				equipedUnit = waveData.GetAllUnitList ();
			}
			if (equipedUnit != null) {
				for (int i = 0; i < equipedUnit.Count; i++) {
					StartCoroutine (InitPoolUnit (equipedUnit [i]));
				}
			}
		}
	}
}
