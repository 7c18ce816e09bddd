/*
 * Base class for EZGUI popup panels. InitUIPanel makes sure a UIPanel exists and adds a trigger
 * BoxCollider sized to the child sprites. It also sets up bring-in and dismiss transitions that
 * scale and fade. Subclasses call InitUIPanel in Awake, keep isActive and transitionState
 * themselves, and call CompletedTransitioningEZTransition before starting a new transition.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    public PanelID panelID;

    /// <summary>
    /// Subclasses set and clear this to ignore repeated bring-in or dismiss calls.
    /// </summary>
    protected bool isActive;
    protected TransitionState transitionState;
    protected EZTransition bringIn;
    protected EZTransition dismiss;

    public UIPanel panel;

    public virtual void OnDismiss()
    {

    }

    public void InitUIPanel()
    {
        panel = GetComponent<UIPanel>();
        if (panel == null)
        {
            panel = gameObject.AddComponent<UIPanel>();
        }

        // The collider takes the largest sprite width under 900 and the largest height under 700.
        // With no sprites, or only larger ones, that size is zero.
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        boxCollider.center = Vector3.zero;
        SpriteRoot[] sprites = gameObject.GetComponentsInChildren<SpriteRoot>();
        float width = 0, height = 0;
        foreach (SpriteRoot sprite in sprites)
        {
            if (sprite.width > width && sprite.width < 900)
            {
                width = sprite.width;
            }
            if (sprite.height > height && sprite.height < 700)
            {
                height = sprite.height;
            }
        }
        boxCollider.size = new Vector3(width, height, 0);

        // Replaces blockInput with four entries, all false.
        panel.blockInput = new bool[4];
        bringIn = panel.GetTransition(UIPanelManager.SHOW_MODE.kBringInForward);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.OBJ_ALPHA);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.BLUR_ALPHA);


        AnimParams param = new AnimParams(bringIn);
        param.delay = 0;
        param.duration = 0.2f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.FromTo;
        // Bring-in scales from 1.2 down to 1 and fades alpha from 0 to 1 over 0.2 s. One params
        // object is shared by all three elements.
        param.vec = new Vector3(1.2f, 1.2f, 1.2f);
        param.vec2 = new Vector3(1, 1, 1);
        param.color = new Color(1f, 1f, 1, 0);
        param.color2 = new Color(1, 1, 1, 1);

        bringIn.animParams[0] = param;
        bringIn.animParams[1] = param;
        bringIn.animParams[2] = param;

        dismiss = panel.GetTransition(UIPanelManager.SHOW_MODE.kDismissForward);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.OBJ_ALPHA);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.BLUR_ALPHA);


        param = new AnimParams(dismiss);
        param.delay = 0;
        param.duration = 0.2f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.FromTo;
        // Dismiss reverses bring-in: it scales from 1 to 1.2 and fades alpha from 1 to 0 over 0.2
        // s.
        param.vec = new Vector3(1f, 1f, 1f);
        param.vec2 = new Vector3(1.2f, 1.2f, 1.2f);
        param.color = new Color(1f, 1f, 1, 1);
        param.color2 = new Color(1, 1, 1, 0);

        dismiss.animParams[0] = param;
        dismiss.animParams[1] = param;
        dismiss.animParams[2] = param;

        transitionState = TransitionState.None;
    }

    /// <summary>
    /// When a transition is running, it is completed at once, chosen by transitionState, and the
    /// state is reset to None. When nothing is running, the state is left unchanged.
    /// </summary>
    protected void CompletedTransitioningEZTransition()
    {
        if (panel.IsTransitioning)
        {
            if (transitionState == TransitionState.BringIn)
            {
                panel.TransitionCompleted(bringIn);
            }
            else if (transitionState == TransitionState.Dismiss)
            {
                panel.TransitionCompleted(dismiss);
            }

            transitionState = TransitionState.None;
        }
    }
}
