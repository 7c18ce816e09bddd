/*
 * Shows the player's rank credit and the bonus of its tier. One transition delegate handles both
 * ends. After bring-in it signals the tier items to update; after dismiss it hides the panel and
 * releases the mask.
 */
using UnityEngine;

public class VSRatingUI : BasePanel
{
    public SpriteText bonusVal;
    public VSRatingSliderArea myArea;
    public SpriteText vsVal_Text;
    void Awake()
    {
        InitUIPanel();
    }
    void Start()
    {
        VSRating vsRating = VSRatingData.GetVSRating(Player.Instance.RankCredit);
        bonusVal.Text = vsRating.bonus.ToString();
        // Start sets both texts, but OnBringIn refreshes only the bonus, so the credit text keeps
        // its Start value.
        vsVal_Text.Text = Player.Instance.RankCredit.ToString();
    }
    public void OnBringIn(Vector3 _tarPoint)
    {
        if (isActive)
            return;
        isActive = true;
        transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);

        VSRating vsRating = VSRatingData.GetVSRating(Player.Instance.RankCredit);
        bonusVal.Text = vsRating.bonus.ToString();
        // Added here as well as on dismiss so the item update broadcast fires after the bring-in
        // transition.
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.BringIn();
    }
    public override void OnDismiss()
    {
        if (!isActive)
            return;
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        // Transitions are told apart by name; any other transition is ignored.
        if(transition.name == "Dismiss Forward")
        {
            transform.position = OutUIMgr.Instance.DisappearPosition;
            GameController.Instance.DisactiveMask();
            OutUIMgr.Instance.DequeuePanel(this);
        }else if(transition.name == "Bring In Forward")
        {
            Messenger.Broadcast("VSRatingUIBringIn");
        }
    }
    void OnTapBack()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoPlayerInfoUI();
    }
}
