/*
 * Matchmaking wait screen for online PvP under the Photon, GameCenter and GooglePlay network
 * modes. OnBringIn shows it and starts a 45-second search through StartProg. Update then fills the
 * progress bar, and when time runs out it shows a "MATCH FAILED!" box and, in GooglePlay mode,
 * disconnects. When Show receives both players, it fills the opponent card and calls EndProg,
 * which stops the timer, blocks UI input and shows "CONNECTING...". StartGame later launches the
 * match after three seconds through the active network mode, once until isPhotonGameStarted is
 * cleared again. The back and close buttons dismiss the panel and tear down the connection for the
 * current mode.
 */
using System;
using UnityEngine;

public class NetWaitingPanel : BasePanel
{
    public PlayerCardItem myCard;
    public PlayerCardItem otherCard;
    public UIButton closeBtn;
    public UIButton backBtn;
    public UIProgressBar pgBar;
    public SpriteText titleText;
	private bool is_Master;
    public VirtualPlayer myself;
    public VirtualPlayer anotherPlayer;
    private string _roomName;
    public SpriteText waitingText;
    public GameObject beginTip;

    private float timerStartTime;
    private float timerEndTime;

    public bool isPhotonGameStarted = false;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null whenever no panel is alive.
    /// </summary>
    private static NetWaitingPanel _instance = null;

    #region Field

	public bool isMaster
	{
		get { return is_Master; }
		set { is_Master = value;}
	}
	
	public string RoomName
    {
        get { return _roomName; }
        set { _roomName = value; }
    }
    #endregion

