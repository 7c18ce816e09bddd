/*
 * Shows a tutorial prompt panel over a mask at a given point, records that the tutorial was
 * offered, and lets the player either skip to the guide or start the tutorial. Bring-in and
 * dismiss are both guarded by isActive. Cleanup waits until the dismiss transition has finished.
 */
using UnityEngine;


public class AskTutorialPanel : BasePanel
{
    [SerializeField]
    private UIButton btn_skip;

    [SerializeField]
    private UIButton btn_continue;

    [SerializeField]
    private UIButton btn_close;
    void Awake()
    {
        // Skip and close share one handler, so both dismiss the panel and start the guide.
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_skip, this, "OnTapSkip");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_close, this, "OnTapSkip");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_continue, this, "OnTapContinue");
        InitUIPanel();
    }

    public void OnBringIn(Vector3 _targetPoint)
    {
        if (isActive)
            return;
        isActive = true;
        PersistentDataHelper.RecordTryTutorial();
        // The mask sits one unit further along z than the panel, so it lies behind it.
        GameController.Instance.ActiveMask(_targetPoint + Vector3.forward);
        transform.position = _targetPoint;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive)
            return;
        isActive = false;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    /// <summary>
    /// Runs once the dismiss transition ends: it moves the panel off screen, removes the mask and
    /// takes the panel out of the queue.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        iTween.Stop(gameObject);
        transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();
        OutUIMgr.Instance.DequeuePanel(this);
    }

    private void OnTapSkip()
    {
        OnDismiss();
        GuideManager._inst.StartGuide();
    }

    private void OnTapContinue()
    {
        // Continue does not dismiss the panel; it only sets its own button inactive before
        // starting the tutorial.
        EZGUIUtil.SetBtnInActiveState(btn_continue);
        TeachingManager.StartTutorial();
    }
}
