/*
 * Fills a description/value pair for an extra reward line: waves completed in endless play, cash
 * spent under a resource limit, or time taken under a time limit.
 */
using UnityEngine;

public class ExtraReward : MonoBehaviour
{
    public SpriteText Text_ExtraDescription;
    public SpriteText Text_ExtraValue;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowEndless(int _wave)
    {
        Text_ExtraDescription.Text = LanguageManager.Inst.GetText("WAVES COMPLETE");
        // A negative wave count shows as 0, but the raw value is still sent to analytics.
        Text_ExtraValue.Text = _wave >= 0 ? _wave.ToString() : "0";

        Analytics._inst.SetCustomDimension_EndlessWave(_wave);
    }

    public void ShowResourceLimit(int _resourceCost)
    {
        Text_ExtraDescription.Text = LanguageManager.Inst.GetText("CASH COST");
        Text_ExtraValue.Text = _resourceCost.ToString();
    }

    public void ShowTimeLimit(int _totalFightTime)
    {
        Text_ExtraDescription.Text = LanguageManager.Inst.GetText("TIME SPEND");
        Text_ExtraValue.Text = Util.GetTimeStrWithoutHours(_totalFightTime);
    }
}
