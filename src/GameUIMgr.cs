/*
 * Owns the in-game UI panels and dialogs as a scene-wide singleton. Each panel is created from a
 * prefab or pool on first use, parented under this object and parked at DisappearPosition. It is
 * then moved in to FocusPosition or to a height computed from the camera view. Static helpers read
 * and write the fight-panel lock through Instance. A "RemoteFightingPaused" message opens or
 * dismisses the battle waiting panel while state 32 is active.
 */
using UnityEngine;

public class GameUIMgr : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake to the newest component. Cleared in OnDestroy only if it still points at the
	/// component being destroyed.
	/// </summary>
	public static GameUIMgr Instance;
	
	public GameEndUI gameEndUI;
	
	public ExpAddUI expAddUI;
	
	private BattleWaitingPanel battleWaitingPanel;
	
	private TextPop textPopup;
	
	private TeachPanel teachPanel;
	
	private bool fightPanelLocked;
	
	private MessageDialog messageDialog;
	
	private WaitingDialog waitingDialog;
	
	[HideInInspector]
	public Vector3 DISAPPEAR_OFFSET = new Vector3(0, 2000, 0);
	
	public Vector3 downOffset = new Vector3(0, -40, 0);
	
	/// <summary>
	/// World-space corners of the camera view, captured once in Awake and used to turn a 0–1 screen
	/// height into a world y.
	/// </summary>
	private Vector3 viewLeftDown;
	
	private Vector3 viewRightTop;
	
	/// <summary>
	/// Returns false when no instance exists, so callers need no null check.
	/// </summary>
	public static bool IsFightPanelLocked
	{
		get
		{
			if( Instance != null )
			{
				return Instance.fightPanelLocked;
			}
			else
			{
				return false;
			}
		}
	}
	public static bool IsExsit
	{
		get
		{
			return Instance!= null;
		}
	}
	
	/// <summary>
	/// On Pad devices panels settle 40 units lower than this object's position.
	/// </summary>
	public Vector3 FocusPosition{
		get{ 
			if(GameController.Instance.deviceModel == DeviceModel.Pad)
			{
				return transform.position + downOffset;
			}			
			else 
			{
				return transform.position;
			}
		}
	}
	
	public Vector3 DisappearPosition
	{
		get
		{
			return transform.position + DISAPPEAR_OFFSET;
		}	
	}
	
	
	void Awake()
	{
		// Destroys an older component so the static reference always targets this one.
		if(Instance != null && Instance != this)
		{
			Destroy(Instance);
		}	
		Instance = this;
		
		viewLeftDown = gameObject.camera.ScreenToWorldPoint(Vector3.zero);
		viewRightTop = gameObject.camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
		
		// Paired with the RemoveListener in OnDestroy, so a destroyed instance no longer receives
		// the message.
		Messenger<bool>.AddListener("RemoteFightingPaused", OnRemotePuasedGame);
	}
	
	void Start () 
	{
		
	}
	
	void OnDestroy()
	{
		if(Instance == this)
		{
			Instance = null;
		}
		gameEndUI = null;
		expAddUI = null;
		textPopup = null;
		Messenger<bool>.RemoveListener("RemoteFightingPaused", OnRemotePuasedGame);
	}
	
	public static void LockFightPanel(bool _isLocked)
	{
		if( Instance != null)
		{
			Instance.fightPanelLocked = _isLocked;
		}
	}
	
	public void GotoEndUI(FightResult _result, Reward reward)
	{
		gameEndUI.transform.parent = this.transform;
		gameEndUI.transform.position = this.DisappearPosition;
		
		// Passes the current AI_Endless wave index along with the fight result and reward.
		gameEndUI.Init(_result, reward, AI_Endless.WAVEINDEX);
		gameEndUI.OnBringIn(FocusPosition);
	}
	
	public void PrepareExpAddUI(FightResult _result, Reward _reward)
	{
		// Only initialises the panel; GotoExpAddUI shows it and expects this call to have come
		// first.
		expAddUI.Init(_result, _reward);
	}
	
	public void GotoExpAddUI()
	{
		// Closes the pause panel first so it is not left open under the experience panel.
		if(GamePanelUI.Inst.IsPausePanelActive)
		{
			GamePanelUI.Inst.DismissPuasePanel();			
		}
		GotoArmyExpAddUI();
	}
	
	private void GotoArmyExpAddUI()
	{
		expAddUI.transform.parent = this.transform;
		expAddUI.transform.position = this.DisappearPosition;
		
		expAddUI.OnBringIn(FocusPosition);
	}
	
	public void GotoTutorialPanel(string _textContent, System.Action _action, string _buttonTitle)		
	{
		// Both overloads share one lazily created TeachPanel instance.
		if(teachPanel == null)
		{
			GameObject teachObj = Instantiate(Resources.Load("Prefab/UI/InGame/TeachPanel")) as GameObject;
			teachObj.transform.parent = transform;
			teachObj.transform.position = DisappearPosition;
			teachPanel = teachObj.GetComponent<TeachPanel>();
		}
		teachPanel.OnBringIn(FocusPosition, _textContent, _action, _buttonTitle);
	}
	
	public void GotoTutorialPanel(string _textContent, System.Action _action1, System.Action _action2, string _buttonTitle1, string _buttonTitle2)		
	{
		if(teachPanel == null)
		{
			GameObject teachObj = Instantiate(Resources.Load("Prefab/UI/InGame/TeachPanel")) as GameObject;
			teachObj.transform.parent = transform;
			teachObj.transform.position = DisappearPosition;
			teachPanel = teachObj.GetComponent<TeachPanel>();
		}
		teachPanel.OnBringIn(FocusPosition, _textContent, _action1, _action2, _buttonTitle1, _buttonTitle2);
	}
	
	public void PopMessageDialog(float _screenHeight, string _messageContent, int _characterSize = 26, HelpIconType _helpIcon = HelpIconType.None)
	{
		if(messageDialog == null)
		{
			GameObject newObj = Instantiate(Resources.Load("Prefab/UI/InGame/MessageDialog")) as GameObject;
			newObj.transform.parent = transform;
			newObj.transform.position = DisappearPosition;
			messageDialog = newObj.GetComponent<MessageDialog>();
		}
		
		Vector3 positionToPop = transform.position;
		// Maps a fraction of the view height to world y. For example, with view y from -3 to 3,
		// 0.5 gives 0, 0 gives the bottom edge and 1 the top.
		positionToPop.y = viewLeftDown.y + (viewRightTop.y - viewLeftDown.y)*_screenHeight;
		
		messageDialog.BringIn(positionToPop, _messageContent, _characterSize, _helpIcon);
	}
	
	public void DismissMessageDialog()
	{
		if(messageDialog != null)
		{
			messageDialog.OnDismiss();
		}
	}
	
	public void PopWaitingDialog(float _screenHeight, string _messageContent, int _characterSize = 26)
	{
		if(waitingDialog == null)
		{
			GameObject newObj = Instantiate(Resources.Load("Prefab/UI/InGame/WaitingDialog")) as GameObject;
			newObj.transform.parent = transform;
			newObj.transform.position = DisappearPosition;
			waitingDialog = newObj.GetComponent<WaitingDialog>();
		}
		
		Vector3 positionToPop = transform.position;
		positionToPop.y = viewLeftDown.y + (viewRightTop.y - viewLeftDown.y)*_screenHeight;
		
		waitingDialog.BringIn(positionToPop, _messageContent, _characterSize, HelpIconType.None);
		
		// Locks input only if it is not already blocked.
		if(!UIManager.instance.blockInput)
		{
			UIManager.instance.LockInput();
		}
	}
	
	public void DismissWaitingDialog()
	{
		if(waitingDialog != null)
		{
			waitingDialog.OnDismiss();
		}
		
		// Unlocks whenever input is blocked, whichever caller locked it.
		if(UIManager.instance.blockInput)
		{
			UIManager.instance.UnlockInput();
		}
	}
	
	public void GotoWaitingPanel()
	{
		if(battleWaitingPanel == null)
		{
			GameObject newObj = Instantiate(Resources.Load("Prefab/UI/InGame/BattleWaitingPanel")) as GameObject;
			newObj.transform.parent = transform;
			newObj.transform.position = DisappearPosition;
			battleWaitingPanel = newObj.GetComponent<BattleWaitingPanel>();
		}
		
		battleWaitingPanel.OnBringIn(FocusPosition);
	}
	
	public void GotoMainScene()
	{
		// Leaves state 32 when it is active before the scene change.
		if(GlobalStateKeeper.Instance.IsInState(32))
		{
			GlobalStateKeeper.Instance.ExitState(32);
		}
		
		// Tutorial and online missions restore the previous mission and exit state 512 before
		// loading the main scene.
		if(MissionManager.Instance.CurMissionType == MissionType.Tutorial || MissionManager.Instance.CurMissionType == MissionType.Online)
		{
			MissionManager.Instance.BackToLastMission();
			GlobalStateKeeper.Instance.ExitState(512);
		}
		
		LoadingUtil._inst.LoadScene("Main_New");
	}
	
	public void PopText(string _content, float _exsitTime = 1)
	{
		// Reuses the current popup while it is active; once it is inactive, a fresh one is taken
		// from the pool.
		if(textPopup == null || ! textPopup.gameObject.activeInHierarchy)
		{
			GameObject newGameObj = ObjectPoolManager.createPooled(Resources.Load("Prefab/UI/TextPopup") as GameObject);
			textPopup = newGameObj.GetComponent<TextPop>();		
		}
		
		textPopup.Init(_content, _exsitTime);
		
		textPopup.transform.parent = this.transform;
		// The popup's local y is 30% of the screen height in pixels, for example 324 on a
		// 1080-pixel screen.
		textPopup.transform.localPosition = new Vector3(0, Screen.height*0.3f, 30);
	}
	
	private void OnRemotePuasedGame(bool _isPaused)
	{
		// Pause messages are ignored unless state 32 is active.
		bool _isInSearchingState = GlobalStateKeeper.Instance.IsInState(32);
		if(_isInSearchingState)
		{
			if( _isPaused )
			{
				GotoWaitingPanel();
			}
			else
			{
				// An unpause before any pause finds no panel, so there is nothing to dismiss.
				if(battleWaitingPanel != null)
				{
					battleWaitingPanel.OnDismiss();
				}
			}
		}
	}
}
