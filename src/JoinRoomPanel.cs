/*
 * Panel that lists joinable Photon rooms through its ChooseRoomSliderArea and joins the one the
 * player taps. Bringing it in refreshes the list after half a second. The static
 * RoomItem.TapJoinRoom event routes taps on room entries to OnJoinTap, which dismisses the panel
 * and then either joins or refreshes. Closing through the mask cancels the pending refresh and
 * disconnects from Photon. A static Instance points to the live panel and is cleared when it is
 * destroyed.
 */
using UnityEngine;

public class JoinRoomPanel : BasePanel
{
    public ChooseRoomSliderArea sliderArea;

    public static JoinRoomPanel Instance;

    public bool IsActive()
    {
        return isActive;
    }

    void Awake()
    {
        Instance = this;
        InitUIPanel();
    }

    public void InitUIPanel()
    {
        panel = GetComponent<UIPanel>();

        if (panel == null)
        {
            panel = this.gameObject.AddComponent<UIPanel>();
        }
        //collider 用于响应点按操作
        BoxCollider bc = this.gameObject.AddComponent<BoxCollider>();
        bc.isTrigger = true;
        bc.center = Vector3.zero;

        // The collider is sized to the widest and tallest child sprites, ignoring any 900 or wider
        // and any 700 or taller; for example, widths 800, 950 and 300 give 800.
        SpriteRoot[] spriteRoots = this.gameObject.GetComponentsInChildren<SpriteRoot>();
        float _maxWidth = 0f;//宽
        float _maxHeight = 0f;//高

        foreach (SpriteRoot _sr in spriteRoots)
        {
            if (_sr.width > _maxWidth && _sr.width < 900f)
                _maxWidth = _sr.width;
            if (_sr.height > _maxHeight && _sr.height < 700f)
                _maxHeight = _sr.height;
        }

        bc.size = new Vector3(_maxWidth, _maxHeight, 0f); 

        panel.blockInput = new bool[] { false, false, false, false };
        //面板显示
        EZTransition bringInTransition = panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
        // Bring-in scales from 1.2 down to 1 over 0.2 seconds, and the dismiss transition below
        // reverses it, from 1 up to 1.2.
        bringInTransition.AddElement(EZAnimation.ANIM_TYPE.Scale);
        AnimParams bringInParam = new AnimParams(bringInTransition);
        bringInParam.delay = 0f;
        bringInParam.duration = 0.2f;
        bringInParam.easing = EZAnimation.EASING_TYPE.Linear;
        bringInParam.mode = EZAnimation.ANIM_MODE.FromTo;
        bringInParam.vec = new Vector3(1.2f, 1.2f, 1.2f);
        bringInParam.vec2 = Vector3.one;
        bringInTransition.animParams[0] = bringInParam;
        //面板隐藏
        EZTransition backTransition = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
        backTransition.AddElement(EZAnimation.ANIM_TYPE.Scale);
        bringInParam = new AnimParams(backTransition);
        bringInParam.delay = 0f;
        bringInParam.duration = 0.2f;
        bringInParam.easing = EZAnimation.EASING_TYPE.Linear;
        bringInParam.mode = EZAnimation.ANIM_MODE.FromTo;
        bringInParam.vec = Vector3.one;
        bringInParam.vec2 = new Vector3(1.2f, 1.2f, 1.2f);
        backTransition.animParams[0] = bringInParam;
    }

    // Use this for initialization
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy. Removal with a new delegate works because
        // delegates compare by target and method.
        RoomItem.TapJoinRoom += new RoomItemTap(OnJoinTap);
    }

    void OnDestroy()
    {
        Instance = null;
        sliderArea = null;
        RoomItem.TapJoinRoom -= new RoomItemTap(OnJoinTap);
    }

    public void Refresh()
    {
        sliderArea.Refresh();
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        if (this.isActive)
            return;
        this.isActive = true;

        this.transform.position = _tarPoint;
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
        MaskUI.OnMaskTap += this.OnCloseTap;

        // Refresh is invoked by method name, so it must keep its name; OnCloseTap cancels it if
        // the panel closes first.
        Invoke("Refresh", 0.5f);//延时0.5秒调用刷新当前房间列表
        OutUIMgr.Instance.EnqueuePanel(this);//加入ui管理器列表

        panel.BringIn();//面板带入
    }

    public override void OnDismiss()
    {
        if (!this.isActive)
            return;

        this.isActive = false;

        MaskUI.OnMaskTap -= this.OnCloseTap;
        panel.AddTempTransitionDelegate(TransitionDelegate);
        panel.Dismiss();
    }

    void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        this.transform.position = OutUIMgr.Instance.DisappearPosition;
        GameController.Instance.DisactiveMask();

        OutUIMgr.Instance.DequeuePanel(this);
    }

    void OnRefreshTap()
    {
        Refresh();
    }

    void OnCloseTap()
    {
        CancelInvoke();
        // Closing the list drops the Photon connection as well as the panel.
        PhotonNetwork.Disconnect();
        this.OnDismiss();
    }

    void OnJoinTap(RoomInfo _roomInfo)
    {
        // The panel is dismissed first in every case, including when the room cannot be joined.
        this.OnDismiss();
        // A missing or closed room just refreshes the list.
        if (_roomInfo == null || !_roomInfo.open)
        {
            sliderArea.Refresh();
        }
        else
        {
            // Two players count as full here, the same limit ChooseRoomSliderArea filters on. The
            // room may have filled since the list was built, so a full room shows a message and
            // refreshes the list.
            if (_roomInfo.playerCount >= 2)
            {
                OutUIMgr.Instance.PopText("This Room is full ... ");
                sliderArea.Refresh();
                return;
            }
            PhotonNetworkRoomManager.inst.JoinRoom(_roomInfo);
        }
    }
}
