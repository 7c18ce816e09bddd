/*
 * Shows a global and a friends leaderboard for four score categories in two scroll lists. A tab
 * toggle picks the category and the player's own score. It then either re-renders cached rows,
 * when that category was fetched within refreshTime seconds, or requests
 * profile:getLeaderboardData. OnSuccess parses the response into the category's cached lists
 * through the itemDatas and friendItemDatas aliases, then rebuilds both lists from a grow-only
 * pool of row objects. isRefreshing blocks further toggles until the request succeeds or fails,
 * and the two list cameras are switched off while an info box is shown or after a failed request.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// One parsed leaderboard entry; position is its 1-based index in the server's list.
/// </summary>
public class ItemData
{
    public int position;
    public string countryId;
    public string userId;
    public string country;
    public string userAlias;
    public int content;
}

public class LeaderboardUI : BasePanel {

    public Camera allCamera, friendCamera;
    public UIScrollList listAllPlayers;
    public UIScrollList listFriends;
    public SpriteText friendsText;
    public SpriteText allPlayersText;
    public UIRadioBtn winTimesButton;
    public UIRadioBtn NPCKillsButton;
    public UIRadioBtn VSKillsButton;
    public UIRadioBtn VSRatingButton;
    public GameObject leaderboardItemPrefab;
    public int maxNum = 25;
    /// <summary>
    /// Server-reported rank of the player for each category, copied into currentRank when that
    /// category is chosen.
    /// </summary>
    public int rankWin = 0;
    public int rankNPC = 0;
    public int rankVSKill = 0;
    public int rankVSRating = 0;
    private int currentRank = 0;
    /// <summary>
    /// Seconds during which switching back to a category reuses its cached rows instead of
    /// requesting again.
    /// </summary>
    public float refreshTime = 240f;
    public bool isRefreshing = false;
    /// <summary>
    /// Time.time of each category's last request. Start sets them far in the past so that, with the
    /// default refreshTime, the first toggle of each category fetches.
    /// </summary>
    private float lastWinTime, lastNPCKillTime,lastVSKillTime,lastVSRatingTime;
    List<LeaderboardItem> leaderboardItems = new List<LeaderboardItem>(30);
    List<LeaderboardItem> friendboardItems = new List<LeaderboardItem>(30);
    List<ItemData> itemDatasWin = new List<ItemData>();
    List<ItemData> friendItemDatasWin = new List<ItemData>();
    
    List<ItemData> itemDatasNPC = new List<ItemData>();
    List<ItemData> friendItemDatasNPC = new List<ItemData>();
    
    List<ItemData> itemDatasVSKill = new List<ItemData>();
    List<ItemData> friendItemDatasVSKill = new List<ItemData>();
    
    List<ItemData> itemDatasVSRating = new List<ItemData>();
    List<ItemData> friendItemDatasVSRating = new List<ItemData>();

    /// <summary>
    /// Aliases to one of the four category list pairs above, so clearing or filling them changes
    /// that category's cache.
    /// </summary>
    List<ItemData> itemDatas = new List<ItemData>();
    List<ItemData> friendItemDatas = new List<ItemData>();
    /// <summary>
    /// Server country codes are 1-based: code 1 maps to "USA", 2 to "UK" and 3 to "GER".
    /// </summary>
    private string[] countrys = { "USA", "UK", "GER" };
    /// <summary>
    /// Server field name of the current category. It selects the cache lists, the rank field to
    /// update and each entry's score key.
    /// </summary>
    private string paramString = "winOnline";
    private int paramValue;

    void Awake()
    {
        // The list cameras are switched off while an info box is up and switched back on once it
        // is dismissed.
        Messenger.AddListener("InfoBoxUIDismissed", InfoBoxUIDismissed);
        Messenger.AddListener("InfoBoxUIBringIn", InfoBoxUIBringIn);
        InitUIPanel();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("InfoBoxUIDismissed", InfoBoxUIDismissed);
        Messenger.RemoveListener("InfoBoxUIBringIn", InfoBoxUIBringIn);
    }

    void InfoBoxUIDismissed()
    {
        allCamera.enabled = true;
        friendCamera.enabled = true;
    }

    void InfoBoxUIBringIn()
    {
        allCamera.enabled = false;
        friendCamera.enabled = false;
    }

    void Start () {
        lastWinTime = lastNPCKillTime = lastVSKillTime = lastVSRatingTime = -10000f;
        // Loading the win category at start also selects its radio button.
        OnToggleWin();
	}

    #region Show or Dismiss self
    public void OnBringIn(Vector3 _tarPoint)
    {
        if (isActive) { return; }
        isActive = true;
        transform.position = _tarPoint;
        // The mask sits 10 units farther along z than the panel, and tapping it dismisses the
        // panel through OnDismiss.
        GameController.Instance.ActiveMask(_tarPoint + Vector3.forward * 10f);
        MaskUI.OnMaskTap += OnDismiss;
        OutUIMgr.Instance.EnqueuePanel(this);
        panel.BringIn();
    }

    public override void OnDismiss()
    {
        if (!isActive) { return; }
        isActive = false;
        MaskUI.OnMaskTap -= OnDismiss;
        // Repositioning, hiding the mask and dequeuing happen in TransitionDelegate, which is
        // registered only for this dismiss transition.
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

    private void ChooseItemData(string _param)
    {
        switch (_param)
        { 
            case "winOnline":
                itemDatas = itemDatasWin;
                currentRank = rankWin;
                break;
            case "killOffline":
                itemDatas = itemDatasNPC;
                currentRank = rankNPC;
                break;
            case "killOnline":
                itemDatas = itemDatasVSKill;
                currentRank = rankVSKill;
                break;
            case "rankCredit":
                itemDatas = itemDatasVSRating;
                currentRank = rankVSRating;
                break;
            default:
                break;
        }
    }

    private void OnSuccess(object result)
    {
        isRefreshing = false;
        Hashtable ht = (Hashtable)result;
        if (ht != null)
        {
            // Toggles are blocked while isRefreshing is set, so paramString still names the
            // category that was requested. Updating the rank before the allPlayers block lets
            // ChooseItemData copy the new value into currentRank.
            if (ht.ContainsKey("rank"))
            {
                int rank = int.Parse(ht["rank"].ToString());
                switch (paramString)
                {
                    case "winOnline":
                        rankWin = rank;
                        break;
                    case "killOffline":
                        rankNPC = rank;
                        break;
                    case "killOnline":
                        rankVSKill = rank;
                        break;
                    case "rankCredit":
                        rankVSRating = rank;
                        break;
                }
            }

            if (ht.ContainsKey("allPlayers"))
            {
                ChooseItemData(paramString);
                // Clearing the alias empties that category's cache, so rows from an earlier fetch
                // of it are replaced.
                itemDatas.Clear();
                ArrayList allPlayers = (ArrayList)ht["allPlayers"];
                for (int i = 0; i < allPlayers.Count; i++)
                {
                    Hashtable player = (Hashtable)allPlayers[i];
                    ItemData itemdata = new ItemData();
                    itemdata.userId = player["userId"].ToString();
                    itemdata.country = countrys[int.Parse(player["country"].ToString()) - 1];
                    if (player["userAlias"] != null)
                    {
                        itemdata.userAlias = player["userAlias"].ToString();
                    }
                    else
                    {
                        itemdata.userAlias = "Guest";
                    }
                    // Entries without the category's score key keep content 0.
                    if (player.Contains(paramString))
                    {
                        itemdata.content = int.Parse(player[paramString].ToString());
                    }
                    // Position follows server order, so the third entry becomes 3.
                    itemdata.position = i + 1;
                    itemDatas.Add(itemdata);
                }
                // Only the all-players list is redrawn here; the friends list is redrawn by its
                // own branch if the response has one.
                RefreshBoard(itemDatas.Count);
            }
            if (ht.ContainsKey("friends"))
            {
                ChooseFriendItemData(paramString);
                friendItemDatas.Clear();
                ArrayList friends = (ArrayList)ht["friends"];
                for (int i = 0; i < friends.Count; i++)
                {
                    Hashtable player = (Hashtable)friends[i];
                    ItemData itemdata = new ItemData();
                    itemdata.userId = player["userId"].ToString();
                    itemdata.country = countrys[int.Parse(player["country"].ToString()) - 1];
                    if (player["userAlias"] != null)
                    {
                        itemdata.userAlias = player["userAlias"].ToString();
                    }
                    else
                    {
                        itemdata.userAlias = "Guest";
                    }
                    if (player.Contains(paramString))
                    {
                        itemdata.content = int.Parse(player[paramString].ToString());
                    }
                    friendItemDatas.Add(itemdata);
                    itemdata.position = i + 1;
                }
                RefreshFriendBoard(friendItemDatas.Count);
            }
        }
    }

    void ChooseFriendItemData(string _param)
    {
        switch (_param)
        { 
            case "winOnline":
                friendItemDatas = friendItemDatasWin;
                break;
            case "killOffline":
                friendItemDatas = friendItemDatasNPC;
                break;
            case "killOnline":
                friendItemDatas = friendItemDatasVSKill;
                break;
            case "rankCredit":
                friendItemDatas = friendItemDatasVSRating;
                break;
            default:
                break;

        }
    }

    private void OnError(object result)
    {
        isRefreshing = false;
        // A failed request clears the busy flag and hides both lists by switching their cameras
        // off; InfoBoxUIDismissed switches them on again.
        allCamera.enabled = false;
        friendCamera.enabled = false;
    }

    void GetLeaderborad()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // sortValue is the player's own score in this category, set by the toggle before this
        // call, and friendsId is sent empty.
        parameters.Add("sortField", paramString);
        parameters.Add("sortValue", paramValue.ToString());
        parameters.Add("friendsId", string.Empty);
        GameController.Instance.userService.SyncData("profile:getLeaderboardData", parameters, OnSuccess, OnError, null, false);
    }

    #region button click

    private void OnToggleTab()
    {
        isRefreshing = true;
        GetLeaderborad();
    }

    private void RefreshDataOffLine()
    {
        // Re-points both aliases and currentRank at the chosen category and redraws from the cache
        // without a request.
        ChooseItemData(paramString);
        ChooseFriendItemData(paramString);
        RefreshBoard(itemDatas.Count);
        RefreshFriendBoard(friendItemDatas.Count);
    }
    
    private void OnToggleWin()
    {
        if (isRefreshing) { return; }
        // Setting the button here keeps the radio group in sync when the toggle is called from
        // code, as Start does.
        winTimesButton.Value = true;
        paramString = "winOnline";
        paramValue = Player.Instance.WinOnline;
        // Example with refreshTime 240: toggling back 100 s after the last win request re-renders
        // the cached rows, while 300 s later a new request goes out.
        if (Time.time - lastWinTime < refreshTime)
        {
            RefreshDataOffLine();
            return;
        }
        // The timestamp is taken before the request, so a request that fails still starts the
        // reuse window for this category.
        lastWinTime = Time.time;
        OnToggleTab();
    }

    private void OnToggleNPCKill()
    {
        if (isRefreshing) { return; }
        NPCKillsButton.Value = true;
        paramString = "killOffline";
        paramValue = Player.Instance.KillOffline;
        if (Time.time - lastNPCKillTime < refreshTime)
        {
            RefreshDataOffLine();
            return;
        }
        lastNPCKillTime = Time.time;
        OnToggleTab();
    }

    private void OnToggleVSKill()
    {
        if (isRefreshing) { return; }
        VSKillsButton.Value = true;
        paramString = "killOnline";
        paramValue = Player.Instance.KillOnline;
        if (Time.time - lastVSKillTime < refreshTime)
        {
            RefreshDataOffLine();
            return;
        }
        lastVSKillTime = Time.time;
        OnToggleTab();
    }

    private void OnToggleVSRating()
    {
        if (isRefreshing) { return; }
        VSRatingButton.Value = true;
        paramString = "rankCredit";
        paramValue = Player.Instance.RankCredit;
        if (Time.time - lastVSRatingTime < refreshTime)
        {
            RefreshDataOffLine();
            return;
        }
        lastVSRatingTime = Time.time;
        OnToggleTab();
    }

    private void OnTapBack()
    {
        OnDismiss();
        OutUIMgr.Instance.GotoPlayerInfoUI();
    }

    #endregion

    #region UI
    
    private void RefreshFriendBoard(int nFriends)
    {
        // Row objects are pooled in friendboardItems. The list is emptied, the pool grows to
        // nFriends if needed, and the first nFriends rows are filled and re-added.
        listFriends.ClearList(false);
        int func_Num = friendboardItems.Count;
        // Example: with 10 pooled rows and 12 friends, two rows are instantiated; with 5 friends,
        // rows 5 to 9 are hidden afterwards.
        for (int i = 0; i < nFriends - func_Num; i++)
        {
            GameObject itemGO = Instantiate(leaderboardItemPrefab) as GameObject;
            friendboardItems.Add(itemGO.GetComponent<LeaderboardItem>());
        }

        for (int i = 0; i < nFriends; i++)
        {
            friendboardItems[i].gameObject.SetActive(true);
            friendboardItems[i].SetUp(friendItemDatas[i].position,
                friendItemDatas[i].country,
                friendItemDatas[i].userAlias,
                friendItemDatas[i].content, false);
			
			// The index passed is the list's count before this row is added, which alternates the
			// backgrounds.
			friendboardItems[i].SetIndex(listFriends.Count);
            listFriends.AddItem(friendboardItems[i].gameObject);
        }

        for (int i = nFriends; i < friendboardItems.Count; ++i)
        {
            friendboardItems[i].Hide();
        }
    }

    private void RefreshBoard(int nPlayers)
    {
        
        // The all-players list holds nPlayers + 1 rows: row 0 is the player's own highlighted row,
        // and row i shows itemDatas[i - 1].
        listAllPlayers.ClearList(false);
        int func_Num = leaderboardItems.Count;
        for (int i = 0; i < nPlayers + 1 - func_Num; i++ )
        {
            GameObject itemGO = Instantiate(leaderboardItemPrefab) as GameObject;
            leaderboardItems.Add(itemGO.GetComponent<LeaderboardItem>());
        }

        for (int i = 0; i < nPlayers + 1; i++)
        {
            leaderboardItems[i].gameObject.SetActive(true);
            if (i == 0)
            {
                // Row 0 first shows the server rank and the player's local score. It is rewritten
                // below if the player appears among the entries.
                leaderboardItems[i].SetUp(
                    currentRank,
                    countrys[(int)Player.Instance.Country - 1],
                    Player.Instance.UserAlias,
                    paramValue,
                    true
                    );
            }
            else
            {
                // A match needs both the user id and the mapped country to equal the player's.
                // Example: if the player is the seventh entry, row 0 is re-set to rank 7 and row 7
                // shows the local alias.
                if (itemDatas[i-1].userId == Player.Instance.UserId && itemDatas[i-1].country == countrys[(int)Player.Instance.Country - 1])
                {
                    currentRank = itemDatas[i-1].position;
                    leaderboardItems[0].SetUp(currentRank,
                        countrys[(int)Player.Instance.Country - 1],
                        Player.Instance.UserAlias,
                        paramValue,
                        true);
                    leaderboardItems[i].SetUp(itemDatas[i - 1].position,
                        itemDatas[i - 1].country,
                        Player.Instance.UserAlias,
                        itemDatas[i - 1].content, false);
                
                }
                else
                {
                    leaderboardItems[i].SetUp(itemDatas[i - 1].position,
                    itemDatas[i - 1].country,
                    itemDatas[i - 1].userAlias,
                    itemDatas[i - 1].content, false);
                }
            }
			
			// Adding 1 to the count shifts the background parity by one relative to the friends
			// list.
			leaderboardItems[i].SetIndex(listAllPlayers.Count + 1);
            listAllPlayers.AddItem(leaderboardItems[i].gameObject);
        }

        for (int i = nPlayers + 1; i < leaderboardItems.Count; ++i)
        {
            leaderboardItems[i].Hide();
        }
        // A TextChanged broadcast follows each redraw of this list.
        Messenger.Broadcast("TextChanged");
    }
    #endregion
}
