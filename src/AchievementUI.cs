/*
 * Achievement panel that refreshes its slider when opened, places a mask behind itself whose tap
 * closes it, and registers with OutUIMgr's panel queue. Dismissing unhooks the mask tap, and the
 * transition callback then moves the panel off screen, hides the mask and dequeues the panel.
 */
using UnityEngine;

public class AchievementUI : BasePanel {

    public AchievementSliderArea myArea;

    PanelID prePanelID;

    void Awake() {
        InitUIPanel();
	}

    public void OnBringIn(Vector3 _tarPoint) {
        if (isActive)
            return;
        isActive = true;
        myArea.Refresh();
        transform.position = _tarPoint;
		// The mask sits 10 units further along z, behind the panel.
		GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss() {
        if (!isActive)
            return;
        MaskUI.OnMaskTap -= OnDismiss;
        isActive = false;
        // Cleanup waits until the dismiss transition finishes.
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition) {
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }

    //从哪里打开后来到这里的
    public void SetPrePanelID(PanelID _prePanelID) {
        prePanelID = _prePanelID;
    }

    private void OnTapBack() {
        OnDismiss();
        // The value from SetPrePanelID picks where to return: Profile leads to player info, and
        // every other value leads to the main screen.
        switch (prePanelID) {
            case PanelID.Profile:
                OutUIMgr.Instance.GotoPlayerInfoUI();
                break;
            case PanelID.Upgrade:
                OutUIMgr.Instance.GotoMain();
                break;
            default:
                OutUIMgr.Instance.GotoMain();
                break;
        }
    }

    private void OnTapAchievement() {
        GPGSController.inst.ShowAchievement();
    }

    void OnLevelWasLoaded(int level) {
        string _type = PersistentDataHelper.GetValue("AccountType");
        // From scene index 2 onward, GooglePlayGame and GameCenter accounts re-report the current
        // tier of all twelve achievements.
        if (level >= 2) {
            if (_type == "GooglePlayGame" || _type == "GameCenter") {
                string[] s = new string[] { "stars", "level", "mission", "win", "planes", "tank", "tech", "amine", "killer", "atower", "atank", "vsrating" };
                foreach (var _s in s) {
                    AchievementMgr.Inst.UnlockAchievement(_s);
                }
            }
        }
    }
}
