/*
 * Keeps the top-right in-game bar in step with broadcast game events. Awake subscribes to the
 * speed, kill, loss, wave, time and coin messages, and OnDestroy removes each one. Start adjusts
 * the layout when state 2 is set, records the speed-up sprite's size and colour, then calls
 * JudgeShowWhatInfo. JudgeShowWhatInfo picks info1 or info2 and, for time-limit and resource-limit
 * missions, loads two subtask thresholds into subtaskValue1/2. Later time and coin events compare
 * against those thresholds to grey out subtasks. Update plays a growing, fading pulse on the
 * speed-up sprite at 2x time scale and eases enlarged time texts back to scale 1.
 */
using UnityEngine;

/// <summary>
/// 游戏右上角信息条，包括加速按钮，显示信息
/// </summary>
public class GamePanelTopRightBar : MonoBehaviour
{
    [SerializeField]
    private UIButton btn_pause;

    [SerializeField]
    private UIButton btn_speedUp;

    [SerializeField]
    private PackedSprite ps_bg;

    [SerializeField]
    private PackedSprite ps_speedUp;

    [SerializeField]
    private SpriteText text_time;

    [SerializeField]
    private SpriteText text_killed;

    [SerializeField]
    private SpriteText text_wave;

    [SerializeField]
    private SpriteText text_kills;

    [SerializeField]
    private SpriteText text_timeCutDown;

    [SerializeField]
    private SpriteText text_cost;

    [SerializeField]
    private SpriteText text_subtask1;

    [SerializeField]
    private SpriteText text_subtask2;

    [SerializeField]
    private GameObject info1;

    [SerializeField]
    private GameObject info2;

    [SerializeField]
    private SpriteText simpol1;

    [SerializeField]
    private SpriteText simpol2;

    #region 加速按钮在2倍速时的回弹效果
    /// <summary>
    /// Captured in Start. While it is still zero, Start has not run, and BackToOriginalEffect uses
    /// that to skip its reset.
    /// </summary>
    private Vector2 originalSize;

    /// <summary>
    /// Also serves as the working colour: the pulse overwrites its alpha every frame, and
    /// BackToOriginalEffect sets the alpha back to 1.
    /// </summary>
    private Color originalColor;

    /// <summary>
    /// Multiplier on the original sprite size during the pulse. It starts at 0, so the first pulse
    /// grows from nothing; after each reset it restarts from 1.
    /// </summary>
    private float tempScale = 0f;

    /// <summary>
    /// Size factor at which the pulse restarts; the alpha (maxScale - tempScale) reaches 0 there.
    /// </summary>
    private const float maxScale = 2f;
    #endregion

    /// <summary>
    /// The meaning depends on the mission type. For TimeLimit it is a time threshold derived in
    /// JudgeShowWhatInfo; for ResourceLimit it is a cost cap. It stays 0 for every other type.
    /// </summary>
    private int subtaskValue1 = 0;

    private int subtaskValue2 = 0;

    #region 事件监听
    /// <summary>
    /// Listeners are added in Awake, so they are in place before Start. GameTimeRefresh carries a
    /// float, so it is added and removed through Messenger&lt;float&gt; with the same name.
    /// </summary>
    void Awake()
    {
        // UI显示相关
        Messenger.AddListener("GameSpeedChange", OnGameSpeedChange);
        Messenger.AddListener("PlayerKillUnit", OnPlayerKillUnit);
        Messenger.AddListener("PlayerLostUnit", OnPlayerLostUnit);
        Messenger.AddListener("EndlessWaveIncrease", OnEndlessWaveIncrease);
        Messenger<float>.AddListener("GameTimeRefresh", OnTimeRefresh);
        Messenger.AddListener("RefreshBuildCoin", OnCoinRefresh);
    }

    void OnDestroy()
    {
       // UI显示相关
        Messenger.RemoveListener("GameSpeedChange", OnGameSpeedChange);
        Messenger.RemoveListener("PlayerKillUnit", OnPlayerKillUnit);
        Messenger.RemoveListener("PlayerLostUnit", OnPlayerLostUnit);
        Messenger.RemoveListener("EndlessWaveIncrease", OnEndlessWaveIncrease);
        Messenger<float>.RemoveListener("GameTimeRefresh", OnTimeRefresh);
        Messenger.RemoveListener("RefreshBuildCoin", OnCoinRefresh);
    }
    #endregion

