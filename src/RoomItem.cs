/*
 * One row in a Photon room list, filled from the room's custom properties. Its join button raises
 * the static TapJoinRoom callback with the bound RoomInfo, and does nothing when no callback is
 * set.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;


public class RoomItem : MonoBehaviour
{
    public SpriteText _mapName;
    public SysFontText playerName;
    public SpriteText playerLevel;
    public PackedSprite countrySpr;
    public UIButton _btnJoin;

    private RoomInfo bindRoom;

    public static RoomItemTap TapJoinRoom;

    void Start()
    {
        _btnJoin.scriptWithMethodToInvoke = this;
        _btnJoin.methodToInvoke = "OnJoinTap";
    }

    public void Init(RoomInfo _roomInfo)
    {
        bindRoom = _roomInfo;
        ExitGames.Client.Photon.Hashtable proper = _roomInfo.customProperties;

        // The casts expect OwnerName and OwnerLevel to be stored as strings and OwnerCountry as an
        // int.
        playerName.Text = (string)proper["OwnerName"];
        playerLevel.Text = "Lv " + (string)proper["OwnerLevel"];

        // Any country other than USA shows the "DE" flag, the same as PlayerCardItem.
        var c = (Country)(int)proper["OwnerCountry"];
        if (c == Country.USA)
            countrySpr.PlayAnim("USA");
        else
            countrySpr.PlayAnim("DE");
    }

    void OnJoinTap()
    {
        if (TapJoinRoom != null)
        {
            TapJoinRoom(bindRoom);
        }
    }

    void Update()
    {
        // Each frame, the name's renderer follows the level text's Clipped flag, so the name is
        // hidden whenever the level text is clipped.
        if (playerLevel.Clipped)
        {
            playerName.renderer.enabled = false;
        }
        else
            playerName.renderer.enabled = true;
    }
}
