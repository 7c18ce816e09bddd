/*
 * A scroll-list row holding two AddExpItem slots, exposed read-only, with a background shown only
 * on even rows.
 */
using UnityEngine;

public class ExpAddScrollItem : MonoBehaviour
{
    [SerializeField]
    AddExpItem left;

    [SerializeField]
    AddExpItem right;

    [SerializeField]
    PackedSprite ps_bg;

    public AddExpItem LeftItem
    {
        get
        {
            return left;
        }
    }

    public AddExpItem RightItem
    {
        get
        {
            return right;
        }
    }

    int index;
    public void SetIndex(int _index)
    {
        index = _index;

        // Odd indexes hide the background, which gives alternating stripes. Nothing here turns the
        // background back on.
        if (index %2 != 0)
        {
            ps_bg.gameObject.SetActive(false);
        }
    }
}