    public static NetWaitingPanel Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
        // The component stays disabled until StartProg, so Update does not run before a search
        // begins.
        enabled = false;
        InitUIPanel();
        Messenger.AddListener("GameCenterAgain", GCAgain);
		Messenger.AddListener("PhotonFindMatchAgain", PhotonFindMatchAgain);
        beginTip.SetActive(false);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("GameCenterAgain", GCAgain);
		Messenger.RemoveListener("PhotonFindMatchAgain", PhotonFindMatchAgain);
        _instance = null;
    }

    private void PhotonFindMatchAgain()
    {
        // The retry only happens while still in a Photon room: it reopens the room, restarts the
        // room manager's timing and restarts the 45-second bar.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.open = true;
            PhotonNetworkRoomManager.inst.StartTiming();
            StartProg(45f);
        }

    }

    private void GCAgain()
    {
        // Restarts a quick game through GPGSController and restarts the 45-second bar.
        GPGSController.inst.StartQuickGame();
        StartProg(45f);
    }

    #region Animate_First_Center

    public void OnBringIn(Vector3 _tarPoint)
    {
        // A second bring-in while shown is ignored, so the mask handler is not added twice.
        if (isActive)
        {
            return;
        }

        isActive = true;

        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);

        MaskUI.OnMaskTap += OnMaskTap;
        OutUIMgr.Instance.EnqueuePanel(this);
        StartProg(45f);
        panel.BringIn();
    }

    private void OnMaskTap()
    {
        OnBtnClose();
    }

    #endregion

    /// <summary>
    /// Resets the view to the searching state, enables Update and unblocks input. For example,
    /// starting at Time.time 100 with 45 sets the end to 145, and at 122.5 the bar reads 0.5.
    /// </summary>
    private void StartProg(float time)
    {     

        beginTip.SetActive(false);

        enabled = true;

        UIManager.instance.blockInput = false;

        timerStartTime = Time.time;
        timerEndTime = timerStartTime + time;

        waitingText.gameObject.SetActive(true);
        waitingText.Text = "WAITING FOR OPPONENT..";
        titleText.Text = "FINDING MATCHES...";

        otherCard.gameObject.SetActive(false);
        myCard.gameObject.SetActive(true);
        closeBtn.gameObject.SetActive(true);
        backBtn.gameObject.SetActive(true);
        pgBar.gameObject.SetActive(true);

        myCard.Init(Player.Instance.playerName,Player.Instance.Level.ToString(),Player.Instance.Country);
    }

    private void EndProg()
    {
        // If pgBar is null, nothing is changed.
        if (pgBar == null)
        {
            return;
        }

        enabled = false;
        // Input stays blocked from here until the next StartProg.
        UIManager.instance.blockInput = true;

        // A value of -1 fails Update's timerStartTime > 0 check, which stops the bar.
        timerStartTime = timerEndTime = -1;
		
		pgBar.gameObject.SetActive(false);
        waitingText.gameObject.SetActive(false);

        otherCard.gameObject.SetActive(true);
        closeBtn.gameObject.SetActive(false);
        backBtn.gameObject.SetActive(false);

        titleText.Text = "CONNECTING...";

    }

    private void Update()
    {
        if (timerStartTime > 0)
        {
            if (Time.time < timerEndTime)
            {
                // Elapsed fraction of the search window, from 0 toward 1.
                pgBar.Value = (Time.time - timerStartTime) / (timerEndTime - timerStartTime);
            }
            else
            {
                OutUIMgr.Instance.ShowInfoBox("MATCH FAILED!", "PLEASE TRY LATER!", "AGAIN", string.Empty);

                if (GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
                {
                    GPGSController.inst.Disconnect();
                }

                // Disabling the component stops Update. The timer values are left as they were.
                enabled = false;
            }
        }

    }


    //联机准备 源于GameCenter和PHOTOM成功进入房间
    public void JoinedRoom(bool isAgain)
    {
        // Marks the local player ready (Photon only) and clears the started flag so the next
        // StartGame can run. A fresh Photon join picks the room name "myRoom" plus a number from 1
        // to 9998. A repeat join reopens the current room instead.
        OnBtnStart();

        isPhotonGameStarted = false;

        if(GameController.Instance.networkMode == GameController.NetworkMode.Photon)
        {
            if(isAgain == false)
            {
                _roomName = "myRoom" + UnityEngine.Random.Range(1, 9999);
            }
            else
            {
                PhotonNetwork.room.open = true;
            }
        }

        // The other player is refreshed in every network mode, not just Photon.
        PhotonNetworkRoomManager.inst.RefreshOtherPlayer();
    }

    //离开房间信息栏
    public void LeftRoom(string error = "Room connection error!")
    {
        // The error text is upper-cased. With no argument, the default message is shown.
        OutUIMgr.Instance.ShowInfoBox("CONNECTION FAILED!", error.ToUpper(), "OK", string.Empty);
    }

    #region Transitions_Common

    /// <summary>
    /// Runs only once per showing. It stops the timer and removes the mask handler. After the
    /// transition, TransitionDelegate removes the mask, parks the panel at DisappearPosition and
    /// dequeues it from OutUIMgr.
    /// </summary>
    public override void OnDismiss()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
        enabled = false;

        timerStartTime = timerEndTime = -1;
        beginTip.SetActive(false);

        MaskUI.OnMaskTap -= OnMaskTap;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
        
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

    #endregion

    /// <summary>
    /// Setting enabled = false also triggers this if the component was enabled, as in EndProg,
    /// OnDismiss, the timeout branch and the button handlers. So the players stored by Show are
    /// cleared again as soon as Show calls EndProg.
    /// </summary>
    private void OnDisable()
    {
        myself = null;
        anotherPlayer = null;
    }
    
    #region Button
    public void OnBtnStart()
    {
        if(GameController.Instance.networkMode == GameController.NetworkMode.Photon)
        {
            PhotonNetworkRoomManager.inst.SetIsReady(true);
        }
    }

    public void StartGame()
    {
        // CancelInvoke drops any pending GameStart, so each call within three seconds restarts the
        // delay.
        CancelInvoke();
        Invoke("GameStart", 3f);
    }

    private void GameStart()
    {
        // Makes the launch happen at most once until JoinedRoom, OnBtnBack or OnBtnClose clear the
        // flag.
        if (isPhotonGameStarted)
        {
            return;
        }

        isPhotonGameStarted = true;

        Debug.Log(GameController.Instance.networkMode);
        if (GameController.Instance.networkMode == GameController.NetworkMode.Photon)
        {
            // In Photon mode the room manager always starts "NetLevel01". In GameCenter and
            // GooglePlay modes, only the master side calls StartGame.
            PhotonNetworkRoomManager.inst.StartGame("NetLevel01");
        }
        else if (GameController.Instance.networkMode == GameController.NetworkMode.GameCenter)
        {
            if (GCSessionController.inst.isMasterServer)
            {
                GCSessionController.inst.StartGame();
            }
        }
        else if(GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
        {
            if (GPGSController.inst.isMasterServer)
            {
                GPGSController.inst.StartGame();
            }    
        }
    }

    private void OnLeftRoom()
    {
        OnDismiss();

        OutUIMgr.Instance.GoToConnectingPanel(false);
    }

    private void OnBtnBack()
    {
        // Clears the flag before dismissing, so a later match can start again.
        isPhotonGameStarted = false;

        OnDismiss();

        // Photon leaves the room if it is in one and returns to the connecting panel. GameCenter
        // disconnects if connected, otherwise cancels matchmaking. GooglePlay disconnects. Both
        // GameCenter and GooglePlay then go to the GC PvP panel.
        if (GameController.Instance.networkMode == GameController.NetworkMode.Photon)
        {
            if (PhotonNetwork.room != null)
            {

                PhotonNetworkRoomManager.inst.LeaveRoom();
            }

            OutUIMgr.Instance.GoToConnectingPanel(false);
           
        }
        else if (GameController.Instance.networkMode == GameController.NetworkMode.GameCenter)
        {
            if (GCSessionController.inst._isConnected)
            {
                GCSessionController.inst.Disconnect();
            }
            else
            {
                GCSessionController.inst.CancelFindMatch();
            }

            OutUIMgr.Instance.GotoGCPvpPanel();
        }
        else if(GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
        {
            GPGSController.inst.Disconnect();
            
            OutUIMgr.Instance.GotoGCPvpPanel();
                
        }

        enabled = false;
    }

    private void OnBtnClose()
    {
        isPhotonGameStarted = false;
        OnDismiss();

        // Photon is disconnected whenever it is connected, whatever the network mode. Unlike the
        // back button, no other panel is opened.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        if (GameController.Instance.networkMode == GameController.NetworkMode.GameCenter)
        {
            if (GCSessionController.inst._isConnected)
            {
                GCSessionController.inst.Disconnect();
            }
            else
            {
                GCSessionController.inst.CancelFindMatch();
            }
        }

        enabled = false;
    }

    #endregion

	/// <summary>
	/// Stores both players and sets the master flag from the current mode's backend. Without a
	/// local player, nothing else happens. Without a remote player, the search keeps running. With
	/// both, the panel fills the opponent card, shows the begin tip and switches to the connecting
	/// state.
	/// </summary>
	public void Show(VirtualPlayer _myself, VirtualPlayer remotePlayer)
	{
        myself = _myself;
        anotherPlayer = remotePlayer;

		if (myself == null) return;
		
		if(GameController.Instance.networkMode == GameController.NetworkMode.Photon)
		{
		    is_Master = PhotonNetwork.player.isMasterClient;
        }
		else if(GameController.Instance.networkMode == GameController.NetworkMode.GameCenter)
		{
			isMaster = GCSessionController.inst.isMasterServer;
		}
        else if(GameController.Instance.networkMode == GameController.NetworkMode.GooglePlay)
        {
            isMaster = GPGSController.inst.isMasterServer;
        }

        if (anotherPlayer == null)
        {
            return;
        }

        otherCard.Init(anotherPlayer.PlayerName, anotherPlayer.Level.ToString(), anotherPlayer.Country);
        beginTip.SetActive(true);
        EndProg();



    }

    /// <summary>
    /// Returns to the searching state with a fresh 45-second timer and the opponent card hidden.
    /// </summary>
    public void ClearShow()
    {
        StartProg(45f);
    }

}
