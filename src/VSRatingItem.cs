/*
 * Displays one rating tier in the list and shows or hides its panel each time the rating UI
 * finishes bringing in.
 */
using UnityEngine;

public class VSRatingItem : MonoBehaviour
{
    public UIPanel panel;
    public PackedSprite spr;
    public PackedSprite bgSpr;
    public SpriteText infoText;
    public SpriteText medalText;
    private VSRating vsrating;

    void Awake()
    {
        Messenger.AddListener("VSRatingUIBringIn", VSRatingUIBringIn);
    }
    void OnDestroy()
    {
        Messenger.RemoveListener("VSRatingUIBringIn", VSRatingUIBringIn);
    }
    void VSRatingUIBringIn()
    {
        // Tiers above the player's credit are brought in and the rest dismissed; SetUp must have
        // run first.
        if(Player.Instance.RankCredit < vsrating.minVal) {
            panel.BringIn();
        }else {
            panel.Dismiss();
        }
    }
    public void SetUp(VSRating vsRating)
    {
        spr.PlayAnim(vsRating.id);
        infoText.Text = vsRating.info.ToUpper();
        // A max of int.MaxValue is shown as open-ended, for example "500-".
        medalText.Text = vsRating.minVal + "-" + (vsRating.maxVal== int.MaxValue?string.Empty:vsRating.maxVal.ToString());
        vsrating = vsRating;
        // Even ids use background frame 0 and odd ids frame 1, so the rows alternate.
        if(vsRating.id % 2 == 0)
        {
            bgSpr.PlayAnim(0);
        }
        else
        {
            bgSpr.PlayAnim(1);
        }
    }
}
