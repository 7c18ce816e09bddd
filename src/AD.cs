/*
 * Shows a full-screen ChartBoost interstitial ad shortly after the scene starts, unless a gate
 * check says not to. Awake finds the scene's Push component first, because the gate in Start reads
 * its auto-show flag. When the gate passes, a coroutine waits two seconds and then shows a cached
 * ad, or asks for one to be cached if none is ready.
 */
using UnityEngine;
using System.Collections;

public class AD : MonoBehaviour
{
    public Push                 push;

    void Awake()
    {
        push                    = FindObjectOfType(typeof(Push)) as Push;
    }

    void Start()
    {
        if (ADShow())
        {
            StartCoroutine(ShowChartBoost());
        }
    }

    IEnumerator ShowChartBoost()
    {
        yield return new WaitForSeconds(2f); 
        // With nothing cached, no ad is shown this time; the request only prepares an ad for
        // later.
        if (ChartBoostAndroid.hasCachedInterstitial(null))
        {
            ChartBoostAndroid.showInterstitial(null);
        }
        else
        {
            CacheChartBoost();
        }
    }

    private void CacheChartBoost()
    {
        ChartBoostAndroid.cacheInterstitial(null);
    }


    /// <summary>
    /// Blocks the ad during the guide, when the player's ad flag is off, or when Push reports an
    /// auto-show has already happened; a missing Push does not block it.
    /// </summary>
    bool ADShow()
    {
        if (GuideManager._inst.inGuide)
            return false;

        if (!Player.Instance.ADShow)
            return false;

        if (push != null && push.someOneAlreadyAutoShow)
            return false;


        return true;
    }
}
