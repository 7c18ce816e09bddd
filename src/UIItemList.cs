/*
 * Shows or hides its object, and before showing it trims the attached UIScrollList's scene items
 * to the first three.
 */
using UnityEngine;

public class UIItemList : MonoBehaviour {
    private UIItemList list;   
    private UIScrollList uiScrollList;

    private void OnDestroy(){

    }

    public void show() {
        fillData();
        gameObject.SetActive(true);
    }

    public void hide() {
        gameObject.SetActive(false);
    }

    private void fillData() {
        if(uiScrollList == null)
            uiScrollList = this.GetComponent<UIScrollList>();

        // With four or more items, index 3 is removed and destroyed, and the array is rebuilt from
        // items 0 to 2. Items past index 3 are left out of the rebuilt array.
        if(uiScrollList.sceneItems.Length > 3)
        {
            uiScrollList.RemoveItem(3, true);
            Destroy(uiScrollList.sceneItems[3]);

            GameObject[] tempScene = new GameObject[3];
            for(int i = 0; i < 3; i++)
                tempScene[i] = uiScrollList.sceneItems[i];
            uiScrollList.sceneItems = tempScene;
		}
    }

    private void ClearListData() {
    }
}
