/*
 * Popup shown for an earned achievement. It displays the name, the current tier's description and
 * lit stars, and closes on OK or a mask tap. While it is open, the mask's earlier tap handlers are
 * set aside so only its dismissal runs, and they are put back on dismiss.
 */
using UnityEngine;

/// <summary>
/// 右下角获得成就时出现的奖杯
/// </summary>
public class GainAchievementPanel : BasePanel {

    public SpriteText text_archName;
    public SpriteText text_archContent;
    public UIButton btn_ok;
    public PackedSprite[] stars;

    int starNum = 0;
    string archId;

    System.Delegate[] delegates;

    void Awake() {
        InitUIPanel();
	}

	void Start () {
        // OnTapOK is bound by its method name, so renaming it breaks the button.
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_ok, this, "OnTapOK");
    }

    public void OnBringIn(Vector3 _tarPoint, string _archId) {
        if (isActive)
            return;
        archId = _archId;
        isActive = true;
        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        //禁止mask响应，弹出之类的函数，都会造成mask上的各种函数绑定影响，需要重新绑定
        delegates = MaskUI.GetDelegates();
        // Handlers saved here are restored as a whole in OnDismiss.
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
        BindAchievement(archId);

        OutUIMgr.Instance.PlayClip("UISuccess");
    }

    public override void OnDismiss() {
        if (!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        //绑定之前的方法
        MaskUI.SetDelegates(delegates);
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition) {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

    public void BindAchievement(string _achID) {
        Achievement _ach = AchievementMgr.Inst.GetAchivementConfigData(_achID);
        int temp = AchievementMgr.Inst.GetStarById(_achID);
        // Tier -1 to 2 becomes 0 to 3 lit stars. The description index is floored at 0, so tier -1
        // uses the first entry.
        starNum = temp + 1;
        temp = temp < 0 ? 0 : temp;
        text_archName.Text = LanguageManager.Inst.GetText(_ach.name);
        text_archContent.Text = LanguageManager.Inst.GetText(_ach.name + "-desc", _ach.descriptions[temp]);
        RefreshStars(starNum);
    }

    void RefreshStars(int _num) {
        int i = 0;
        // Lights the first _num stars and plays StarEffect on the last lit one; the second loop
        // turns the rest off. Example: _num 2 with three stars lights 0 and 1, plays the effect on
        // 1 and turns 2 off.
        for(i=0; i<_num; i++) {
            if (i >= stars.Length) {
                break;
            }
            stars[i].PlayAnim("On");
            if (i == _num - 1) {
                StarEffect effect = stars[i].GetComponent<StarEffect>();
                if (effect != null) {
                    effect.Play();
                }
            }
        }
        for (; i < stars.Length; i++) {
            stars[i].PlayAnim("Off");
        }
    }

    void OnTapOK() {
        OnDismiss();
    }
}
