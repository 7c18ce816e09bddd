/*
 * Builds the Photon room list shown in a scroll list. Refresh clears the list, keeps only open
 * rooms with fewer than two players, orders them by how close each owner's level is to the local
 * player's, and fills the list. The ordering splits rooms into those whose OwnerLevel custom
 * property is above the player's level and the rest, sorts each side outward from the player, then
 * alternates between the two sides. Display puts the quick-match item first and reuses pooled
 * copies of sourceRoomItem, instantiating more only when the pool is too small.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class ChooseRoomSliderArea : MonoBehaviour
{

    public UIScrollList scrollList;
    public GameObject sourceRoomItem;

    public GameObject fakeRoomItem; // 快速加入房间 fake RoomItem

    /// <summary>
    /// Pool of instantiated room entries; it only grows, and entries beyond the current room count
    /// are deactivated rather than destroyed.
    /// </summary>
    public List<GameObject> roomObjects = new List<GameObject>();

    void Start()
    {
    }
    /// <summary>
    /// 获取room列表
    /// </summary>
    public void Refresh()
    {
        ClearOldItems();
        List<RoomInfo> _validRoomList = GetValidRoomList();
        _validRoomList = SortRoomList(_validRoomList);
        ShowRoomList(_validRoomList);
    }

    void ClearOldItems()
    {
        scrollList.ClearList(false);
    }

    List<RoomInfo> GetValidRoomList()
    {
        List<RoomInfo> _roomList = new List<RoomInfo>();
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        RoomInfo _temp = null;
        for (int i = 0; i < rooms.Length; i++)
        {
            _temp = rooms[i];
            // A room is skipped when it is closed or already holds two or more players.
            if (!_temp.open || _temp.playerCount >= 2)
                continue;
            _roomList.Add(_temp);
        }
        return _roomList;
    }

    List<RoomInfo> SortRoomList(List<RoomInfo> orgList)
    {
        List<RoomInfo> result = new List<RoomInfo>();
        List<RoomInfo> largerThanPlayer = new List<RoomInfo>();
        List<RoomInfo> smallerThanPlayer = new List<RoomInfo>();
        foreach (RoomInfo _info in orgList)
        {
            // Rooms whose owner level equals the player's go to the smaller side, not the larger
            // one.
            if (this.IsBiggerThanPlayer(_info))
                largerThanPlayer.Add(_info);
            else
                smallerThanPlayer.Add(_info);
        }
        // Ascending puts the nearest higher level first and descending puts the nearest
        // lower-or-equal level first, so the interleave below starts from the closest matches.
        // Example with player level 5 and owner levels 8, 6, 5, 3: larger becomes 6, 8 and smaller
        // becomes 5, 3, giving 6, 5, 8, 3.
        this.SortAsc(ref largerThanPlayer);
        this.SortDesc(ref smallerThanPlayer);

        int cntLarger = largerThanPlayer.Count;
        int cntSmaller = smallerThanPlayer.Count;
        int indexLarger = 0;
        int indexSmaller = 0;
        // Each pass takes at most one room from each side. The cap is checked against
        // EtceteraValue.maxRoomCnt before each pair, and the loop stops after 21 passes at the
        // latest.
        for (int i = 0; i <= 20; ++i)
        {
            if (result.Count > (EtceteraValue.maxRoomCnt - 1))
                break;

            if (indexLarger < cntLarger)
            {
                result.Add(largerThanPlayer[indexLarger]);
                ++indexLarger;
            }

            if (indexSmaller < cntSmaller)
            {
                result.Add(smallerThanPlayer[indexSmaller]);
                ++indexSmaller;
            }
        }
        return result;
    }

    /// <summary>
    /// Bubble sort in place by OwnerLevel, swapping neighbours whose left level is strictly
    /// greater.
    /// </summary>
    void SortAsc(ref List<RoomInfo> orgList)
    {
        for (int i = 0; i < orgList.Count - 1; ++i)
        {
            for (int j = 0; j < orgList.Count - 1 - i; ++j)
            {
                if (this.LeftIsBigger(orgList[j], orgList[j + 1]))
                {
                    RoomInfo temp = orgList[j];
                    orgList[j] = orgList[j + 1];
                    orgList[j + 1] = temp;
                }
            }
        }
    }

    void SortDesc(ref List<RoomInfo> orgList)
    {
        for (int i = 0; i < orgList.Count - 1; ++i)
        {
            for (int j = 0; j < orgList.Count - 1 - i; ++j)
            {
                // Swaps whenever the left level is not greater, so equal neighbours are also
                // swapped.
                if (!this.LeftIsBigger(orgList[j], orgList[j + 1]))
                {
                    RoomInfo temp = orgList[j];
                    orgList[j] = orgList[j + 1];
                    orgList[j + 1] = temp;
                }
            }
        }
    }

    void ShowRoomList(List<RoomInfo> _roomList)
    {
        // The quick-match entry is added before the rooms so it sits at the top.
        scrollList.AddItem(fakeRoomItem);

        int _NumPlusOne = _roomList.Count;
        int _roomObjCount = roomObjects.Count;
        // Example: 7 rooms with 5 pooled objects instantiates 2 more; 3 rooms with 5 pooled
        // instantiates none.
        for (int i = 0; i < _NumPlusOne - _roomObjCount; i++)
        {
            GameObject _go = Instantiate(sourceRoomItem) as GameObject;
            roomObjects.Add(_go);
        }

        for (int i = 0; i < _NumPlusOne; i++)
        {
            scrollList.AddItem(roomObjects[i]);
            RoomItem _ri = roomObjects[i].GetComponent<RoomItem>();
            _ri.Init(_roomList[i]);
        }
        // Uses the pool size captured before growth, so only older entries past the room count are
        // hidden; with 3 rooms and 5 pooled, entries 3 and 4 are deactivated.
        for (int i = _NumPlusOne; i < _roomObjCount; i++)
        {
            this.roomObjects[i].SetActive(false);
        }
    }
    /// <summary>
    /// Inclusive window of two levels either side of the player: at level 10, levels 8 through 12
    /// pass.
    /// </summary>
    bool checkLevelRange(int otherLevel)
    {
        int _level = Player.Instance.Level;
        if (otherLevel <= _level + 2 && otherLevel >= _level - 2)
            return true;
        return false;
    }

    bool IsBiggerThanPlayer(RoomInfo room)
    {
        Hashtable table = room.customProperties;
        // Each room must carry an OwnerLevel property whose text parses as an int, or this lookup
        // throws.
        int level = int.Parse(table["OwnerLevel"].ToString());
        if (level > Player.Instance.Level)
            return true;
        else
            return false;
    }

    bool LeftIsBigger(RoomInfo room1, RoomInfo room2)
    {
        Hashtable table = room1.customProperties;
        int level1 = int.Parse(table["OwnerLevel"].ToString());
        Hashtable table2 = room2.customProperties;
        int level2 = int.Parse(table2["OwnerLevel"].ToString());

        if (level1 > level2)
            return true;
        else
            return false;
    }
}