    void Start()
    {
        // In state 2 the speed-up button is removed: the pause button takes its place and the
        // whole bar shifts right.
        if (GlobalStateKeeper.Instance.IsInState(2))
        {
            AutoAdaptHorizontalPositionOnScreen aAHPOS = gameObject.GetComponent<AutoAdaptHorizontalPositionOnScreen>();
            if (aAHPOS != null)
            {
                // Forcing the adapter's Start first lets it place the bar before the button
                // positions are read and moved below.
                if (!aAHPOS.IsStarted)
                {
                    aAHPOS.Start();
                }

            }

            btn_pause.transform.position = btn_speedUp.transform.position;
            btn_speedUp.controlIsEnabled = false;
            btn_speedUp.gameObject.SetActive(false);
            // Translate moves along the bar's own x axis by half the background sprite's width.
            transform.Translate(Vector3.right * ps_bg.width * 0.5f);
        }

        // Captured after the state-2 layout. From here on, originalSize is non-zero, which
        // BackToOriginalEffect checks.
        originalSize = new Vector2(ps_speedUp.width, ps_speedUp.height);
        originalColor = ps_speedUp.color;

        JudgeShowWhatInfo();
    }

    void Update()
    {
        // deltaTime is already doubled at this time scale, so tempScale gains 2.4 per real second.
        // Trace from 1: at 1.5 the sprite is 1.5x size with alpha 0.5. Past 2 it resets to 1, so
        // the pulse repeats about every 0.42 real seconds.
        if (Time.timeScale == 2)
        {
            tempScale += Time.deltaTime * 1.2f;
            originalColor.a = (maxScale - tempScale) / 1f;
            ps_speedUp.SetSize(originalSize.x * tempScale, originalSize.y * tempScale);
            ps_speedUp.SetColor(originalColor);
            if (tempScale > maxScale)
            {
                BackToOriginalEffect();
            }
        }

        // OnTimeRefresh sets this text to scale 1.5 in its last 10 seconds, and this eases it
        // back. With t = deltaTime*3 at 60 fps (t = 0.05), 1.5 becomes 1.475, so each refresh
        // produces a shrinking pulse.
        if (text_timeCutDown.transform.localScale.x > 1f)
        {
            float temp = text_timeCutDown.transform.localScale.x;
            temp = Mathf.Lerp(temp, 1f, Time.deltaTime * 3f);
            text_timeCutDown.transform.localScale = new Vector3(temp, temp, temp);
        }


        if (text_time.transform.localScale.x > 1f)
        {
            float temp = text_time.transform.localScale.x;
            temp = Mathf.Lerp(temp, 1f, Time.deltaTime * 3f);
            text_time.transform.localScale = new Vector3(temp, temp, temp);
        }

    }

