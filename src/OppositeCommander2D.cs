/*
 * Sets up and runs the opponent side of a battle: it picks which AI or online-control components
 * to attach, spawns opponent units, and decides when the fight actually starts. Awake prepares the
 * scene, then Start waits 1.5 seconds before starting the fight. Offline the fight starts at once.
 * With a robot it starts after a random delay. Online it starts only once both the local flag and
 * the remote player's level-loaded message are in place. Input stays blocked from Awake until
 * ReadyToFight runs. The shared FightTimeKeeper is started, reset and ended through this class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OppositeCommander2D : MonoBehaviour
{

    #region COMPLEX COMMANDERS

    /// <summary>
    /// Fetched from the same GameObject at the end of Awake; ReadyToFight, OnGameEnd and
    /// ResetGameTime all dereference it, so a FightTimeKeeper component must sit beside this one.
    /// </summary>
    private FightTimeKeeper fightTimeKeeper;

    #endregion

    #region PROTECTED MEMBERS
    /// <summary>
    /// Guards Awake so it runs its setup once, even when the Instance getter calls it by hand
    /// before the engine does.
    /// </summary>
    protected bool _awake = false;
    #endregion

    #region SINGLETON
    private static OppositeCommander2D _instance = null;

    /// <summary>
    /// Lazily finds the scene's commander and runs its Awake straight away, so listeners and
    /// components exist even when this getter is reached before the engine's own Awake; returns
    /// null and logs when none is in the scene.
    /// </summary>
    public static OppositeCommander2D Instance
    {
        get
        {
            if (!_instance)
            {
                // Search for existing instance.
                var result = FindObjectOfType(typeof(OppositeCommander2D)) as OppositeCommander2D;
                if (result != null)
                {
                    //invoke Awake which won't be automatically called since the gameobject alread exsits
                    result.Awake();
                }
                _instance = result;
                if (_instance == null)
                {
                    Debug.Log("Make sure there is a OppositeCommander in the secene");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only checks the cached reference and never searches the scene, so it is false until Awake or
    /// the Instance getter has run, and again after OnDestroy.
    /// </summary>
    public static bool IsExsit
    {
        get
        {
            return (_instance != null);
        }
    }

    #endregion SINGLETON

    /// <summary>
    /// Set once this side has finished loading in an online match; a remote level-loaded message
    /// that arrives afterwards starts the fight.
    /// </summary>
    private bool _localOK = false;

    /// <summary>
    /// Handles the case where the remote side finishes loading after this side; if the message
    /// arrives first, _localOK is still false and _WaitingForFight picks up RemotePlayerManager's
    /// ready flag instead.
    /// </summary>
    private void OnRemoteLevelLoaded(string _mes)
    {
        Debug.Log(" +++++++++++++ OnRemoteLevelLoaded");
        if (_localOK)
        {
            ReadyToFight();
        }
    }

    private IEnumerator _WaitingForFight()
    {
        yield return new WaitForSeconds(1.5f);
        if (!GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE))
        {
            ReadyToFight();
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.ROBOT))
        {
            // Robot matches start after a random 0.5–3 second delay instead of waiting for a
            // handshake.
            Invoke("ReadyToFight", Random.Range(0.5f, 3f));
        }
        else
        {
            // Must be set before the level-loaded message is sent, so a reply that triggers
            // OnRemoteLevelLoaded can start the fight.
            _localOK = true;
            if (RemotePlayerManager.Inst.IsConnected)
            {
                NetworkManager_F.Instance.SendOnLevelWasLoaded();
                if (RemotePlayerManager.Inst.IsRemoteReadyToFight)
                {
                    ReadyToFight();
                }
            }
            else
            {
                // With no connection the fight starts alone, and marking the remote as
                // disconnected lets RemotePlayerManager run its disconnect handling.
                ReadyToFight();
                RemotePlayerManager.Inst.SetRemoteConnect(false);
            }
        }
    }

    /// <summary>
    /// Starts the fight in both the fighting manager and the timer, then re-enables the input that
    /// Awake blocked.
    /// </summary>
    private void ReadyToFight()
    {
        FightingManager.Inst.StartFight();
        fightTimeKeeper.StartFight();
        UIManager.instance.blockInput = false;
    }

    void Awake()
    {
        if (_awake)
        {
            return;
        }
        _awake = true;

        // A second instance logs an error but still runs the rest of the setup; _instance keeps
        // pointing at the first one.
        if (_instance != null)
        {
            Debug.LogError("You can only have one instance of this singleton object in existence.");
        }
        else
        {
            _instance = this;
        }

        // Resets the player's battle statistics and equipped-unit tallies before any unit of this
        // battle is created.
        PlayerCommander2D.Instance.Refresh();

        Defence.ClearRecord();
        EffectSpeedArea.ClearRecord();

        //在此添加AI
        if (GlobalStateKeeper.Instance.IsInState(GameState.UGC_BATTLE))
        {
            //不添加AI
        }
        else if (GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE))
        {
            gameObject.AddComponent<SoldierCmdControl>();
            if (GlobalStateKeeper.Instance.IsInState(GameState.ROBOT))
            {
                gameObject.AddComponent<AI_Robot>();
            }
            else
            {
                gameObject.AddComponent<OnlineUserCommander2D>();
                // Online human matches add position calibration only for these sync path types,
                // including the enum's zero value.
                if ((int)NetworkManager_F.SYNPATHTYPE == 0 || NetworkManager_F.SYNPATHTYPE == SynPointType.Type2 || NetworkManager_F.SYNPATHTYPE == SynPointType.Type3)
                {
                    gameObject.AddComponent<AutoPositionCalibrator>();
                }
            }
        }
        else
        {
            gameObject.AddComponent<SoldierCmdControl>();
            // Every mission type except Endless uses the normal AI.
            switch (MissionManager.Instance.CurMissionType)
            {
                case MissionType.Normal:
                    gameObject.AddComponent<AI_Normal>();
                    break;
                case MissionType.Endless:
                    gameObject.AddComponent<AI_Endless>();
                    break;
                case MissionType.ResourceLimit:
                    gameObject.AddComponent<AI_Normal>();
                    break;
                case MissionType.TimeLimit:
                    gameObject.AddComponent<AI_Normal>();
                    break;
                default:
                    gameObject.AddComponent<AI_Normal>();
                    break;
            }
        }

        // Listeners are removed in OnDestroy; without that, a later battle would call back into a
        // destroyed commander.
        Messenger.AddListener("GameEndEvent", OnGameEnd);
        Messenger<string>.AddListener("RemoteLevelLoaded", OnRemoteLevelLoaded);

        //提示用户输入失效，战斗开始后即开启
        UIManager.instance.blockInput = true;

        GlobalStateKeeper.Instance.EnterState(GameState.IN_BATTLE);
        // Read last, so anything called during Awake above must not use fightTimeKeeper yet.
        fightTimeKeeper = GetComponent<FightTimeKeeper>();
    }

    void Start()
    {
        StartCoroutine(_WaitingForFight());
    }
	
    /// <summary>
    /// Clears the player's live-unit list and releases the singleton, so the next battle scene
    /// builds a fresh commander.
    /// </summary>
    public void OnDestroy()
    {
        PlayerCommander2D.Instance.ClearLiveObject();
        _instance = null;
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
        Messenger<string>.RemoveListener("RemoteLevelLoaded", OnRemoteLevelLoaded);
    }
	
    /// <summary>
    /// Support units are dropped at the opponent's original born point, and normal units at the
    /// spawn point BornPointMgr picks for that unit code.
    /// </summary>
    public void CreateArmy(string _unitCode, bool isOri = false)
    { 
        if (DataUtil.IsSupport(_unitCode))
        {
            Vector3 _pos = BornPointMgr.Instance.GetOriBornPoint(false).position;
            CreateSupportAtPoint(_unitCode, _pos);
        }
        else
        { 
            Vector3 _pos = BornPointMgr.Instance.GetCreateNormalPoint(false, false, _unitCode);
            CreateNormalAtPoint(_unitCode, _pos);
        }
    }
	
    /// <summary>
    /// Only support units use _tarPos; normal units are still placed at the spawn point
    /// BornPointMgr picks for the code.
    /// </summary>
    public void CreateArmy(string _unitCode, Vector3 _tarPos)
    {
        if (DataUtil.IsSupport(_unitCode))
        {
            CreateSupportAtPoint(_unitCode, _tarPos);
        }
        else
        {
            Vector3 _pos = BornPointMgr.Instance.GetCreateNormalPoint(false, false, _unitCode);
            CreateNormalAtPoint(_unitCode, _pos);
        }
    }
	
    /// <summary>
    /// Unlike CreateArmy, both kinds of unit are placed at _initPoint, and the built units are
    /// handed back to the caller.
    /// </summary>
    public List<BasicUnit> CreateArmyAtPoint(string _unitCode, Vector3 _initPoint)
    {   
        List<BasicUnit> _army = null;
        if (DataUtil.IsSupport(_unitCode))
        { 
            _army = CreateSupportAtPoint(_unitCode, _initPoint);
        }
        else
        { 
            _army = CreateNormalAtPoint(_unitCode, _initPoint);
        }
        return _army;
    }
	
    private List<BasicUnit> CreateSupportAtPoint(string _unitCode, Vector3 _tarPos)
    {
        // Support codes containing "F1" are created without the marker smoke.
        if (!_unitCode.Contains("F1"))
        {
            ExplosionManager.instance.MakeMarkSmoke(DataUtil.GetVisableZ(_tarPos));
        }
        int _aiLevel = GlobalStateKeeper.Instance.AIUnitLevel;
        return ArmyBuilder.Inst.CreateSupport(false, _unitCode, _aiLevel, _tarPos);
    }
	
    private List<BasicUnit> CreateNormalAtPoint(string _unitCode, Vector3 _initPoint)
    {
        int _aiLevel = GlobalStateKeeper.Instance.AIUnitLevel;
        return ArmyBuilder.Inst.CreateNormal(false, _unitCode, _aiLevel, _initPoint, InitPointType.Origin);
    }

    /// <summary>
    /// Clears the defence and speed-area records at the end as well as in Awake, so none of them
    /// carry into the next battle.
    /// </summary>
    private void OnGameEnd()
    {
        fightTimeKeeper.EndFight();
        Defence.ClearRecord();
        EffectSpeedArea.ClearRecord();
    }

    public void ResetGameTime(int _gameTime)
    {
        fightTimeKeeper.ResetGameTime(_gameTime);
    }
}
