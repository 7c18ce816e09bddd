/*
 * Mission map panel. Bringing it in shows the mask, then positions the panel and brings in the map
 * one frame later, and after half a second re-selects the current mission if a selection was
 * saved. Selection arrives through the "MissionSelected" message; the "OnMissionTapContinue"
 * message opens the prepare screen, and closing goes back to model choice. One transition handler
 * serves both directions: after bring-in it enables the screen placements, and after dismiss it
 * hides the map and mask and saves the current mission under "SelectedMission" unless it is the
 * tutorial.
 */
using UnityEngine;
using System.Collections;

public class MissionUI : BasePanel
{
	// mission stars ui
	public SpriteText startNum;

    #region UIPanel
    [SerializeField]
    private MapControl2 mapControl;
    [SerializeField]
    private UIButton btn_close;
    [SerializeField]
    private UIButton btn_background;
	public EZScreenPlacement[] screenPlacements;
    #endregion

    private string selectedMissionID;

    private void Awake()
    {
        Messenger<string>.AddListener("MissionSelected", OnMissionSelected);
        Messenger.AddListener("OnMissionTapContinue", OnTapContinue);

        InitUIPanel();

		panel.blockInput = new bool[]{true, true, true, true};
    }

    /// <summary>
    /// 激活MissionUI下所有的Canvers
    /// </summary>
    private void EnableScreenPlacements(bool _enable)
    {
		for (int i = 0; i < screenPlacements.Length; i++)
        {
			screenPlacements[i].gameObject.SetActive(_enable);
        }
    }
    
    private void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_close, this, "OnTapClose");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_background, this, "OnTapBackground");

        // Shows the summed star count followed by the fixed text "/105".
        startNum.Text = MissionManager.Instance.GetTotalStarOfAllMission() + "/105";      
    }

    void OnDestroy()
    {
        Messenger<string>.RemoveListener("MissionSelected", OnMissionSelected);
        Messenger.RemoveListener("OnMissionTapContinue", OnTapContinue);
    }

    IEnumerator _SelectMission()
    {
        yield return new WaitForSeconds(0.5f);
        // This only checks that something was saved; the mission re-selected is MissionManager's
        // CurMission, not the saved value.
        if (!string.IsNullOrEmpty(PersistentDataHelper.GetValue("SelectedMission")))
        {
            MissionManager.Instance.SelectedMission(MissionManager.Instance.CurMission);
        }
    }

    void OnTapClose()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoChooseModel();
    }

    void OnTapContinue()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoPrepareUI();
    }

    // 点击地图空白
    private void OnTapBackground()
    {
        Debug.Log("OnTapBackground " + Time.time);
        // An empty ID clears the selection, and OnMissionSelected ignores it.
        MissionManager.Instance.SelectedMission(string.Empty);
    }

    /// <summary>
    /// 选择关卡
    /// </summary>
    private void OnMissionSelected(string _missionID)
    {
        // Time-locked missions and empty IDs leave selectedMissionID unchanged.
        if (MissionManager.Instance.IsTimeLocked(_missionID) || _missionID == string.Empty)
            return;

        selectedMissionID = _missionID;

        MissionRecord _mr = MissionManager.Instance.GetMissionRecord(selectedMissionID);
        bool _canStart = true;
        // A mission without a record cannot start. An Open mission also needs a relation for the
        // player's country and every prerequisite Completed; other states are not checked further.
        if (_mr == null)
            _canStart = false;
        else if(_mr.GetMissionState() == MissionStateType.Open)
        {
            MissionRelation _mrn = MissionRelation.GetMissionRelation(GlobalStateKeeper.Instance.PlayerCountry, selectedMissionID);
            if (_mrn == null)
                _canStart = false;
            else
            {
                foreach (string _preMissionID in _mrn.PreMissions)
                {
                    MissionRecord _mrTemp = MissionManager.Instance.GetMissionRecord(_preMissionID);
                    if (_mrTemp.GetMissionState() != MissionStateType.Completed)
                    {
                        _canStart = false;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 带入操作
    /// </summary>
    public void OnBringIn(Vector3 _tarPoint)
    {
        if (this.isActive)
            return;

        this.isActive = true;

        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
        // Positioning and the map bring-in wait one frame inside _Refresh.
        StartCoroutine(_Refresh(_tarPoint));


        OutUIMgr.Instance.EnqueuePanel(this);

        MaskUI.OnMaskTap += OnTapClose;
        // The same handler is registered on both bring-in and dismiss and tells the two
        // transitions apart by name.
        panel.AddTempTransitionDelegate(TransitionDelegate);

        StartCoroutine(_SelectMission());

        panel.BringIn();
    }

    IEnumerator _Refresh(Vector3 _tarPoint)
    {
        yield return null;
        mapControl.BringIn();
        this.transform.position = _tarPoint;
    }

    /// <summary>
    /// 带出操作
    /// </summary>
    public override void OnDismiss()
    {
        if (!isActive) return;
        this.isActive = false;
        MaskUI.OnMaskTap -= OnTapClose;
        panel.AddTempTransitionDelegate(TransitionDelegate);

		// Screen placements are turned off before the dismiss animation and turned back on only
		// after the next bring-in finishes.
		EnableScreenPlacements( false );

        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        if (transition.name == "Bring In Forward")
        {
			EnableScreenPlacements( true );
        }

        if (transition.name == "Dismiss Forward")
        {
            mapControl.BringOut();
            this.transform.position = OutUIMgr.Instance.DisappearPosition;
            GameController.Instance.DisactiveMask();

            // The tutorial is never saved as the selected mission, so it is not re-selected on the
            // next bring-in.
            if(MissionManager.Instance.CurMission !="tutorial")
                PersistentDataHelper.SetValueAndSave("SelectedMission", MissionManager.Instance.CurMission);
            OutUIMgr.Instance.DequeuePanel(this);
        }
    }
}
