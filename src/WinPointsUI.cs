/*
 * Shows the player's versus-reward progress. It requests profile:getVSRewardInfo, fills a progress
 * bar from the points, labels five reward slots at 20 to 100 points, and counts down to a reset
 * time once a second. A slot button claims its reward through profile:getVsReward once the points
 * reach its mark, then stores the returned gold and silver on the player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WinPointsUI : BasePanel {

    public UIProgressBar barPoints;
    public SpriteText txtTime;
    public SpriteText[] txt;
    private TimeSpan myTs;
    private int currentPoint;
    /// <summary>
    /// Point thresholds for the five reward slots, matched by index to txt and to the five vsReward
    /// flags.
    /// </summary>
    private int [] rewardMarks  = new int[]{20,40,60,80,100};

	void Awake () {
        InitUIPanel();
	}

    void Start()
    {
        Init();
    }

    public void Init()
    {
        GetRewardInfo();
        // Labels are reset for exactly five slots, so txt needs at least five entries.
        for (int i = 0; i < 5; i++)
        {
            txt[i].Text = "Need More";
        }
    }

    #region Show or Dismiss self
    public void OnBringIn(Vector3 _tarPoint)
    {
        if (isActive) { return; }
        isActive = true;
        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
        MaskUI.OnMaskTap += OnDismiss;
        // Init is invoked by name after half a second, once the bring-in transition has had
        // time to start.
        Invoke("Init", 0.5f);
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive) { return; }
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }
    #endregion

    private void GetRewardInfo()
    {
        // Requests are sent only after the player's profile has loaded; otherwise nothing changes.
        if (Player.Instance.IsLoadedProfile)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            GameController.Instance.userService.SyncData("profile:getVSRewardInfo", parameters, OnSuccess, OnError, null, true);
        }
    }

    private void GetReward(int id)
    {
        if (Player.Instance.IsLoadedProfile)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("rewardId", id.ToString());
            GameController.Instance.userService.SyncData("profile:getVsReward", parameters, OnSuccessReward, OnError, null, false);
        }
    }

    private void OnError(object result)
    {
        print(result);
    }

    private void OnSuccess(object result)
    {
        Hashtable ht = (Hashtable)result;
        if (ht.ContainsKey("point"))
        {
            currentPoint = int.Parse(ht["point"].ToString());
            // Example: 45 points fill the bar to 0.45 and reach the 20 and 40 marks, while 130
            // points are capped at a full bar.
            float v = currentPoint / 100f;
            if (v > 1) { v = 1f; }
            barPoints.Value = v;
            if (ht.ContainsKey("vsReward"))
            {
                // vsReward is read as five comma-separated integers, one per slot. A 0 marks a
                // reached slot as unclaimed, shown as "Recive", and any other value as already
                // taken.
                string [] rewards = ht["vsReward"].ToString().Split(",".ToCharArray());
                int[] nums = new int[5];
                for (int i = 0; i < 5; i++)
                {
                    nums[i] = int.Parse(rewards[i]);
                    if (currentPoint >= rewardMarks[i])
                    {
                        if (nums[i] == 0)
                        {
                            txt[i].Text = "Recive";
                        }
                        else
                        {
                            txt[i].Text = "Recived";
                        }
                    }
                    else
                    {
                        txt[i].Text = "NeedMore";
                    }
                }
                
            }
        }

        if (ht.ContainsKey("resetTime"))
        {
            // The remaining time is the server reset time minus local time. Example: 3 h 5 min 7 s
            // first shows "3 :5 :7", and the first Tick shows "03:05:06".
            myTs = DateTime.Parse(ht["resetTime"].ToString()) - DateTime.Now;
            txtTime.Text = myTs.Hours + " :" +
                             myTs.Minutes + " :" +
                             myTs.Seconds;
            // Clears earlier invokes, including a still-pending Init, so a repeat response
            // never starts a second ticking timer.
            CancelInvoke();
            InvokeRepeating("Tick", 0.0f, 1.0f);
        }
    }

    private void OnSuccessReward(object result)
    {
        Hashtable ht = (Hashtable)result;

        // Gold and silver are replaced by the response values, not added to.
        Player.Instance.Gold = int.Parse(ht["gold"].ToString());
        Player.Instance.Silver = int.Parse(ht["silver"].ToString());
    }

    void Tick()
    {
        TimeSpan ts = TimeSpan.FromMilliseconds(1000);
        // Each call removes one second from the remaining span.
        myTs = myTs.Subtract(ts);
        txtTime.Text = myTs.Hours.ToString("D2") + ":" + myTs.Minutes.ToString("D2") + ":" + myTs.Seconds.ToString("D2");
    }

    #region button click

    private void OnButtonLeaderboard()
    {
        OutUIMgr.Instance.GotoRankUI();
    }

    private void OnButtonBack()
    {
        // Back dismisses the UIPanel directly rather than through OnDismiss, then returns to the
        // main screen.
        base.gameObject.GetComponent<UIPanel>().Dismiss();
        OutUIMgr.Instance.GotoMain();
    }

    private void OnButton(int n)
    {
        // Slots below their mark ignore the tap; otherwise the label switches to "Recived" before
        // the request is sent.
        if (currentPoint < rewardMarks[n])
        {
            return;
        }
        txt[n].Text = "Recived";
        GetReward(n);
    }

    private void OnButton1()
    {
        OnButton(0);
    }

    private void OnButton2()
    {
        OnButton(1);
    }

    private void OnButton3()
    {
        OnButton(2);
    }

    private void OnButton4()
    {
        OnButton(3);
    }

    private void OnButton5()
    {
        OnButton(4);
    }

    #endregion
}
