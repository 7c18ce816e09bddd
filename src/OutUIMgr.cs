/*
 * Acts as the singleton hub for out-of-battle menu panels. Most panels are built lazily from
 * Resources prefabs, given button sounds, parented under this manager and parked at
 * DisappearPosition. OnBringIn then moves them to FocusPosition or to a depth-shifted variant of
 * it. Callers register open panels through EnqueuePanel. The Hide methods drain that queue,
 * dismissing panels except the type each one spares. On scene start, Awake and Start choose
 * between the join room panel and the main menu, and may show the tutorial prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OutUIMgr : MonoBehaviour {

	/// <summary>
	/// Set in Awake; OnDestroy clears it only when it still points to this object.
	/// </summary>
	public static OutUIMgr Instance;

	public MainBanner banner;
	public UpgradeUI upgradeUI;
	public ChooseModelUI cmUI;
	public AchievementUI achievementUI;
	public JoinRoomPanel joinRoomPanel;
	public MissionUI missionUI;
	public PrepareBattleUI prepareBattleUI;
	public ShopUI shopUI;
	public TechUpgradePanel techUpgradePanel;
	public VSRatingUI vsRatingUI;
	public WinPointsUI winPointsUI;
	public ConnectingPanel connectingPanel;
	public OptionPanel optionPanel;

	public ExchangeConfirmPanel exchangeConfirmPanel;
	public UpgradeConfirmPanel upgradeConfirmPanel;

	/// <summary>
	/// Panels without public fields below are created on first use and cached in these fields.
	/// </summary>
	MoreGoldUI moreGoldUI;
	PurchaseSuccessUI purchaseSuccessUI;
	InfoBoxUI infoBoxUI;
	public ItemInfoUI itemInfoUI;
	public BundlePackUI bundlePackUI;

	ProfileUI infoUI;
	SwitchNationUI switchNationUI;

	GCPvPPanel gcPvPPanel;
	NetWaitingPanel netWaitingPanel;

	ChangeNamePanel changeNamePanel;

	LeaderboardUI leaderboardUI;

	AskTutorialPanel askTutorialPanel;

	TextPop textPopup;

	GainAchievementPanel gainAchPanel;

	/// <summary>
	/// Panels registered through EnqueuePanel, oldest first; the Hide methods drain it.
	/// </summary>
	private Queue<BasePanel> activePanelQueue = new Queue<BasePanel> ();

	/// <summary>
	/// Added to FocusPosition only on phones, which moves panels 40 units down.
	/// </summary>
	public Vector3 downOffset = new Vector3 (0, -40, 0);

	[HideInInspector]
	public Vector3 DISAPPEAR_OFFSET = new Vector3 (0, 2000, 0);

	/// <summary>
	/// Reports whether a manager instance is currently registered.
	/// </summary>
	public static bool Exit()
	{
		return Instance != null;
	}


	public void EnqueuePanel(BasePanel _basePanel)
	{
		activePanelQueue.Enqueue (_basePanel);
	}

	/// <summary>
	/// Removes the panel only when it is at the head of the queue. A panel further back stays
	/// queued, and the next Hide call still dismisses it.
	/// </summary>
	public void DequeuePanel(BasePanel _basePanel)
	{
		if(activePanelQueue.Count>0  && activePanelQueue.Peek () == _basePanel)
		{
			activePanelQueue.Dequeue ();
		}
	}

	/// <summary>
	/// Empties the queue and dismisses every panel except InfoBoxUI ones. Those are dropped from
	/// the queue but stay up. GotoSignin and GotoMain use this.
	/// </summary>
	void HideAllActivePanel()
	{
		while(activePanelQueue.Count>0)
		{
			BasePanel _basePanel = activePanelQueue.Dequeue ();
			if(_basePanel is InfoBoxUI)
			{
			}
			else
			{
				_basePanel.OnDismiss ();
			}
		}
	}

	/// <summary>
	/// Dismisses every queued panel, with no exception.
	/// </summary>
	public void HideAll()
	{
		while(activePanelQueue.Count>0)
		{
			BasePanel _basePanel = activePanelQueue.Dequeue ();
			_basePanel.OnDismiss ();
		}
	}

	/// <summary>
	/// The PvP panel leaves the queue without being dismissed, so it stays visible but is no longer
	/// tracked.
	/// </summary>
	public void HideAllExceptPVPPanel()
	{
		while(activePanelQueue.Count>0)
		{
			BasePanel _basePanel = activePanelQueue.Dequeue ();
			if(_basePanel is GCPvPPanel)
			{
			}
			else
			{
				_basePanel.OnDismiss ();
			}
		}
	}

	/// <summary>
	/// Same as above, sparing NetWaitingPanel instead.
	/// </summary>
	public void HideAllExceptNetWaitingPanel()
	{
		while(activePanelQueue.Count>0)
		{
			BasePanel _basePanel = activePanelQueue.Dequeue ();
			if(_basePanel is NetWaitingPanel)
			{
			}
			else
			{
				_basePanel.OnDismiss ();
			}
		}
	}

	/// <summary>
	/// Target position for panels brought into view: this manager's position, moved by downOffset
	/// when the device model is Phone.
	/// </summary>
	public Vector3 FocusPosition
	{
		get 
		{
			if(GameController.Instance.deviceModel == DeviceModel.Phone)
			{
				return transform.position + downOffset;
			}
			else
				return transform.position;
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
		if( Instance != null || Instance != this )
		{
			Destroy(Instance);
		} 
		Instance = this;

		// Before the tutorial has been tried, loading Main_New starts with no selected mission
		// record and no equipped units.
		if(PersistentDataHelper.IsTriedTutorial()==false && LoadingUtil.toLoadScene == "Main_New")
		{
			MissionManager.Instance.ClearSelectedMissionRecord ();
			PrepareBatttleManager.Instance.ClearEquipedUnitsRecord ();
		}
	}

	void Start()
	{
		if(LoadingUtil.toLoadScene == "Main_New")
		{
			// While waiting to join a room with a live connection, the join room panel opens
			// directly, skipping the main menu and the tutorial prompt.
			if(GlobalStateKeeper.Instance.IsInState(GameState.WAIT_JOIN_ROOM) && GlobalStateKeeper.Instance.IsConnected)
			{
				Instance.GotoJoinRoomPanel();
			}
			else
			{
				GotoMain();

				if(PersistentDataHelper.IsTriedTutorial()==false)
				{
					//主动显示检查新手引导
					Push push = FindObjectOfType(typeof(Push)) as Push;
					// Flags the Push object so it knows something was already shown automatically,
					// and the tutorial question follows.
					if(push != null)
						push.someOneAlreadyAutoShow = true;

					AskTutorial();
				}
			}

			//开发者调试输出框
			if( GameController.isDebugMode() )
			{
				gameObject.AddComponent<MyDebugGUI>();		
			}
		}
	}

	/// <summary>
	/// Drops the panel references. Instance is cleared only if it is this object, so a replacement
	/// manager that already registered stays registered.
	/// </summary>
	void OnDestroy() {
		banner = null;
		upgradeUI = null;
		cmUI = null;
		moreGoldUI = null;
		purchaseSuccessUI = null;
		achievementUI = null;
		vsRatingUI = null;
		itemInfoUI = null;
		infoBoxUI = null;
		infoUI = null;
		joinRoomPanel = null;
		missionUI = null;
		prepareBattleUI = null;
		techUpgradePanel = null;
		textPopup = null;
		switchNationUI = null;
		gcPvPPanel = null;
		askTutorialPanel = null;
		bundlePackUI = null;
		connectingPanel = null;
		gainAchPanel = null;

		if(Instance == this)
			Instance = null;
	}

	public void OnInit()
	{
		// Re-enables the upgrade UI component.
		upgradeUI.enabled = true;
	}

	public void GotoSignin()
	{
		HideAllActivePanel();

		// The sign-in panel is instantiated fresh on each call; it is not cached and not parented
		// under this manager.
		SigninUI _signinUI = ((GameObject)Instantiate( Resources.Load("Prefab/UI/Signin/SigninPanel"))).GetComponent<SigninUI>();

		//按钮声音
		_signinUI.gameObject.AddComponent<OutGameButtonSound>();

		_signinUI.OnBringIn( FocusPosition );

	}

	public void GotoMain()
	{
		HideAllActivePanel();
		// The queue is drained first, so the main upgrade screen is not left behind other tracked
		// panels.
		upgradeUI.OnBringIn(FocusPosition);
    }

	public void GotoShopPanel(Cost _cost)
	{
		shopUI.OnBringIn (FocusPosition, _cost);
	}

    public void GotoTechUpgrade(TechRecord record, int id)
    {
        // This lazy pattern repeats across most Goto methods. The prefab is instantiated once,
        // gets button sounds, is parented here and parked at DisappearPosition, and OnBringIn then
        // moves it to focus.
        if (techUpgradePanel == null)
        {
			techUpgradePanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/TechUpgrade"))).GetComponent<TechUpgradePanel> ();

			//按钮声音
			techUpgradePanel.gameObject.AddComponent<OutGameButtonSound>();

			techUpgradePanel.transform.parent = transform;
			techUpgradePanel.transform.position = DisappearPosition;
        }
        techUpgradePanel.SetUp(record, id);
        techUpgradePanel.OnBringIn(FocusPosition);
    }

    public void GotoChooseModel()
    {	
		cmUI.OnBringIn(FocusPosition);
    }

    public void GotoMoreGold(PanelID _prePanel, Cost _cost)
    {
        if (moreGoldUI == null)
        {		
			moreGoldUI = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/MoreGold"))).GetComponent<MoreGoldUI> ();

			//按钮声音
			moreGoldUI.gameObject.AddComponent<OutGameButtonSound>();

			moreGoldUI.transform.parent = transform;
			moreGoldUI.transform.position = DisappearPosition;
        }
        // Overlay panels use FocusPosition shifted 80 units along negative z, which gives them a
        // different depth from panels shown at FocusPosition.
        moreGoldUI.OnBringIn(FocusPosition - Vector3.forward * 80, _prePanel, _cost);
    }

	public void GoToConnectingPanel(bool showCancel = true)
	{
		if(connectingPanel == null)
		{
			connectingPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/Connecting"))).GetComponent<ConnectingPanel> ();

			//按钮声音
			connectingPanel.gameObject.AddComponent<OutGameButtonSound>();

			connectingPanel.transform.parent = transform;
			connectingPanel.transform.position = DisappearPosition;
		}
		connectingPanel.OnBringIn (FocusPosition - Vector3.forward * 80, showCancel);

	}

	public void GoToOptionPanel()
	{
		if(optionPanel == null)
		{
			optionPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/Option"))).GetComponent<OptionPanel> ();

			//按钮声音
			optionPanel.gameObject.AddComponent<OutGameButtonSound>();

			optionPanel.transform.parent = transform;
			optionPanel.transform.position = DisappearPosition;
		}
		optionPanel.OnBringIn (FocusPosition - Vector3.forward * 80);

	}

	public void GoToExchangeConfirmPanel(Exchange_Item item)
	{
		if(exchangeConfirmPanel == null)
		{
			exchangeConfirmPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/ConfirmExchange"))).GetComponent<ExchangeConfirmPanel> ();

			//按钮声音
			exchangeConfirmPanel.gameObject.AddComponent<OutGameButtonSound>();

			exchangeConfirmPanel.transform.parent = transform;
			exchangeConfirmPanel.transform.position = DisappearPosition;
		}
		exchangeConfirmPanel.OnBringIn (FocusPosition - Vector3.forward * 80, item);
	}

	public void GoToUpgradeConfirmPanel(TechItem techItem)
	{
		if(upgradeConfirmPanel == null)
		{
			upgradeConfirmPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/ConfirmUpgrade"))).GetComponent<UpgradeConfirmPanel> ();

			//按钮声音
			upgradeConfirmPanel.gameObject.AddComponent<OutGameButtonSound>();

			upgradeConfirmPanel.transform.parent = transform;
			upgradeConfirmPanel.transform.position = DisappearPosition;
		}
		upgradeConfirmPanel.OnBringIn (FocusPosition - Vector3.forward * 80, techItem);
	}


    public void GotoPurchaseSuccess(Hashtable _info)
    {
        if (purchaseSuccessUI == null)
        {
			// Unlike most lazily built panels, this one gets no OutGameButtonSound.
			purchaseSuccessUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/PurchaseSuccessUI"))).GetComponent<PurchaseSuccessUI>();
			purchaseSuccessUI.transform.parent = transform;
			purchaseSuccessUI.transform.position = DisappearPosition;
        }
        purchaseSuccessUI.OnBringIn(FocusPosition - Vector3.forward * 80, _info);
    }

	//提示栏
	public void ShowInfoBox( string title, string info, string but, string code = "")
	{
		if(infoBoxUI == null)
		{
			infoBoxUI = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/InfoBoxUI"))).GetComponent<InfoBoxUI>();

			//按钮声音
			infoBoxUI.gameObject.AddComponent<OutGameButtonSound>();

			infoBoxUI.transform.parent = transform;
			infoBoxUI.transform.position = DisappearPosition;
		}
		infoBoxUI.OnBringIn (FocusPosition - Vector3.forward * 80, title, info, but, code);
	}

	public void ShowConnectFailedBox()
	{
		// The connecting panel is dismissed before the info box appears, so the failure message
		// replaces it.
		if(connectingPanel != null)
			connectingPanel.OnDismiss();
		
		ShowInfoBox("CONNECT FAILED", "PLEASE TRY LATER.", "OK");
	}

    public void GotoAchievement(PanelID _prePanelID)
    {
        if (achievementUI == null)
        {
			achievementUI = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/AchievementPanel"))).GetComponent<AchievementUI> ();

			//按钮声音
			achievementUI.gameObject.AddComponent<OutGameButtonSound>();

			achievementUI.transform.parent = transform;
			achievementUI.transform.position = DisappearPosition;
        }

        achievementUI.SetPrePanelID(_prePanelID);
        achievementUI.OnBringIn(FocusPosition);
    }

    public void GotoVSRating()
    {
        if (vsRatingUI == null)
        {
			vsRatingUI = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/VSRatingInfoUI"))).GetComponent<VSRatingUI> ();

			//按钮声音
			vsRatingUI.gameObject.AddComponent<OutGameButtonSound>();

			vsRatingUI.transform.parent = transform;
			vsRatingUI.transform.position = DisappearPosition;
        }
        vsRatingUI.OnBringIn(FocusPosition);
    }
	public void GotoItemInfo(string unitCode = "", int gold=-1, int sliver=-1, bool feature = false)
	{
		if (itemInfoUI == null)
		{
			itemInfoUI = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/ItemInfoUI"))).GetComponent<ItemInfoUI> ();

			//按钮声音
			itemInfoUI.gameObject.AddComponent<OutGameButtonSound>();

			itemInfoUI.transform.parent = transform;
			itemInfoUI.transform.position = DisappearPosition;
		}

		// gold takes precedence over sliver. gold 100 with sliver 50 calls SetUp(unitCode, 100,
		// -1, feature), and gold 0 with sliver 50 calls SetUp(unitCode, -1, 50, feature). If
		// neither is positive, unitCode and feature are ignored.
		if(gold > 0)
		{
			itemInfoUI.SetUp(unitCode,gold, -1, feature);
		}
		else if(sliver > 0)
		{
			itemInfoUI.SetUp(unitCode, -1, sliver,feature);
		}
		else
		{
			//默认参数 传入当前的兵种界面的兵种
			itemInfoUI.SetUp(ModelCamera.Instance.GetCurrentUnit());
		}
		itemInfoUI.OnBringIn(FocusPosition);
	}

	public void ShowBundlePackUI( string unitCode, int gold, int silver, float price, string scale)
	{
		if(bundlePackUI == null)
		{
			bundlePackUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/BundlePackUI"))).GetComponent<BundlePackUI>();

			//按钮声音
			bundlePackUI.gameObject.AddComponent<OutGameButtonSound>();

			bundlePackUI.transform.parent = transform;
			bundlePackUI.transform.position = DisappearPosition;
		}
		
		bundlePackUI.SetUp(unitCode, gold, silver, price, scale);
		bundlePackUI.OnBringIn(FocusPosition);

	}

   public void GotoJoinRoomPanel()
   {
		// Any connecting panel is dismissed before the join room panel is shown.
		if(connectingPanel != null)
			connectingPanel.OnDismiss();
	   
		joinRoomPanel.OnBringIn(FocusPosition); 
   }

   public void GotoRoomPrepare() {
		// Overload for callers that pass no flag; it forwards false.
		GotoRoomPrepare(false);
   }

   public void GotoRoomPrepare(bool isAgain)
   {
		if(connectingPanel != null)
			connectingPanel.OnDismiss();

		if(netWaitingPanel == null)
		{
			netWaitingPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/Net/NetWaitingPanel"))).GetComponent<NetWaitingPanel> ();

			//按钮声音
			netWaitingPanel.gameObject.AddComponent<OutGameButtonSound>();

			netWaitingPanel.transform.parent = transform;
			netWaitingPanel.transform.position = DisappearPosition;
		}

		netWaitingPanel.OnBringIn(FocusPosition); 
   }

	public void GotoChangeName()
	{
		if(changeNamePanel == null)
		{
			changeNamePanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/ChangeNamePanel"))).GetComponent<ChangeNamePanel> ();

			//按钮声音
			changeNamePanel.gameObject.AddComponent<OutGameButtonSound>();

			changeNamePanel.transform.parent = transform;
			changeNamePanel.transform.position = DisappearPosition;
		}
		// Shifted only 20 units along negative z, less than the 80 used by the other overlays.
		changeNamePanel.OnBringIn(FocusPosition - Vector3.forward * 20);

	}

    //GetWinPoints
    public void GotoWinPointsUI()
    {
        if (winPointsUI == null)
        {
			winPointsUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/winPointsUI"))).GetComponent<WinPointsUI>();

			//按钮声音
			winPointsUI.gameObject.AddComponent<OutGameButtonSound>();

			winPointsUI.transform.parent = transform;
			winPointsUI.transform.position = DisappearPosition;
        }
        winPointsUI.OnBringIn(FocusPosition);
    }

    /// <summary>
    /// Builds the panel the same way as GotoWinPointsUI, but calls Init instead of bringing it into
    /// view.
    /// </summary>
    public void InitWinPointsUI()
    {
        if (winPointsUI == null)
        {
			winPointsUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/winPointsUI"))).GetComponent<WinPointsUI>();

			//按钮声音
			winPointsUI.gameObject.AddComponent<OutGameButtonSound>();

			winPointsUI.transform.parent = transform;
			winPointsUI.transform.position = DisappearPosition;
        }
        winPointsUI.Init();
    }

	public void GotoRankUI()
	{
		if(leaderboardUI == null)
		{
			leaderboardUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/LeaderboardUI"))).GetComponent<LeaderboardUI>();

			//按钮声音
			leaderboardUI.gameObject.AddComponent<OutGameButtonSound>();

			leaderboardUI.transform.parent = transform;
			leaderboardUI.transform.position = DisappearPosition;        
		}
		leaderboardUI.OnBringIn (FocusPosition);
	}

    //PVP
    public void GotoGCPvpPanel()
    {
        if (gcPvPPanel == null)
        {
			gcPvPPanel = ((GameObject )Instantiate(Resources.Load("Prefab/UI/Net/GCPvP"))).GetComponent<GCPvPPanel>();

			//按钮声音
			gcPvPPanel.gameObject.AddComponent<OutGameButtonSound>();

			gcPvPPanel.transform.parent = transform;
			gcPvPPanel.transform.position = DisappearPosition;
        }
        gcPvPPanel.OnBringIn(FocusPosition);         
    }

    public void GotoPlayerInfoUI()
    {
        if (infoUI == null)
        {
			infoUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/ProfileUI"))).GetComponent<ProfileUI>();

			//按钮声音
			infoUI.gameObject.AddComponent<OutGameButtonSound>();

			infoUI.transform.parent = transform;
			infoUI.transform.position = DisappearPosition;
        }
        infoUI.OnBringIn(FocusPosition);
    }

	public void GotoSwitchCountryUI(PanelID _prePanelID)
	{
		if(switchNationUI == null)
		{
			switchNationUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/SwitchCountry"))).GetComponent<SwitchNationUI>();

			//按钮声音
			switchNationUI.gameObject.AddComponent<OutGameButtonSound>();

			switchNationUI.transform.parent = transform;
			switchNationUI.transform.position = DisappearPosition;
		}

		switchNationUI.OnBringIn(FocusPosition,_prePanelID);
	}

    public void GotoMissionUI()
    {
        if (missionUI == null)
        {
			missionUI = ((GameObject )Instantiate(Resources.Load("Prefab/UI/Mission/MissionUI"))).GetComponent<MissionUI>();

			//按钮声音
			missionUI.gameObject.AddComponent<OutGameButtonSound>();

            missionUI.transform.parent = transform;
            missionUI.transform.position = DisappearPosition;        
        }
        missionUI.OnBringIn(FocusPosition);         
    }

	public void AskTutorial()
	{
		if(askTutorialPanel == null)
		{
			askTutorialPanel = ((GameObject )Instantiate(Resources.Load("Prefab/UI/AskTutorialsPanel"))).GetComponent<AskTutorialPanel>();

			//按钮声音
			askTutorialPanel.gameObject.AddComponent<OutGameButtonSound>();

			askTutorialPanel.transform.parent = transform;
			askTutorialPanel.transform.position = DisappearPosition;        
		}
		askTutorialPanel.OnBringIn(FocusPosition);   

	}

    public void PopText(string content)
    {
        //判断物体是否为空，物体是否存活,并且物体上的脚本是否活跃
        if (textPopup == null || textPopup.gameObject.activeInHierarchy == false)
        {
            textPopup = ObjectPoolManager.createPooled(Resources.Load("Prefab/UI/TextPopup") as GameObject).GetComponent<TextPop>();
        }
        textPopup.Init(content, 1.0f);
    }

	/// <summary>
	/// Same as the one-argument overload, with a text colour passed to Init.
	/// </summary>
	public void PopText(string content, Color color)
	{
		//判断物体是否为空，物体是否存活,并且物体上的脚本是否活跃
		if (textPopup == null || textPopup.gameObject.activeInHierarchy == false)
		{
			textPopup = ObjectPoolManager.createPooled(Resources.Load("Prefab/UI/TextPopup") as GameObject).GetComponent<TextPop>();
		}
		textPopup.Init(content, 1.0f, color);
	}

	public void GotoPrepareUI()
	{
		prepareBattleUI.OnBringIn (FocusPosition);
	}


	public void HideBanner(bool _isHide)
	{
		banner.Hide (_isHide);
	}

	public void GotoGainAchievementPanel(string _achID)
	{

		//获得成就面板
		if(gainAchPanel == null)
		{
			// This panel is built without OutGameButtonSound, unlike most others.
			gainAchPanel = ((GameObject)Instantiate (Resources.Load ("Prefab/UI/GainAchievementPanel"))).GetComponent<GainAchievementPanel> ();

			gainAchPanel.transform.parent = transform;
			gainAchPanel.transform.position = DisappearPosition;
		}
		gainAchPanel.OnBringIn (FocusPosition - Vector3.forward * 80f, _achID);

	}

	public void PlayClip(string _clipName)
	{
		// Plays the clip at this manager's position as SoundType.come.
		UnitsAudioHelper.PlayClip (_clipName, transform.position, SoundType.come);
	}
}
