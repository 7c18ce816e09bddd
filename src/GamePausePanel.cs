/*
 * In-battle pause and help panel. Start wires the buttons and fills the quit label, mission title
 * and goal text from the tutorial/online state and the current mission type. OnBringIn shows
 * either the button page or the help page, locks the fight panel, freezes time outside online mode
 * and makes a mask tap resume the game. OnDismiss undoes these, and when the dismiss transition
 * finishes, TransitionDelegate parks the panel, removes the mask and deactivates the object. Quit,
 * restart and surrender all call OnDismiss first, which restores timeScale to 1 before the fight
 * ends or a scene loads. The panel also closes itself on "GameEndEvent".
 */
using UnityEngine;

public class GamePausePanel : BasePanel
{
    [SerializeField]
    private UIButton btn_Restart;
    [SerializeField]
    private UIButton btn_Resume;
    [SerializeField]
    private UIButton btn_Quit;
    [SerializeField]
    private UIButton btn_Close;
    [SerializeField]
    private UIButton btn_Back;
    [SerializeField]
    private UIButton btn_Help;

    public SpriteText missionText;
    public SpriteText goalText;
    public SpriteText txt_quit;

    public UIPanel panel_btn;
    public UIPanel panel_help;
    public SpriteText titleText;

    public bool IsActive
    {
        get { return isActive;}
    }

    private void Awake()
    {
        InitUIPanel();
    }

