/*
 * Fills the scroll list with one instantiated item per rating tier, in the order the tiers were
 * loaded.
 */
using UnityEngine;

public class VSRatingSliderArea : MonoBehaviour
{
    public UIScrollList scrollList;
    public GameObject vsItem;

    private bool inited;

    void Start()
    {
        inited = false;
        Init();
    }

    private void Init()
    {
        // inited stops repeated Init calls; Start resets it first, so each Start builds the list.
        if (inited)
        {
            return;
        }
        inited = true;

        foreach (VSRating vsRating in VSRatingData.VSRatingList)
        {
            GameObject go = Instantiate(vsItem) as GameObject;
            VSRatingItem item = go.GetComponent<VSRatingItem>();
            item.SetUp(vsRating);
            scrollList.AddItem(go);
        }
    }
}
