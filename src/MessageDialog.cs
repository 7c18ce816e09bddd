/*
 * Displays a message with an optional help icon, animating in and out with scale and fade
 * transitions built in code. BringIn activates the object, sets the text and its size, records the
 * transition state and starts the show animation, while OnDismiss hides the icons and starts the
 * hide animation. TransitionDelegate handles the finished transition: it deactivates the object
 * after a dismiss or reshows the icon after a bring-in, then clears the state.
 */
using UnityEngine;

public class MessageDialog : BasePanel 
{
    [SerializeField]
    private SpriteText text_messageContent;

    [SerializeField]
    private PackedSprite ps_oneFingerAim;
    [SerializeField]
    private PackedSprite ps_oneFingerHoriz;
    [SerializeField]
    private PackedSprite ps_twoFingerHoriz;
    [SerializeField]
    private PackedSprite ps_twoFingerVerti;
    
    /// <summary>
    /// Holds the icon to show; HideAllIcon resets it to None, so a dismissed dialog remembers no
    /// icon.
    /// </summary>
    private HelpIconType iconType;

    private void Awake()
    {
        InitUIPanel();
    }

    private void HideAllIcon()
    {
        iconType = HelpIconType.None;

        if (ps_oneFingerAim != null)
            ps_oneFingerAim.gameObject.SetActive(false);
        if (ps_oneFingerHoriz != null)
            ps_oneFingerHoriz.gameObject.SetActive(false);
        if (ps_twoFingerHoriz != null)
            ps_twoFingerHoriz.gameObject.SetActive(false);
        if (ps_twoFingerVerti != null)
            ps_twoFingerVerti.gameObject.SetActive(false);
    }

    /// <summary>
    /// This hides the base InitUIPanel and builds both transitions here, and Awake calls this
    /// version because it is declared in MessageDialog.
    /// </summary>
    public new void InitUIPanel()
    {
        panel = GetComponent<UIPanel>();
        if(panel == null)
        {
            panel = gameObject.AddComponent<UIPanel>();
        }
        panel.blockInput = new bool[4];

        bringIn = panel.GetTransition(UIPanelManager.SHOW_MODE.BRING_IN);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.COLOR);
        // vec and color hold scale 1.2 and alpha 0, and vec2 and color2 hold scale 1 and alpha 1,
        // over 0.2 seconds; the dismiss below swaps these pairs.
        AnimParams param = new AnimParams(bringIn);
        param.delay = 0f;
        param.duration = 0.2f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.From;
        param.vec = new Vector3(1.2f, 1.2f, 1.2f);
        param.vec2 = new Vector3(1f, 1f, 1f);
        param.color = new Color(1f,1f,1f,0f);
        param.color2 = new Color(1f,1f,1f,1f);
        // The scale element and the colour element are given the same params object.
        bringIn.animParams[0] = param;
        bringIn.animParams[1] = param;

        dismiss = panel.GetTransition(UIPanelManager.SHOW_MODE.DISMISS);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.COLOR);
        param = new AnimParams(dismiss);
        param.delay = 0f;
        param.duration = 0.2f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.From;
        param.vec = new Vector3(1f, 1f, 1f);
        param.vec2 = new Vector3(1.2f, 1.2f, 1.2f);
        param.color = new Color(1f, 1f, 1f, 1f);
        param.color2 = new Color(1f, 1f, 1f, 0f);
        dismiss.animParams[0] = param;
        dismiss.animParams[1] = param;

        HideAllIcon();
    }

    public void BringIn(Vector3 _targetPoint, string _message, int _characterSize, HelpIconType _helpIcon = HelpIconType.None)
    {
        iconType = _helpIcon;

        gameObject.SetActive(true);
        transform.position= _targetPoint;
        text_messageContent.SetCharacterSize(_characterSize);
        text_messageContent.Text = _message;
        CompletedTransitioningEZTransition();
        // TransitionDelegate reads this state to decide whether to reshow the icon or deactivate
        // the object.
        transitionState = TransitionState.BringIn;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.BringIn();

        // The icon is shown right away and again when the bring-in transition completes.
        ShowIcon();
    }
    public override void OnDismiss()
    {
        HideAllIcon();
        CompletedTransitioningEZTransition();
        transitionState = TransitionState.Dismiss;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        // Deactivating only after the dismiss animation ends lets that animation play while the
        // object is still active.
        if (transitionState == TransitionState.Dismiss)
            gameObject.SetActive(false);
        else if (transitionState == TransitionState.BringIn)
        {
            ShowIcon();
        }
        
        // This is cleared so that a later callback with no new state does nothing.
        transitionState = TransitionState.None;
    }

    /// <summary>
    /// Maps iconType to its sprite; None, an unmatched type or an unassigned sprite field all end
    /// in HideAllIcon.
    /// </summary>
    private void ShowIcon()
    {
        PackedSprite ps = null;
        switch (iconType)
        {
            case HelpIconType.OneFingerAim:
                ps = ps_oneFingerAim;
                break;
            case HelpIconType.OneFingerHoriz:
                ps = ps_oneFingerHoriz;
                break;
            case HelpIconType.TwoFingerHoriz:
                ps = ps_twoFingerHoriz;
                break;
            case HelpIconType.TwoFingerVerti:
                ps = ps_twoFingerVerti;
                break;
        }

        if (ps != null)
        {
            ps.gameObject.SetActive(true);
        }
        else
            HideAllIcon();
    }
}
