/*
 * Runs a two-player Google Play Games real-time room on Android. GPGManager events are hooked
 * while the component is enabled, and a peer count of two or more marks the session connected.
 * Each side then sends its player info and picks a master, exchanging JSON messages that name a
 * method on this object. Incoming messages are checked against the object name and a fixed method
 * whitelist before SendMessage invokes them. The master starts the battle for both sides. A peer
 * count falling to one, a room disconnect or a missed heartbeat reply goes through Disconnected,
 * which leaves the room and may show the connect-failed box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayV5;


public class GPGSController : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null once the object is destroyed.
    /// </summary>
    public static GPGSController inst = null;
    public float connectedTime;

	private VirtualPlayer playerInfo;
	public VirtualPlayer remotePlayerInfo;
    public bool _isConnected;
    /// <summary>
    /// Recomputed in Connected from the participant ID hashes; decides which side starts the game.
    /// </summary>
    public bool isMasterServer=true;
    /// <summary>
    /// Heartbeat flag: a reply, StartCheck or CancelCheck sets it, and sending a ping clears it. If
    /// it is still false at the next tick, the session ends.
    /// </summary>
    private bool receiveReplyCheckConnectMessage;
    void Awake()
    {
        inst = this;
    }

    void OnDestroy(){
        inst = null;
    }

    // Use this for initialization
    void Start () {
       
    }

    /// <summary>
    /// Events are hooked only on Android. OnDisable removes exactly the same set, so a disabled
    /// controller receives no GPGManager events.
    /// </summary>
    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GPGManager.PeerDeclined += onPeerDeclined;
            GPGManager.PeerLeft += onPeerLeft;
            GPGManager.PeersDisconnected += onPeersDisconnected;
            GPGManager.PeersConnected += onPeersConnected;
            GPGManager.RealTimeMessageReceived += onRealTimeMessageReceived;

            GPGManager.RoomJoinedOrCreated += onRoomJoinedOrCreated;

            GPGManager.DisconnectedFromRoom += onDisconnectedFromRoom;
            GPGManager.LeftRoom += onLeftRoom;

            GPGManager.RoomConnectedFailed += onRoomConnectedFailed;
            GPGManager.RoomCreatedFailed += onRoomCreatedFailed;
            GPGManager.JoinedRoomFailed += onJoinedRoomFailed;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GPGManager.PeerDeclined -= onPeerDeclined;
            GPGManager.PeerLeft -= onPeerLeft;
            GPGManager.PeersDisconnected -= onPeersDisconnected;
            GPGManager.PeersConnected -= onPeersConnected;
            GPGManager.RealTimeMessageReceived -= onRealTimeMessageReceived;

            GPGManager.RoomJoinedOrCreated -= onRoomJoinedOrCreated;

            GPGManager.DisconnectedFromRoom -= onDisconnectedFromRoom;
            GPGManager.LeftRoom -= onLeftRoom;

            GPGManager.RoomConnectedFailed -= onRoomConnectedFailed;
            GPGManager.RoomCreatedFailed -= onRoomCreatedFailed;
            GPGManager.JoinedRoomFailed -= onJoinedRoomFailed;
        }
    }


    #region GPGSCallBack
    public void onRoomJoinedOrCreated()
    {
        Debug.Log("--------------onRoomCreatedOrJoined");
    }
    /// <summary>
    /// A count of one or less means only this player remains. For example, when the peer declines
    /// in a two-player room, 1 remains and the session ends.
    /// </summary>
    public void onPeerDeclined(int playersConnected)
    {
        if (playersConnected <= 1)
        {
            Disconnected();
        }
    }

    public void onPeerLeft(int playersConnected)
    {
        if (playersConnected <= 1)
        {
            Disconnected();
        }
        Debug.Log("--------------onPeerLeft: " + playersConnected);
    }

    public void onPeersDisconnected(int playersConnected)
    {
        if (playersConnected <= 1)
        {
            Disconnected();
        }
        Debug.Log("--------------onPeersDisconnected: " + playersConnected);
    }

    /// <summary>
    /// Connected runs only once at least two participants are present.
    /// </summary>
    public void onPeersConnected(int playersConnected)
    {
        if (playersConnected >= 2)
        {
            Connected();
        }
        Debug.Log("--------------onPeersConnected: " + playersConnected);
    }

    public void onDisconnectedFromRoom()
    {
        Debug.Log("--------------onDisconnectedFromRoom");
        Disconnected();
    }

    public void onLeftRoom()
    {
        Debug.Log("--------------onLeftRoom");
    }
    #region GPGSRTM
    /// <summary>
    /// The only method names a remote message may invoke; any other name is logged and dropped.
    /// </summary>
    private static readonly HashSet<string> remoteMethods = new HashSet<string> {
        "ReceiveUserInfoFromRemote",
        "ReplyCheckConnect",
        "ReceiveReply",
        "ReceiveStartGameFromMaster"
    };

    /// <summary>
    /// Expects JSON with gameObject, method and param keys, as built by
    /// SendMessageToAllPeerReliable, and ignores messages for another object name. Unity's
    /// SendMessage then calls the named method on this game object's components, private methods
    /// included, with param as its only argument.
    /// </summary>
    public void onRealTimeMessageReceived(string s, string message)
    {
        Hashtable messageHashTable = MiniJsonExtensions.hashtableFromJson(message);
        if (messageHashTable["gameObject"].ToString() == gameObject.name)
        {
            string method = messageHashTable["method"].ToString();
            if (!remoteMethods.Contains(method))
            {
                Debug.Log("--------------Ignored message method: " + method);
                return;
            }
            SendMessage(method, messageHashTable["param"].ToString());
        }

    }
    #endregion

    public void onRoomCreatedFailed(string error)
    {
        Debug.Log("--------------Room created failed, error: " + error);
        ConnectFailed();
    }

    public void onRoomConnectedFailed(string error)
    {
        Debug.Log("--------------Room connected failed, error: " + error);
        ConnectFailed();
    }


    public void onJoinedRoomFailed(string error)
    {
        Debug.Log("--------------Room joined failed, error: " + error);
        ConnectFailed();
    }
    #endregion


    #region CallBack
    /// <summary>
    /// Marks the remote side disconnected and, when OutUIMgr.Exit() is true, shows the failure box.
    /// The room and the heartbeat are left as they are.
    /// </summary>
    private void ConnectFailed() {
        RemotePlayerManager.Inst.SetRemoteConnect(false);
        if (OutUIMgr.Exit())
        {
            OutUIMgr.Instance.ShowConnectFailedBox();
        }
    }
    /// <summary>
    /// Off Android nothing happens. On Android it records the mode and connect time, finds the
    /// peer, decides the master role and sends this player's info.
    /// </summary>
    private void Connected() {
        if (Application.platform == RuntimePlatform.Android)
        {
            GameController.Instance.networkMode=GameController.NetworkMode.GooglePlay;
            _isConnected = true;
            connectedTime = Time.realtimeSinceStartup;
            string myPeerId = GPGManager._inst.GetOwnParticipantID();
            Debug.Log("myPeerId : " + myPeerId);
            Debug.Log("ParticipantIDs : "+GPGManager._inst.GetParticipantIDs().Length);
            string peerId = "";
            // Takes the first participant ID that is not this player's own as the peer.
            foreach(string id in GPGManager._inst.GetParticipantIDs()){
				Debug.Log(id);
                if (id != myPeerId)
                {
                    peerId = id;
                    break;
                }
            }

            // Both sides run this comparison with the IDs swapped, so they get opposite roles. For
            // example, if this ID hashes to 120 and the peer's to 45, this side becomes master,
            // and the peer, testing 45 > 120, does not.
            if (myPeerId.GetHashCode() > peerId.GetHashCode())
            {
                isMasterServer = true;
            }
            else isMasterServer = false;
            // Info is sent only after the role is set, because receiving it on the master can
            // start the game.
            SendInfoToRemote();

            RemotePlayerManager.Inst.SetRemoteConnect(true);
        }
	}

    private void SendInfoToRemote() {
		playerInfo = new VirtualPlayer(Player.Instance);
        playerInfo.TechSys = TechnologyManager.Instance.ExportTechSystem();
        playerInfo.IsReady = true;
        SendMessageToAllPeerReliable(gameObject.name, "ReceiveUserInfoFromRemote", playerInfo.ToString());
        
    }

    /// <summary>
    /// Hides the out-game UI, opens room preparation and starts the heartbeat, with the first ping
    /// after 10 seconds and then every 20. A missing local snapshot is built here. When both
    /// players are ready, the master starts the game before the waiting panel is shown.
    /// </summary>
    private void ReceiveUserInfoFromRemote(string param) {
        OutUIMgr.Instance.HideAll();
        OutUIMgr.Instance.GotoRoomPrepare();
		StartCheck(10);
		remotePlayerInfo = new VirtualPlayer(param);
        if (playerInfo == null)
        {
            playerInfo = new VirtualPlayer(Player.Instance);
            playerInfo.TechSys = TechnologyManager.Instance.ExportTechSystem();
            playerInfo.IsReady = true;
        }

		if(playerInfo.IsReady && remotePlayerInfo.IsReady&&isMasterServer) {
            NetWaitingPanel.Instance.StartGame();
        }
        NetWaitingPanel.Instance.Show(playerInfo, remotePlayerInfo);
	}


    /// <summary>
    /// Does nothing off Android. Disconnect runs first to stop the heartbeat and leave the room.
    /// The waiting panel, input block and failure box are handled only outside state 256 and when
    /// OutUIMgr.Exit() is true.
    /// </summary>
    public void Disconnected()
    {
        if (Application.platform == RuntimePlatform.Android)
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
        
    }

    /// <summary>
    /// Calls CheckConnect after time seconds and then every 20 seconds. The flag starts true, so
    /// the first tick pings instead of disconnecting.
    /// </summary>
    public void StartCheck(float time)
    {
        receiveReplyCheckConnectMessage = true;
        InvokeRepeating("CheckConnect", time, 20);
    }

    public void CancelCheck()
    {
        receiveReplyCheckConnectMessage = true;
        CancelInvoke("CheckConnect");

    }

    /// <summary>
    /// Example after StartCheck(10): at 10 s the flag is true, so it is cleared and a ping carrying
    /// realtimeSinceStartup goes out. The peer's ReplyCheckConnect echoes it as ReceiveReply, which
    /// sets the flag again. If no reply has arrived by 30 s, Disconnected runs.
    /// </summary>
    private void CheckConnect()
    {
        if (!receiveReplyCheckConnectMessage)
        {
            Debug.Log("XXXXXXXX  Manual  Disconnect");
            Disconnected();
        }
        else {
            receiveReplyCheckConnectMessage = false;
            SendMessageToAllPeerReliable(gameObject.name, "ReplyCheckConnect", Time.realtimeSinceStartup.ToString());
        }
    }

    /// <summary>
    /// Runs on the pinged peer and sends the timestamp straight back.
    /// </summary>
    private void ReplyCheckConnect(string param){
        SendMessageToAllPeerReliable(gameObject.name, "ReceiveReply", param);
    }

    private void ReceiveReply(string param){
        receiveReplyCheckConnectMessage = true;
    }

    

    #region PublicMethods
    /// <summary>
    /// Wraps the call in the gameObject/method/param JSON that onRealTimeMessageReceived unpacks,
    /// then sends it to every other participant.
    /// </summary>
    public void SendMessageToAllPeerReliable(string gameObjectName, string methodName, string param)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("gameObject", gameObjectName);
        dictionary.Add("method", methodName);
        dictionary.Add("param", param);
        SendMessageToAllPeerReliable(MiniJSON.jsonEncode(dictionary));
        
    }
    public void SendMessageToAllPeerUnReliable(string gameObjectName, string methodName, string param)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("gameObject", gameObjectName);
        dictionary.Add("method", methodName);
        dictionary.Add("param", param);
        SendMessageToAllPeerUnReliable(MiniJSON.jsonEncode(dictionary));
    }


    //Send message function
    private void SendMessageToAllPeerReliable(string data)
    {
        // Sends one reliable message per participant, skipping this player's own ID.
        string[] arr = GPGManager._inst.GetParticipantIDs();
        string myId = GPGManager._inst.GetOwnParticipantID();
        foreach (string id in arr)
        {
            if (id != myId)
            {
                SendMessageReliable(id, data);
            }

        }
    }

    /// <summary>
    /// Off Android the send is skipped without any log.
    /// </summary>
    private void SendMessageReliable(string id, string data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GPGManager._inst.SendReliableRealTimeMessage(data, id);
        }
    }


    private void SendMessageUnReliable(string id, string data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            GPGManager._inst.SendUnreliableRealTimeMessage(data, id);
        }
    }
    //Send message function
    private void SendMessageToAllPeerUnReliable(string data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Unlike the reliable path, a single call reaches all participants without walking the
            // IDs.
            GPGManager._inst.SendUnreliableRealTimeMessageToAll(data);
        }
    }
    #endregion

    /// <summary>
    /// Called on the master: the peer is told first, then this side prepares the battle with true
    /// and loads the scene. The peer's ReceiveStartGameFromMaster prepares with false.
    /// </summary>
    public void StartGame()
    {
        StartGameToRemote();
		BattleManager.Inst.PrepareNetBattle(GameController.Instance.networkMode, true);
        LoadingUtil._inst.LoadScene("NetLevel01");
    }

    private void StartGameToRemote()
    {
        if (isMasterServer)
        {
            
            // The current mission is sent as the message parameter.
            SendMessageToAllPeerReliable(gameObject.name, "ReceiveStartGameFromMaster", MissionManager.Instance.CurMission);
        }
    }

    private void ReceiveStartGameFromMaster(string param)
    {
		BattleManager.Inst.PrepareNetBattle(GameController.Instance.networkMode, false);
        LoadingUtil._inst.LoadScene("NetLevel01");
    }
    #endregion

    #region Outgame Play
    /// <summary>
    /// When signed out, only a sign-in is requested; the invitation is not sent in this call.
    /// </summary>
    public void InvitePlayersGame()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GPGManager._inst.IsSignedIn())
            {
                GPGManager._inst.InvitePlayersGame(1, 1);
            }
            else
            {
                GPGManager._inst.SignIn();
            }
        }       
    }


    public void StartQuickGame() {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GPGManager._inst.IsSignedIn())
            {
                GPGManager._inst.StartQuickGame(1, 1);
                // The connecting panel opens only when a quick game request was actually made.
                OutUIMgr.Instance.GoToConnectingPanel(true);
            }
            else
            {
                GPGManager._inst.SignIn();
            }
        }
    }
    public void ShowInvitationsInbox()
    {
        if (GPGManager._inst.IsSignedIn())
        {
            GPGManager._inst.ShowInvitationsInbox();
        }
        else
        {
            GPGManager._inst.SignIn();
        }

    }

    public void ShowAchievement()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log(GPGManager._inst.IsSignedIn());
            if (GPGManager._inst.IsSignedIn())
            {
                GPGManager._inst.ShowAchievements();
            }
            else
            {
                GPGManager._inst.SignIn();
            }
        }
    }

    /// <summary>
    /// An unlock requested while signed out is not kept; sign-in is requested instead.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GPGManager._inst.IsSignedIn())
            {
                GPGManager._inst.UnlockAchievement(id);
            }
            else
            {
                GPGManager._inst.SignIn();
            }
        }
    }

    /// <summary>
    /// The heartbeat is cancelled on every platform, while clearing _isConnected and leaving the
    /// room happen only on Android.
    /// </summary>
    public void Disconnect() {
        CancelCheck();
        if (Application.platform == RuntimePlatform.Android)
        {
            _isConnected = false;
            GPGManager._inst.LeaveRoom();
        }
    }

    public void ShowSignMessage()
    {
        EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton("Google Play Server was not signed", "Please sign in first.", "OK");
    }
    #endregion
}
