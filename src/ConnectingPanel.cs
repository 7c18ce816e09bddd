/*
 * Modal panel shown while a match connection is set up. It closes itself once two or more peers
 * are connected, or when room creation or joining fails, through either GPGManager events or
 * Photon failure callbacks. While shown it takes over the mask, saving the mask's tap handlers on
 * bring-in and restoring them on dismiss.
 */
using UnityEngine;

public class ConnectingPanel : BasePanel
{
    public UIButton cancel, close;
    private System.Delegate[] delegates;

    void Awake()
    {
        InitUIPanel();
        // These subscriptions last for the object's lifetime and are undone in OnDestroy, so a
        // destroyed panel is not called back.
        GPGManager.PeersConnected += onPeersConnected;
        GPGManager.RoomCreatedFailed += onRoomCreatedFailed;
        GPGManager.JoinedRoomFailed += onJoinedRoomFailed;
    }

    void OnDestroy()
    {
        GPGManager.PeersConnected -= onPeersConnected;
        GPGManager.RoomCreatedFailed -= onRoomCreatedFailed;
        GPGManager.JoinedRoomFailed -= onJoinedRoomFailed;
    }
    // Use this for initialization
    void Start()
    {

    }

    public void OnBringIn(Vector3 _tarPoint, bool showCancel = true)
    {
        if (this.isActive)
            return;

        this.isActive = true;

        if (showCancel)
        {
            cancel.Hide(false);
            close.Hide(false);
        }
        else
        {
            cancel.Hide(true);
            close.Hide(true);
        }

        this.transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);

        // The handlers are saved and then cleared so tapping the mask does nothing while
        // connecting; OnDismiss puts them back.
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        OutUIMgr.Instance.EnqueuePanel(this);

        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!this.isActive)
            return;

        this.isActive = false;
        MaskUI.SetDelegates(delegates);
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    /// <summary>
    /// Runs after the dismiss transition: it hides the mask, moves the panel off screen and removes
    /// it from the panel queue.
    /// </summary>
    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        GameController.Instance.DisactiveMask();
        this.transform.position = OutUIMgr.Instance.DisappearPosition;
        OutUIMgr.Instance.DequeuePanel(this);
    }

    void OnTapClose()
    {
        // Disconnects before dismissing so the pending match setup is abandoned.
        GPGSController.inst.Disconnect();
        OnDismiss();
    }

    void onPeersConnected(int playersConnected)
    {
        // Fewer than two connected players leaves the panel up.
        if (playersConnected >= 2)
        {
            OnDismiss();
        }
    }

    void onRoomCreatedFailed(string error)
    {
        OnDismiss();
    }

    void onJoinedRoomFailed(string error)
    {
        OnDismiss();
    }

    /// <summary>
    /// Photon sends these failure messages to MonoBehaviours by method name, so these names must
    /// stay as they are.
    /// </summary>
    void OnPhotonCreateRoomFailed()
    {
        OnDismiss();
    }

    void OnPhotonJoinRoomFailed()
    {
        OnDismiss();
    }
}
