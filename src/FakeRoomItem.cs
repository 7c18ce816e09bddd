/*
 * Quick-match list entry. Its join button starts a new room with normal map length and game mode
 * instead of joining an existing one.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class FakeRoomItem : MonoBehaviour
{
    public SpriteText _mapName;
    public UIButton _btnJoin;

    void Start()
    {
        _btnJoin.scriptWithMethodToInvoke = this;
        _btnJoin.methodToInvoke = "OnJoinTap";
    }

    public void Init()
    {
        _mapName.Text = "QUICK MATCH";
    }

    void OnJoinTap()
    {
        // 创建随机房间
        GlobalStateKeeper.Instance.MapLength_ = MapLength.Normal;
        GlobalStateKeeper.Instance.GameMode_ = GameMode.Normal;

        PhotonNetworkRoomManager.inst.CreateRoom();
    }
}
