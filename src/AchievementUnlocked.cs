/*
 * Shows a popup for an unlocked achievement. BindAchievement fills the name, description and star
 * count from the achievement manager. OnBringIn then places the panel, raises a mask behind it,
 * lights the stars and plays the EZGUI bring-in transition. Tapping OK dismisses it; when the
 * dismiss transition ends the panel hides itself, drops the mask and, 0.1 s later, broadcasts
 * "AchievementUnlocked_TapOK". BindAchievement has to run before OnBringIn, because starNum is
 * only set there.
 */
using UnityEngine;

public class AchievementUnlocked : BasePanel
{
    public SpriteText text_archName;
    public SpriteText text_archContent;
    public UIButton btn_ok;

    public PackedSprite[] stars;
    /// <summary>
    /// Number of stars to light. BindAchievement sets it to the manager's star value plus one, so a
    /// star value of 0 lights one star.
    /// </summary>
    int starNum;

    void Awake()
    {
        InitUIPanel();
    }

    void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_ok, this, "OnTapOK");
    }

    public void OnBringIn(Vector3 _targetPoint)
    {
        if (isActive)
            return;

        isActive = true;

        // Forces any running bring-in or dismiss to complete and resets transitionState, so the
        // new bring-in starts from None.
        CompletedTransitioningEZTransition();
        transitionState = TransitionState.BringIn;

        gameObject.SetActive(true);
        if (GameController.Instance != null)
        {
            // The mask is placed 21 units further along +Z than the panel.
            GameController.Instance.ActiveMask(_targetPoint + Vector3.forward * 21f);
        }
        transform.position = _targetPoint;
        RefreshStars(starNum);
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.BringIn();
    }

    public override void OnDismiss() 
    {
        if (!isActive)
            return;
        isActive = false;

        CompletedTransitioningEZTransition();
        transitionState = TransitionState.Dismiss;


        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    /// <summary>
    /// Returns false if any lookup or text fetch throws, for example on an unknown id or a star
    /// index outside config.descriptions. Fields already set before the throw keep their new
    /// values.
    /// </summary>
    public bool BindAchievement(string _achID)
    {
        bool result = true;
        try
        {
            Achievement config = AchievementMgr.Inst.GetAchivementConfigData(_achID);
            int star = AchievementMgr.Inst.GetStarById(_achID);
            // starNum takes the raw value before clamping: a star of -1 gives starNum 0, so no
            // stars light, while the description index below is clamped to 0.
            starNum = star + 1;
            star = star < 0 ? 0 : star;

            
            text_archName.Text = LanguageManager.Inst.GetText(config.name);
            text_archContent.Text = LanguageManager.Inst.GetText(config.name+"-desc", config.descriptions[star]);
        }
        catch
        {
            result = false;
        }
        return result;
    }


    /// <summary>
    /// Plays "On" for stars 0.._num-1 and "Off" for the rest; the StarEffect plays only on the last
    /// lit star. If _num exceeds stars.Length the loop stops at the array end and no effect plays.
    /// An _num of 0 or less turns every star off.
    /// </summary>
    void RefreshStars(int _num)
    {
        int index = 0;

        index = 0;
        for (; index < _num; index++)
        {
            if (index >= stars.Length)
                break;
            stars[index].PlayAnim("On");
            if (index == _num - 1)
            {
                StarEffect st = stars[index].GetComponent<StarEffect>();
                if (st != null)
                {
                    
                    st.Play();
                }
            }
        }
        
        // index carries over from the first loop, so only the stars left unlit are turned off.
        for (; index < stars.Length; index++)
        {
            stars[index].PlayAnim("Off");
        }
    }

  

    void OnTapOK()
    {
        OnDismiss();
    }


    
    /// <summary>
    /// Registered as a temporary delegate before each transition, so transitionState tells which
    /// transition has just finished; it is reset to None afterwards.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        if (transitionState == TransitionState.BringIn)
        {
            if (InGameCameraControl.IsExsit)
            {
                UnitsAudioHelper.PlayClip("gameEndLevUp", InGameCameraControl.Inst.CurPosition, SoundType.come);
            }
        }
        else if (transitionState == TransitionState.Dismiss)
        {
            if (GameController.Instance != null)
            {
                GameController.Instance.DisactiveMask();
            }
            this.gameObject.SetActive(false);
            // Listeners hear "AchievementUnlocked_TapOK" 0.1 s after the panel is hidden.
            Invoke("DismissTransitionCompleted", 0.1f);
        }
        transitionState = TransitionState.None;
    }

    void DismissTransitionCompleted()
    {
        Messenger.Broadcast("AchievementUnlocked_TapOK");
    }
}