    /// <summary>
    /// Shows info2 only for TimeLimit and ResourceLimit missions. In state 2 and for every other
    /// mission type, info1 is shown. It must run after MissionManager knows the current mission.
    /// </summary>
    private void JudgeShowWhatInfo()
    {
        bool isShowList2 = false;

        if (GlobalStateKeeper.Instance.IsInState(2))
        {
            text_kills.Text = "KILLS:0";
            // Primes the time text through the same handler the GameTimeRefresh broadcast uses, so
            // the starting limit uses the same format and colour rules.
            OnTimeRefresh(EtceteraValue.onlineLimitTime);
        }
        else
        {
            switch (MissionManager.Instance.CurMissionType)
            {
                case MissionType.Normal:
                    isShowList2 = false;

                    break;

                case MissionType.Endless:
                    isShowList2 = false;

                    break;

                case MissionType.Tutorial:
                    isShowList2 = false;

                    break;

                case MissionType.TimeLimit:  //限时 
                    isShowList2 = true;

                    text_timeCutDown.Text = "00:00";

                    MissionRecord mr = MissionManager.Instance.GetMissionRecord("tLimit");
                    int mLevel = mr.GetMissionLevel();

                    // Any exception in the lookups or the subtask indexing is caught and logged.
                    // Values assigned before the failure stay, and the subtask texts keep their
                    // previous content.
                    try
                    {
                        string missionExtraID = MissionManager.GetExtraMissionID("tLimit", mLevel);
                        MissionAdditionData dataAttached = MissionManager.Instance.GetMissionAdditionData(missionExtraID);

                        MissionRecord missionMain = MissionManager.Instance.GetMissionRecord(MissionManager.Instance.CurMission);

                        // Each subtask value is turned into a time threshold below the mission's
                        // limit. For example, a limit of 300 and a subtask value of 120 give 180,
                        // and OnTimeRefresh greys that subtask once the reported time drops below
                        // 180.
                        int cutDownTime = MissionManager.GetLimitTime(missionMain.GetMissionLevel());

                        subtaskValue1 = dataAttached.missionSubtask[1]._value;
                        subtaskValue2 = dataAttached.missionSubtask[2]._value;

                        subtaskValue1 = cutDownTime - subtaskValue1;
                        subtaskValue2 = cutDownTime - subtaskValue2;

                        simpol1.Hide(true);
                        simpol2.Hide(true);

                        // The "<" prefix precedes the threshold, formatted by the same helper used
                        // for the time display.
                        text_subtask1.Text = "<" + Util.GetTimeStrWithoutHours(subtaskValue1);
                        text_subtask2.Text = "<" + Util.GetTimeStrWithoutHours(subtaskValue2);
                    }
                    catch
                    {
                        Debug.LogError("tLimit<<<<<<<<<<<<<<<MissionAdditionData  config error !>>>>>>>>>>>>>>>");
                    }

                    break;

                case MissionType.ResourceLimit:  //资源
                    isShowList2 = true;

                    // Unlike the time case, the resource thresholds are shown and compared as raw
                    // cost values, with no conversion.
                    text_cost.Text = "COST:";

                    mr = MissionManager.Instance.GetMissionRecord("rLimit");
                    mLevel = mr.GetMissionLevel();

                    try
                    {

                        string missionExtraIDR = MissionManager.GetExtraMissionID("rLimit", mLevel);
                        MissionAdditionData dataAttachedR = MissionManager.Instance.GetMissionAdditionData(missionExtraIDR);

                        subtaskValue1 = dataAttachedR.missionSubtask[1]._value;
                        subtaskValue2 = dataAttachedR.missionSubtask[2]._value;

                        text_subtask1.Text = "<" + subtaskValue1.ToString();
                        text_subtask2.Text = "<" + subtaskValue2.ToString();
                    }
                    catch
                    {
                        Debug.LogError("rLimit<<<<<<<<<<<<<<<MissionAdditionData  config error !>>>>>>>>>>>>>>>");
                    }
                    break;
            }
        }

        // The two info groups are mutually exclusive: exactly one is active after this.
        info2.SetActive(isShowList2);
        info1.SetActive(!isShowList2);
    }

    #region 数据变化事件监听器
    private void OnGameSpeedChange()
    {
        // A pause or speed toggle broadcasts GameSpeedChange. This returns the speed-up sprite to
        // full size and opacity, so a pulse cut off when leaving 2x does not stay frozen.
        BackToOriginalEffect();
    }

    private void BackToOriginalEffect()
    {
        // A zero size means Start has not yet captured the sprite, so there is nothing to restore.
        if (originalSize == Vector2.zero)  //未初始化即退出
        {
            return;
        }

        // Restarting at 1 rather than 0 makes later pulses grow from normal size.
        tempScale = 1f;

        originalColor.a = 1f;
        ps_speedUp.SetSize(originalSize.x, originalSize.y);
        ps_speedUp.SetColor(originalColor);
    }

