/*
 * Manages a two-player session over GKSessionBinding. Each side sends its player info to the peer,
 * and the master peer starts the shared battle. A ping/reply heartbeat catches a peer that has
 * gone silent. Messages go out through GKSessionBinding.SendMessageToAllPeersReliably with this
 * object's name and a receiver method name such as ReceiveUserInfoFromRemote. Connection failures
 * and peer loss both clear RemotePlayerManager's remote flag. Disconnected also ends the session
 * and, outside state 256, dismisses the waiting panel, unblocks input and shows the connect-failed
 * box.
 */
using UnityEngine;
using System.Collections;

public class GCSessionController : MonoBehaviour {
    public float connectedTime;
    public bool _isConnected;
    /// <summary>
    /// This side starts the game and tells the peer to load the battle only while this is true.
    /// </summary>
    public bool isMasterServer=true;
    /// <summary>
    /// Heartbeat flag: ReceiveReply, StartCheck and CancelCheck set it, and sending a ping clears
    /// it. If it is still false on the next CheckConnect tick, the peer counts as lost.
    /// </summary>
    private bool receiveReplyCheckConnectMessage;

	public VirtualPlayer playerInfo;
	public VirtualPlayer remotePlayerInfo;
    
    // Singleton
    private static GCSessionController _instance = null;
    /// <summary>
    /// Returns the instance set in Awake, or else searches the scene for one. If none exists it
    /// logs an error and returns null.
    /// </summary>
    public static GCSessionController inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GCSessionController)) as GCSessionController;

                if (_instance == null)
                {
                    Debug.LogError("Could not locate a GKSessionController object. You have to have exactly one GCSessionController in the scene.");
                }
            }
            return _instance;
        }
    }

    #region Unity lifecycle

    /// <summary>
    /// Assigns without checking, so with several instances the last one to wake becomes the
    /// singleton.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }
    void OnEnable()
    {

    }


    void OnDisable()
    {
	
    }
    #endregion

    #region Event Handlers

    public void FindMatchFailed (string error)
    {
        OutUIMgr.Instance.ShowInfoBox("MATCH FAILED!", "PLEASE TRY LATER!", "AGAIN", string.Empty);
    }
	


    public void FindMatchFinished(int count)
    {
        Debug.Log ("findMatchFinished with expected count: " + count);

    }


    void MatchmakerFailedEvent (string error)
    {
        ConnectFailed();
    }

    void PlayerConnectionFailed(string error)
    {
        ConnectFailed();
    }

    void InviteRequestWasReceived()
    {
        Debug.Log("inviteRequestWasReceived");
        ShowInvite();
    }

    void MatchmakerFoundMatch (int expectedPlayerCount)
    {
    }

    void PlayerConnected (string playerId)
    { }

    void PlayerDisconnected (string playerId)
    {
        Disconnected();
    }

    #endregion
    
    #region callbacks

    /// <summary>
    /// Marks the remote side disconnected and stops every coroutine on this object, including a
    /// pending ReceiveUserInfoFromRemote_C wait. It then shows the failure box when OutUIMgr.Exit()
    /// returns true.
    /// </summary>
    private void ConnectFailed()
    {
        RemotePlayerManager.Inst.SetRemoteConnect(false);
        StopAllCoroutines();
        if (OutUIMgr.Exit())
        {
            OutUIMgr.Instance.ShowConnectFailedBox();
        }
    }

	/// <summary>
	/// Disconnect runs first, so the heartbeat and coroutines stop before any UI changes. The
	/// waiting panel is dismissed and input unblocked only outside state 256 and when
	/// OutUIMgr.Exit() is true.
	/// </summary>
	private void Disconnected()
    {
		Disconnect();
        RemotePlayerManager.Inst.SetRemoteConnect(false);
        bool isInBattle = GlobalStateKeeper.Instance.IsInState(256);
        
        if (!isInBattle && OutUIMgr.Exit()){
            if (NetWaitingPanel.Instance != null) NetWaitingPanel.Instance.OnDismiss();
            UIManager.instance.blockInput = false;
            OutUIMgr.Instance.ShowConnectFailedBox();
        }
        
    }
    #endregion
    #region Message Method
    /// <summary>
    /// Cancels the heartbeat, stops coroutines and clears _isConnected before closing the binding's
    /// session.
    /// </summary>
    public void Disconnect()
    {
        Debug.Log("GCSession Disconnect");
        CancelCheck();
        StopAllCoroutines();
        _isConnected = false;
        GKSessionBinding.Disconnect();
    }
    /// <summary>
    /// Snapshots the local player with its exported tech system, marks it ready and sends its
    /// string form to the peer's ReceiveUserInfoFromRemote.
    /// </summary>
    private void SendInfoToRemote()
    {

        playerInfo = new VirtualPlayer(Player.Instance);
        playerInfo.TechSys = TechnologyManager.Instance.ExportTechSystem();
        playerInfo.IsReady = true;
        GKSessionBinding.SendMessageToAllPeersReliably(gameObject.name, "ReceiveUserInfoFromRemote", playerInfo.ToString());


    }

    private void ReceiveUserInfoFromRemote(string param)
    {
        StartCoroutine(ReceiveUserInfoFromRemote_C(param));
    }

    /// <summary>
    /// Waits a frame at a time until _isConnected is true, so info that arrives early is held back.
    /// Disconnect or ConnectFailed end this wait through StopAllCoroutines.
    /// </summary>
    private IEnumerator ReceiveUserInfoFromRemote_C(string param) {
        Debug.Log("Receive Info From Remote1 : " + param);
        
        while(!_isConnected) yield return null;
        Debug.Log("Receive Info From Remote : " + param);
        OutUIMgr.Instance.HideAllExceptNetWaitingPanel();
        OutUIMgr.Instance.GotoRoomPrepare();
        // Starts the heartbeat: the first ping goes out after 10 seconds, then one every 20
        // seconds.
        StartCheck(10);
        
        remotePlayerInfo = new VirtualPlayer(param);
        // If this side never sent its own info, a ready snapshot is built here so the readiness
        // check below has both players.
        if (playerInfo == null) {
            playerInfo = new VirtualPlayer(Player.Instance);
            playerInfo.TechSys = TechnologyManager.Instance.ExportTechSystem();
            playerInfo.IsReady = true;
        }
        Debug.Log("Receive UserInfo From Remote : MyInfo-" + playerInfo.ToString() + "  RemoteInfo-" + remotePlayerInfo);
        Debug.Log(playerInfo.IsReady && remotePlayerInfo.IsReady);
        // Both sides show the waiting panel, but only the master starts the game, and it does so
        // before Show is called.
        if (playerInfo.IsReady && remotePlayerInfo.IsReady&& isMasterServer)
        {
            NetWaitingPanel.Instance.StartGame();
        }
        NetWaitingPanel.Instance.Show(playerInfo, remotePlayerInfo);
    }

    /// <summary>
    /// The peer is told first; then the local battle is prepared with true and the scene is loaded.
    /// The peer runs ReceiveStartGameFromMaster, which prepares with false.
    /// </summary>
    public void StartGame()
    {

        Debug.Log("StartGame");

        StartGameToRemote();
		BattleManager.Inst.PrepareNetBattle(GameController.Instance.networkMode, true);
        LoadingUtil._inst.LoadScene("NetLevel01");
    }
    private void StartGameToRemote()
    {
        if (isMasterServer)
        {

            // The current mission travels as the message parameter.
            GKSessionBinding.SendMessageToAllPeersReliably(gameObject.name, "ReceiveStartGameFromMaster", MissionManager.Instance.CurMission);
        }
    }

    private void ReceiveStartGameFromMaster(string param) {
        Debug.Log("ReceiveStartGameFromMaster");
        BattleManager.Inst.PrepareNetBattle(GameController.Instance.networkMode, false);
        LoadingUtil._inst.LoadScene("NetLevel01");
    }

    #endregion

    #region Timer Method
    /// <summary>
    /// CheckConnect runs after time seconds and then every 20 seconds. The flag starts true, so the
    /// first tick sends a ping instead of disconnecting. Example with StartCheck(10): at 10 s a
    /// ping is sent and the flag is cleared; a reply sets it again; with no reply by 30 s,
    /// Disconnected runs.
    /// </summary>
    public void StartCheck(float time)
    {
        receiveReplyCheckConnectMessage = true;
        InvokeRepeating("CheckConnect", time, 20);
    }

    public void CancelCheck()
    {
        Debug.Log("CancelCheck");
        receiveReplyCheckConnectMessage = true;
        CancelInvoke("CheckConnect");
        
    }

    /// <summary>
    /// Each tick either ends the session, when the previous ping went unanswered, or sends a new
    /// ping stamped with realtimeSinceStartup.
    /// </summary>
    private void CheckConnect()
    {
        if (!receiveReplyCheckConnectMessage)
        {
            Debug.Log("XXXXXXXX  Manual  Disconnect");
            Disconnected();
        }
        else
        {
            receiveReplyCheckConnectMessage = false;


            GKSessionBinding.SendMessageToAllPeersReliably(gameObject.name, "ReplyCheckConnect", Time.realtimeSinceStartup.ToString());
        }
    }

    /// <summary>
    /// Runs on the peer that received the ping and echoes its timestamp back as ReceiveReply.
    /// </summary>
    private void ReplyCheckConnect(string param)
    {
        GKSessionBinding.SendMessageToAllPeersReliably(gameObject.name, "ReceiveReply", param);
    }

    /// <summary>
    /// Only the arrival of the reply matters; the echoed timestamp is not read.
    /// </summary>
    private void ReceiveReply(string param)
    {
        receiveReplyCheckConnectMessage = true;
    }


    #endregion

    #region Normal Method
    /// <summary>
    /// Maps Player.Instance.Level to a bracket: below 0 gives 0, 0–8 gives 1, 9–16 gives 2, 17–24
    /// gives 3, 25–40 gives 4, 41–60 gives 5 and above 60 gives 6. For example, level 30 fails the
    /// checks up to 24 and stops at the 40 branch, giving 4.
    /// </summary>
    private uint GetLevelGroup() {
        int level=Player.Instance.Level;
        uint group = 0;
        if (level < 0)
        {
            group = 0;
        }
        else if (level <= 8)
        {
            group = 1;
        }
        else if (level <= 16)
        {
            group = 2;
        }
        else if (level <= 24)
        {
            group = 3;
        }
        else if (level <= 40)
        {
            group = 4;
        }
        else if (level <= 60)
        {
            group = 5;
        }
        else
        {
            group = 6;
        }

        return group;
    }
    #endregion

    #region OutGamePlay

    public void FindMatch()
    {

    }
    public void ShowInvite()
    {

    }

    /// <summary>
    /// Cancels a pending programmatic match request through GameCenterMultiplayerBinding.
    /// </summary>
    public void CancelFindMatch()
    {
        Debug.Log("GCSession CancelFindMatch");
        GameCenterMultiplayerBinding.cancelProgrammaticMatchRequest();
    }
    #endregion
}
