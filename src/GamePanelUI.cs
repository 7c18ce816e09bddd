/*
 * Controls the in-game HUD, reached through the static Inst, which is assigned in Start. It tracks
 * whether a game is playing through the GameStartEvent and GameEndEvent broadcasts, and the pause
 * and speed-up handlers act only while one is. The pause panel is created from Resources the first
 * time it is needed, and a help view is shown once after loading completes. Cash and experience
 * texts refresh from PlayerCommander2D broadcasts while the component is enabled. When the
 * application is paused during a fight, it notifies the online peer according to the connection
 * state and may bring up the local pause panel.
 */
using UnityEngine;

// UI控制器
public class GamePanelUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so Inst returns null until this component's Start has
    /// run.
    /// </summary>
    private static GamePanelUI _inst = null;
    public static GamePanelUI Inst
    {
        get
        {
            return _inst;
        }
    }
    public SpriteText text_cash;
    public SpriteText text_expValue;

    private bool isGamePlaying;

    /// <summary>
    /// Applied only on phone devices, placing the pause panel 40 units below this object.
    /// </summary>
    public Vector3 downOffset = new Vector3(0f, -40f, 0f);

    protected GamePausePanel pausePanel;

    /// <summary>
    /// Reports false while the pause panel has never been created.
    /// </summary>
    public bool IsPausePanelActive
    {
        get
        {
            if (pausePanel == null)
            {
                return false;
            }
            return pausePanel.IsActive;
        }
    }

    /// <summary>
    /// Ignored unless a game is playing. The GameSpeedChange broadcast lets listeners such as the
    /// top-right bar reset their speed-up effect.
    /// </summary>
    private void OnTapPause()
    {
        if (!isGamePlaying)
        {
            return;
        }

        GotoPausePanel(false);


        Messenger.Broadcast("GameSpeedChange");
    }

    /// <summary>
    /// The pause panel must already exist, created by GotoPausePanel, before this is called.
    /// </summary>
    public void DismissPuasePanel()
    {
        pausePanel.OnDismiss();
    }

    /// <summary>
    /// Does nothing while paused (time scale 0). Otherwise any scale other than 1 becomes 1, so the
    /// toggle always lands on 1 or 2.
    /// </summary>
    private void OnTapSpeedUp()
    {
        if (!isGamePlaying || Time.timeScale == 0)
        {
            return;
        }
        Time.timeScale = (Time.timeScale == 1) ? 2 : 1;
        Messenger.Broadcast("GameSpeedChange");


    }

    /// <summary>
    /// The panel is created once and parented under this object. When the fight panel is locked the
    /// panel is still created but not brought in. isHelp is passed through to choose the help view.
    /// </summary>
    public void GotoPausePanel(bool isHelp)
    {
        //set pausepanel in phone
        if (pausePanel == null)
        {
            pausePanel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefab/UI/InGame/GamePausePanel"))).GetComponent<GamePausePanel>();
            pausePanel.transform.parent = transform;
        }
        //to make sure the panel will not leper on the screen
        if (!GameUIMgr.IsFightPanelLocked)
        {
            if (GameController.Instance.deviceModel == DeviceModel.Phone)
            {
                pausePanel.OnBringIn(transform.position + downOffset, isHelp);
            }
            else
            {
                pausePanel.OnBringIn(transform.position, isHelp);
            }
        }
    }

    #region 事件通知

    void Awake()
    {
        // These game-flow listeners live for the object's whole life; the coin and experience
        // listeners are tied to enable and disable instead.
        Messenger.AddListener("GameStartEvent", OnGameStart);
        Messenger.AddListener("GameEndEvent", OnGameEnd);
        Messenger.AddListener("LoadingCompleted", LoadingCompleted);
    }

    // Use this for initialization
    void Start()
    {
        isGamePlaying = false;
        text_expValue.Text = "0";

        _inst = this;
        // Fills the cash text immediately, before any RefreshBuildCoin broadcast arrives.
        OnCoinRefresh();
    }


    /// <summary>
    /// Real time since startup at the most recent application pause. It is read on resume to
    /// measure how long the app was in the background.
    /// </summary>
    private float enterPauseTime;
    void LoadingCompleted()
    {
        ShowHelp();
        
    }

    void ShowHelp()
    {

        // Help appears at most once. It is recorded as shown before the panel opens, and only
        // after the tutorial has been tried and the guide completed.
        if (PersistentDataHelper.IsTriedTutorial() && PersistentDataHelper.isCompletedGuide() && !PersistentDataHelper.isShownHelp())
        {
            PersistentDataHelper.RecordShownHelp();
            GotoPausePanel(true);
        }
    }

    void OnEnable()
    {
        Messenger.AddListener("RefreshBuildCoin", OnCoinRefresh);
        Messenger.AddListener("SetUnitExpGain", OnSetUnitExpGain);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("RefreshBuildCoin", OnCoinRefresh);
        Messenger.RemoveListener("SetUnitExpGain", OnSetUnitExpGain);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("GameStartEvent", OnGameStart);
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
        Messenger.RemoveListener("LoadingCompleted", LoadingCompleted);
    }


    private void OnApplicationPause(bool _paused)
    {
        bool isFight = GlobalStateKeeper.Instance.IsInState(32);
        bool isOnline = GlobalStateKeeper.Instance.IsInState(2);
        bool isRobot = GlobalStateKeeper.Instance.IsInState(128);


        // Recorded on every pause, fight or not, so a later resume always has a pause time to
        // compare against.
        if (_paused)    // record the time
        {
            enterPauseTime = Time.realtimeSinceStartup;
        }
        if (isFight)
        {


            // Decides whether the local pause panel is shown. It starts as the pause flag and is
            // cleared for online games that have lost their connection.
            bool isEffectPause = _paused;
            if (isOnline && !isRobot)  //联机作弊捣乱
            {
                if (_paused)
                {
                    if (GlobalStateKeeper.Instance.IsInState(16))  //wifi联机时的暂停
                    {
                        NetworkManager_F.Instance.SendFightingPaused(_paused);
                        PhotonNetwork.SendOutgoingCommands();
                    }
                    else if (GlobalStateKeeper.Instance.IsInState(1024))  //gpgs联机时的暂停
                    {
                        GPGSController.inst.Disconnect();
                    }

                    else if (GlobalStateKeeper.Instance.IsInState(4))  //blue联机时的暂停
                    {
                        NetworkManager_F.Instance.SendFightingPaused(_paused);
                    }
                }
                else
                {

                    if (GlobalStateKeeper.Instance.IsInState(16))
                    {
                        NetworkManager_F.Instance.SendFightingPaused(_paused);
                        
                    }
                    else if (GlobalStateKeeper.Instance.IsInState(1024))
                    {
                        GPGSController.inst.Disconnected();
                    }
                    else if (GlobalStateKeeper.Instance.IsInState(4))
                    {
                        NetworkManager_F.Instance.SendFightingPaused(_paused);
                    }
                }

                // After the notifications above, the connection may have dropped; a disconnected
                // online game skips the local pause.
                if (!GlobalStateKeeper.Instance.IsConnected)  //此时可能因为其他原因断开连接
                {
                    isEffectPause = false;
                }
            }

            // Resuming never calls OnTapPause, because isEffectPause is false when _paused is
            // false. OnTapPause still returns early if no game is playing.
            if (isEffectPause)
            {
                OnTapPause();
            }

            if (isOnline && isRobot)
            {
                Debug.LogError("isOnline && isRobot :" + _paused +"enterPauseTime " + enterPauseTime+"    "+Time.realtimeSinceStartup);
                // Against a robot, a background stay longer than 8 s ends the robot wait on
                // resume. The pause time and the check both use real time since startup.
                if (!_paused && Time.realtimeSinceStartup - enterPauseTime > 8)
                {
                    Debug.LogError("now :" + Time.realtimeSinceStartup+"                        enterPauseTime: "+ enterPauseTime);
                    RobotWaitEnd();
                }
            }
        }

    }

    void RobotWaitEnd()
    {
        // Delegates the robot time-out to FightingManager.
        FightingManager.Inst.RobotWaitTimeOut();
    }

    #endregion
    private void OnCoinRefresh()
    {
        // Displays current coins over the limit, for example "35/100".
        text_cash.Text = PlayerCommander2D.Instance.GetBuildCoint().ToString() + "/" + PlayerCommander2D.Instance.BuildCoinLimit.ToString();
    }
    private void OnSetUnitExpGain()
    {
        int exp = PlayerCommander2D.Instance.TotalUnitExpGain;
        text_expValue.Text = exp.ToString();
    }


    #region GameScene-GamePlay
    private void OnGameStart()
    {
        isGamePlaying = true;
    }

    private void OnGameEnd()
    {
        isGamePlaying = false;
        // Resetting the time scale keeps a 2x speed-up from carrying past the end of the game.
        Time.timeScale = 1;
    }
    #endregion
}
