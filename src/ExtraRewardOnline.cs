/*
 * Shows the rating bonus after an online match. Show finds the rating the player held before this
 * match's points were added. It displays that rating's bonus on a win (0 otherwise) and plays the
 * matching rating icon. Init runs in Awake and sets up the UIPanel, a trigger collider sized to
 * the child sprites, and scale-and-fade transitions. BringIn plays the entry transition, which
 * plays a sound when it completes.
 */
using UnityEngine;


public class ExtraRewardOnline : MonoBehaviour
{
    public SpriteText text_bonusValue;
    public PackedSprite ps_ratingIcon;

    UIPanel panel;

    void Awake()
    {
        Init();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(FightResult _result, Reward _reward)
    {
        int curRankCredit = Player.Instance == null ? 0 : Player.Instance.RankCredit;
        // The current credit already includes this match's reward, so subtracting pointAdd gives
        // the pre-match credit, floored at 0. Example: 120 credit with pointAdd 20 looks up the
        // rating for 100.
        int preRankCredit = curRankCredit - _reward.pointAdd;
        if (preRankCredit < 0)
        {
            preRankCredit = 0;
        }

        VSRating rating = VSRatingData.GetVSRating(preRankCredit);

        text_bonusValue.Text = _result == FightResult.Win ? rating.bonus.ToString() : "0";

        ps_ratingIcon.PlayAnim(rating.id);
    }

    public void BringIn()
    {
        // A hidden reward object is not brought in, so no transition or sound plays.
        if (!gameObject.activeSelf)
        {
            return;
        }
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.BringIn();
    }

    /// <summary>
    /// Runs when the transition ends. The sound plays only when the in-game camera exists, because
    /// its position is where the clip plays.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        if (InGameCameraControl.IsExsit)
        {
            UnitsAudioHelper.PlayClip("extraAward", InGameCameraControl.Inst.CurPosition, SoundType.come);
        }
    }
    

    void Init()
    {
        panel = GetComponent<UIPanel>();
        if (panel == null)
        {
            panel = gameObject.AddComponent<UIPanel>();
        }

        // Uses the same sizing as BasePanel: the largest sprite width under 900 and height under
        // 700.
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

        EZTransition bringIn = panel.GetTransition(UIPanelManager.SHOW_MODE.kBringInForward);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.OBJ_ALPHA);
        bringIn.AddElement(EZAnimation.ANIM_TYPE.BLUR_ALPHA);


        AnimParams param = new AnimParams(bringIn);
        param.delay = 0;
        param.duration = 0.3f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.FromTo;
        // Bring-in zooms from 5x down to 1.3x over 0.3 s while fading in, so the panel rests
        // enlarged. The dismiss below still starts from scale 1.
        param.vec = new Vector3(5, 5, 5);
        param.vec2 = new Vector3(1.3f, 1.3f, 1.3f);
        param.color = new Color(1f, 1f, 1, 0);
        param.color2 = new Color(1, 1, 1, 1);

        bringIn.animParams[0] = param;
        bringIn.animParams[1] = param;
        bringIn.animParams[2] = param;

        EZTransition dismiss = panel.GetTransition(UIPanelManager.SHOW_MODE.kDismissForward);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.SCALE);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.OBJ_ALPHA);
        dismiss.AddElement(EZAnimation.ANIM_TYPE.BLUR_ALPHA);


        param = new AnimParams(dismiss);
        param.delay = 0;
        param.duration = 0.2f;
        param.easing = EZAnimation.EASING_TYPE.Linear;
        param.mode = EZAnimation.ANIM_MODE.FromTo;
        param.vec = new Vector3(1f, 1f, 1f);
        param.vec2 = new Vector3(1.2f, 1.2f, 1.2f);
        param.color = new Color(1f, 1f, 1, 1);
        param.color2 = new Color(1, 1, 1, 0);

        dismiss.animParams[0] = param;
        dismiss.animParams[1] = param;
        dismiss.animParams[2] = param;
    }
}
