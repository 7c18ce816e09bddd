/*
 * Fills a scroll list of achievement items from AchievementMgr's configured IDs, pairing item i
 * with the i-th dictionary entry. On start it adds the items to the list, then sets them up one at
 * a time, 0.1 seconds apart. Any call to Refresh, including one through the RefreshSliderArea
 * message, ends that staggered setup and updates items immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementSliderArea : MonoBehaviour {

    public UIScrollList scrollList;
    public GameObject[] achievementItems;

    private bool isRefreshed = false;

    // Use this for initialization
    void Start () {
        Messenger<int>.AddListener("RefreshSliderArea", Refresh);
        isRefreshed = false;
        StartCoroutine(AddItemToScrollList());
    }

    void OnDestroy() {
        Messenger<int>.RemoveListener("RefreshSliderArea", Refresh);
    }

    IEnumerator AddItemToScrollList() {
        yield return null;
        // The list is rebuilt in achievementItems order, which is the index order Refresh(int)
        // later passes to GetItem.
        scrollList.ClearList(false);
        foreach (GameObject item in achievementItems) {
            scrollList.AddItem(item);
        }
        yield return null;
        StartCoroutine(_FirstRefresh());
    }

    IEnumerator _FirstRefresh() {
        yield return null;
        int i = 0;
        foreach (KeyValuePair<string, Achievement> achConfigData in AchievementMgr.Inst.AchConfigDataDic) {
            // The staggered setup stops once Refresh has set up the items itself, or when items
            // run out; config entries beyond the item count are left out.
            if (isRefreshed || i >= achievementItems.Length) {
                break;
            }
            yield return new WaitForSeconds(0.1f);
            GameObject go = achievementItems[i];
            go.SetActive(true);
            AchievementItem temp = go.GetComponent<AchievementItem>();
            temp.SetUp(achConfigData.Key);
            temp.num = i;
            temp.SetAnim();
            i++;
        }
    }

    //刷新所有
    public void Refresh(int lastItem = -1) {
        isRefreshed = true;
        // -1 sets up every item; any other value refreshes only the item at that list index.
        if (lastItem == -1) {//刷新所有
            int i = 0;
            int jumpNum = -1;
            foreach (KeyValuePair<string, Achievement> achConfigData in AchievementMgr.Inst.AchConfigDataDic) {
                if (i >= achievementItems.Length) {
                    break;
                }
                GameObject go = achievementItems[i];
                go.SetActive(true);
                AchievementItem temp = go.GetComponent<AchievementItem>();
                temp.SetUp(achConfigData.Key);
                temp.num = i;
                temp.SetAnim();
                if (temp.hasRecieveBtn) {
                    if (jumpNum == -1) {
                        jumpNum = i;
                    }
                }
                i ++;
            }
            // Scrolls to the first item that has a receive button, as a fraction of the items set
            // up; i is at least 1 here. Example: item 3 of 12 gives 0.25.
            if (jumpNum != -1) {
                scrollList.ScrollListTo((float)jumpNum / i);
            }
        }
        else {
            AchievementItem temp = ((IUIObject)scrollList.GetItem(lastItem)).transform.GetComponent<AchievementItem>();
            temp.Refresh();
            // If the first item was refreshed, the list jumps at once to item 1.
            if (lastItem == 0) {
                scrollList.ScrollToItem(1, 0f);
            }
        }
    }

}