    /// <summary>
    /// 玩家杀死单位后的广播事件
    /// </summary>
    private void OnPlayerKillUnit()
    {

        if (GlobalStateKeeper.Instance.IsInState(2))
        {
            // Only state 2 shows a kill count; elsewhere kill broadcasts change nothing here.
            text_kills.Text = "KILLS:" + PlayerCommander2D.Instance.TotalKillNum;
        }

    }
    /// <summary>
    /// 玩家失去单位后的广播事件
    /// </summary>
    private void OnPlayerLostUnit()
    {
        if (!GlobalStateKeeper.Instance.IsInState(2))
        {
            if (MissionManager.Instance.CurMissionType == MissionType.Normal)  //剿灭
            {
                // For Normal missions the KILLED label shows the number of the player's own lost
                // units (TotalLostNum).
                text_killed.Text = "KILLED:" + PlayerCommander2D.Instance.TotalLostNum;
            }
        }
    }
    /// <summary>
    /// 波数提升后的广播事件
    /// </summary>
    private void OnEndlessWaveIncrease()
    {
        if (!GlobalStateKeeper.Instance.IsInState(2))
        {
            if (MissionManager.Instance.CurMissionType == MissionType.Endless)  //无尽
            {
                // WAVEINDEX is shown plus one, so an index of 0 displays as WAVE:1.
                text_wave.Text = "WAVE:" + (AI_Endless.WAVEINDEX + 1);
            }
        }
    }

    /// <summary>
    /// 游戏时间更新后的广播事件
    /// </summary>
    /// <param name="_gameTime"></param>
    private void OnTimeRefresh(float _gameTime)
    {
        // Negative times are ignored entirely, leaving the previous text and colours unchanged.
        if (_gameTime < 0)  //<0 时不显示时间
        {
            return;
        }
        

        if (GlobalStateKeeper.Instance.IsInState(2))
        {
            text_time.Text = Util.GetTimeStrWithoutHours(_gameTime);

            // Both thresholds are checked on every refresh. At 30 or below the text turns red and
            // is never set back by this code. At 10 or below the scale jumps to 1.5 each refresh,
            // which Update shrinks again.
            if (_gameTime <= 30)
            {
                text_time.SetColor(Color.red);
            }
            if (_gameTime <= 10)
            {
                text_time.transform.localScale = Vector3.one * 1.5f;
            }


        }

        else
        {
            switch (MissionManager.Instance.CurMissionType)
            {
                case MissionType.Normal:
                    text_time.Text = Util.GetTimeStrWithoutHours(_gameTime);
                    break;
                case MissionType.Endless:
                    text_time.Text = Util.GetTimeStrWithoutHours(_gameTime);
                    break;
                case MissionType.Tutorial:
                    text_time.Text = Util.GetTimeStrWithoutHours(_gameTime);
                    break;
                case MissionType.TimeLimit:  //限时 
                    // Greying only goes one way: once the time drops below a threshold, that
                    // subtask stays grey. The colour check avoids calling SetColor again on later
                    // refreshes.
                    if (_gameTime < subtaskValue1)
                    {
                        if (text_subtask1.Color != Color.gray)
                        {
                            text_subtask1.SetColor(Color.gray);
                            simpol1.SetColor(Color.gray);
                        }
                    }

                    if (_gameTime < subtaskValue2)
                    {
                        if (text_subtask2.Color != Color.gray)
                        {
                            text_subtask2.SetColor(Color.gray);
                            simpol2.SetColor(Color.gray);
                        }
                    }

                    if (_gameTime <= 30)
                    {
                        text_timeCutDown.SetColor(Color.red);
                    }
                    if (_gameTime <= 10)
                    {
                        text_timeCutDown.transform.localScale = Vector3.one * 1.5f;
                    }
                    text_timeCutDown.Text = Util.GetTimeStrWithoutHours(_gameTime);
                    break;
            }
        }
    }

    /// <summary>
    /// 建造资源刷新广播
    /// </summary>
    private void OnCoinRefresh()
    {
        if (!GlobalStateKeeper.Instance.IsInState(2))
        {
            if (MissionManager.Instance.CurMissionType == MissionType.ResourceLimit)  //资源
            {
                // The comparison is strict. With a cap of 500, a total cost of 500 keeps the
                // subtask active and 501 greys it. Unlike the time case, the colour is assigned
                // through the Color property.
                if (PlayerCommander2D.Instance.TotalRecourceCost > subtaskValue1)
                {
                    text_subtask1.Color = Color.gray;
                    simpol1.Color = Color.gray;
                }


                if (PlayerCommander2D.Instance.TotalRecourceCost > subtaskValue2)
                {
                    text_subtask2.Color = Color.gray;
                    simpol2.Color = Color.gray;
                }
            }
        }
    }

    #endregion
}
