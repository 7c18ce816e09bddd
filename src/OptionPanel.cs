/*
 * Options popup that toggles music and sound. Start mutes both sources and connects the buttons. A
 * coroutine then applies the saved settings one second later through RefreshBtnState, which sets
 * mute, starts music if it is on but not playing, and plays the "On" or "Off" animation on each
 * indicator sprite. While the popup is open it replaces the mask's tap handlers with its own close
 * handler, and it restores the saved handlers on dismiss.
 */
using System;
using System.Collections;
using UnityEngine;

public class OptionPanel : BasePanel
{
    public AudioSource soundSource;
    public AudioSource musicSource;
    public UIButton btn_music;
    public UIButton btn_sound;
    public PackedSprite ps_musicState;
    public PackedSprite ps_soundState;
    private Delegate[] delegates;

    private void Awake()
    {

        InitUIPanel();
    }

    private void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_music, this, "OnTapMusic");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_sound, this, "OnTapSound");
        musicSource.mute = true;
        soundSource.mute = true;
        StartCoroutine(_StartMusicDelay());
    }

    private IEnumerator _StartMusicDelay()
    {
        yield return new WaitForSeconds(1);
        RefreshBtnState();
    }

    private void RefreshBtnState()
    {
        bool msc = GlobalStateKeeper.Instance.IsMusicOn();
        bool snd = GlobalStateKeeper.Instance.IsSoundOn();
        musicSource.mute = !msc;
        soundSource.mute = !snd;

        // Play is only called when music is on and not already playing, so a refresh never
        // restarts a playing track.
        if (msc && !musicSource.isPlaying)
        {
            musicSource.Play();
        }

        string musName = msc ? "On" : "Off";
        ps_musicState.PlayAnim(musName);

        string sndName = snd ? "On" : "Off";
        ps_soundState.PlayAnim(sndName);
    }

    #region Animate_First_Center

    public void OnBringIn(Vector3 _tarPoint)
    {
        if (isActive)
        {
            return;
        }

        isActive = true;

        transform.position = _tarPoint;

        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10);

        // The existing mask handlers are saved and cleared, so a mask tap while the popup is open
        // only closes the popup.
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnTapClose;

        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }
    #endregion

    #region Transitions_Common

    public override void OnDismiss()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
        MaskUI.OnMaskTap -= OnTapClose;
        // The popup's own handler is removed before the saved set is restored.
        MaskUI.SetDelegates(delegates);

        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

    #endregion

    private void OnTapClose()
    {
        OnDismiss();
    }

    private void OnTapMusic()
    {
        var on = GlobalStateKeeper.Instance.IsMusicOn();
        GlobalStateKeeper.Instance.SetMusicOn(!on);
        // on holds the old setting, so muting with it makes the source follow the new value at
        // once. RefreshBtnState then applies the stored setting again and updates the sprites.
        musicSource.mute = on;
        RefreshBtnState();
    }

    private void OnTapSound()
    {
        var on = GlobalStateKeeper.Instance.IsSoundOn();
        GlobalStateKeeper.Instance.SetSoundOn(!on);
        soundSource.mute = on;
        RefreshBtnState();
    }
}
