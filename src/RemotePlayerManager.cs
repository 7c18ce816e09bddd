/*
 * Holds what is known about the opponent in an online match as a lazily created singleton that is
 * not a scene object. PrepareRemotePlayerData loads the opponent from the source chosen by the
 * network mode and imports their country and tech system. A message listener records when the
 * opponent has loaded the level, and OppositeCommander2D reads that to decide when to start the
 * fight. SetRemoteConnect keeps the connection flag and handles a disconnect during a fight.
 */
using UnityEngine;

/// <summary>
/// 对方玩家管理器
/// </summary>
public class RemotePlayerManager
{
    private static RemotePlayerManager _inst;    

    private VirtualPlayer remotePlayer; // the data of remote player
    private bool isRemoteReadyToFight;
    private bool isConnected = false;
    /// <summary>
    /// Subscribes for the whole life of the process; nothing here removes the listener.
    /// </summary>
    private RemotePlayerManager()
    {
        Messenger<string>.AddListener("RemoteLevelLoaded", OnRemoteLevelLoaded);
    }

    public static RemotePlayerManager Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new RemotePlayerManager();
            }
            return _inst;
        }
    }

    public VirtualPlayer RemotePlayer
    {
        get
        {
            return remotePlayer;
        }
    }

    public bool IsRemoteReadyToFight
    {
        get
        {
            return isRemoteReadyToFight;
        }
    }

	public bool IsConnected {
		get {
			return isConnected;
		}
    }
	/// <summary>
	/// Falls back to level 1 while no remote player has been loaded.
	/// </summary>
	public int Level{
		get{
            if(remotePlayer==null){
                return 1;
            }else{
			return remotePlayer.Level;
            }
		}
	}
    public void PrepareRemotePlayerData(GameController.NetworkMode _networkMode)
    {
        // Clears state left from the previous match before loading, so a failed lookup leaves
        // remotePlayer null.
        isRemoteReadyToFight = false;
        remotePlayer = null;
        switch (_networkMode)
        {
        case GameController.NetworkMode.GameCenter:
            remotePlayer = GCSessionController.inst.remotePlayerInfo;
			
            break;
        case GameController.NetworkMode.Photon:
            remotePlayer = PhotonNetworkRoomManager.inst.OtherPlayer;
		
            break;
        case GameController.NetworkMode.GooglePlay:
            remotePlayer = GPGSController.inst.remotePlayerInfo;
            break;
        default:
            Debug.LogError("Only in network Mode Can Get Remote Player's Country !!! Do not try to get remote's infomation in local game mode!");
            break;
        }
        // Without remote data the opponent's tech system is cleared, so no tech from an earlier
        // match remains.
        if (remotePlayer != null)
        {
            GlobalStateKeeper.Instance.SetOppositeCountry(remotePlayer.Country);
            TechnologyManager.Instance.ImportRemoteTechSystem(remotePlayer.TechSys);
        }
        else
        {
            Debug.LogError("Only in network Mode Can Get Remote Player's Country !!! Do not try to get remote's infomation in local game mode!");
            TechnologyManager.Instance.ClearOppositeTechSys();
        }
    }

	public void SetRemoteConnect(bool _isConnected){
		isConnected = _isConnected;
		// Losing the connection only affects the game in PVP while the battle scene is active and
		// the fight is running.
		if (!_isConnected) {
			bool _state = GlobalStateKeeper.Instance.IsPVP();


			if (_state) {
				bool _afterRun = GlobalStateKeeper.Instance
						.IsInState(GameState.IN_BATTLE);
				bool _isRuning = GlobalStateKeeper.Instance
						.IsInState(GameState.IS_IN_FIGHT);
				if (_isRuning && _afterRun) {
					string _title="OPPONENT DISCONNECTED!";
					GameUIMgr.Instance.PopMessageDialog(0.5f, LanguageManager.Inst.GetText(_title), 40, HelpIconType.None);
					FightingManager.Inst.LostConnection ();
				}
			}
		}
	}
	/// <summary>
	/// The string parameter is ignored; any level-loaded message marks the opponent as ready.
	/// </summary>
	private void OnRemoteLevelLoaded(string _params)
    {
        isRemoteReadyToFight = true;
    }
}