    void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Restart, this, "OnRestartTap");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Resume, this, "OnResumeTap");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Quit, this, "OnQuitTap");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Close, this, "OnResumeTap");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Help, this, "OnHelpTap");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_Back, this, "OnBackTap");

        // In tutorial mode, quit leads back to the main menu and restart replaces help. Otherwise
        // quit means surrender, and help is shown instead of restart.
        if (GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE))
        {
            txt_quit.Text = "MAIN MENU";
            btn_Help.gameObject.SetActive(false);
            btn_Restart.gameObject.SetActive(true);
        }
        else
        {
            txt_quit.Text = "SURRENDER";
            btn_Help.gameObject.SetActive(true);
            btn_Restart.gameObject.SetActive(false);
        }
        if (GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE))
        {
            missionText.Text = LanguageManager.Inst.GetText("PVP Match");
            goalText.Text = LanguageManager.Inst.GetText("Goal: Destroy the opponent's base!");
        }
        else
        {
            // Time-limit and resource-limit missions show the translated type plus " LV " and the
            // mission record's level.
            if (MissionManager.Instance.CurMissionType == MissionType.TimeLimit ||
                MissionManager.Instance.CurMissionType == MissionType.ResourceLimit)
            {
                var mr = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);
                missionText.Text = LanguageManager.Inst.GetText(MissionManager.Instance.CurMissionType.ToString()) + LanguageManager.Inst.GetText(" LV ") + mr.GetMissionLevel();
            }
            else if(MissionManager.Instance.CurMissionType == MissionType.Normal)
            {
                // Normal missions show "Mission", the mission number, " : " and the city tied to
                // that mission for the player's country.
                var relation = MissionRelation.GetMissionRelation(Player.Instance.Country, MissionManager.Instance.CurMission);
                string act = MissionRelation.GetCityName(relation.CityID);
                missionText.Text = LanguageManager.Inst.GetText("Mission") + MissionManager.Instance.CurMission + " : " + act;
            }
            else
            {
                missionText.Text = LanguageManager.Inst.GetText(MissionManager.Instance.CurMissionType.ToString());
            }
            // The goal text is looked up by the key "<mission type>-Goal", for example
            // "Normal-Goal".
            goalText.Text = LanguageManager.Inst.GetText(MissionManager.Instance.CurMissionType.ToString() + "-" + "Goal");
        }

        

        // The listener is added in Start and removed in OnDestroy.
        Messenger.AddListener("GameEndEvent", OnGameEnd);

    }

    void OnDestroy()
    {
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
    }

    #region Animate_First

    public void OnBringIn(Vector3 _targetPoint, bool isHelp)
    {
        // The fight panel is locked only when the panel goes from hidden to shown. This matches
        // OnDismiss, which unlocks only while the panel is active.
        if (!isActive)
        {
            GameUIMgr.LockFightPanel(true);
        }

        isActive = true;

        bool isMulit = GlobalStateKeeper.Instance.IsInState(GameState.IS_ONLINE_MODE);
        // Online matches keep running, so only offline play is frozen with timeScale 0.
        if (!isMulit)
            Time.timeScale = 0f;

        gameObject.SetActive(true);
        transform.position = _targetPoint;
        if(GameController.IsExsit)
        {
            GameController.Instance.ActiveMask(_targetPoint+Vector3.forward*21);
            // The handler is added on every bring-in while GameController exists, and it is
            // removed in TransitionDelegate.
            MaskUI.OnMaskTap += OnResumeTap;
        }
        panel_btn.gameObject.SetActive(true);
        // Both pages stay active, and the unused one is moved to x = -3000. OnHelpTap and
        // OnBackTap later swap the pages using BringIn and Dismiss transitions.
        panel_help.gameObject.SetActive(true);
        if(!isHelp)
        {
            titleText.Text = "PAUSED";
            panel_btn.transform.localPosition = Vector3.zero;
            panel_help.transform.localPosition = new Vector3(-3000, 0, 0);
            btn_Back.Hide(true);
        }
        else
        {
            titleText.Text = "HELP";
            panel_btn.transform.localPosition = new Vector3(-3000, 0, 0);
            panel_help.transform.localPosition = Vector3.zero;
            btn_Back.Hide(false);
        }

        panel.BringIn();
    }

    #endregion

    /// <summary>
    /// timeScale is reset to 1 even when the panel was not active. Only the unlock and the dismiss
    /// transition depend on isActive.
    /// </summary>
    public override void OnDismiss()
    {
        if (isActive)
        {
            GameUIMgr.LockFightPanel(false);
            // The temporary delegate runs once, when the dismiss transition completes.
            panel.AddTempTransitionDelegate(TransitionDelegate);
            panel.Dismiss();
        }
        isActive = false;
        Time.timeScale = 1f;
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        // Each manager is checked with IsExsit, so the cleanup skips whichever manager does not
        // exist in the current scene.
        if (GameUIMgr.IsExsit)
        {
            transform.localPosition = GameUIMgr.Instance.DisappearPosition;
        }
        if (GameController.IsExsit)
        {
            GameController.Instance.DisactiveMask();

            MaskUI.OnMaskTap -= OnResumeTap;
        }
        gameObject.SetActive(false);
    }

    private void OnResumeTap()
    {
        OnDismiss();
    }

    private void OnQuitTap()
    {
        // In the tutorial, quitting ends the fight and returns to the main scene. In any other
        // mode it surrenders.
        if (GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE))
        {
            OnDismiss();
            FightingManager.Inst.EndFight();
            GameUIMgr.Instance.GotoMainScene();
        }
        else
        {
            OnSurrenderTap();
        }
    }
    private void OnRestartTap()
    {
        OnDismiss();
        FightingManager.Inst.EndFight();
        
        bool isStudy = GlobalStateKeeper.Instance.IsInState(GameState.IS_TUTORIAL_MODE);
        // A tutorial restart starts the tutorial again. Otherwise the local battle is prepared
        // again and the level mapped to the current mission is loaded.
        if (isStudy)
        {
            TeachingManager.StartTutorial();
        }
        else
        {
            BattleManager.Inst.PrepareLocalBattle();
            LoadingUtil._inst.LoadScene(MissionManager.MissionMappingLevel(MissionManager.Instance.CurMission));
        }
    }

    private void OnSurrenderTap()
    {
        OnDismiss();
        FightingManager.Inst.SurrenderGame();
    }
    
    private void OnGameEnd()
    {
        // When the panel is hidden, game end does nothing here, so the current timeScale is left
        // as it is.
        if (isActive)
        {
            OnDismiss();
        }
    }


    /// <summary>
    /// Swaps pages with transitions. The pages are not deactivated here; the swap relies on
    /// OnBringIn having activated both.
    /// </summary>
    private void OnHelpTap()
    {
        titleText.Text = "HELP";
        btn_Back.Hide(false);
        panel_btn.Dismiss();
        panel_help.BringIn();
    }
    private void OnBackTap()
    {
        titleText.Text = "PAUSED";
        btn_Back.Hide(true);
        panel_help.Dismiss();
        panel_btn.BringIn();
    }
}
