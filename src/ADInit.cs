/*
 * Sets up ChartBoost at scene start and asks for an interstitial to be cached, so AD has one ready
 * to show.
 */
using UnityEngine;

public class ADInit : MonoBehaviour
{
    void Start()
    {
        InitChartBoost();
    }

    private void InitChartBoost()
    {
        ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
        ChartBoostAndroid.onStart();
        ChartBoostAndroid.cacheInterstitial(null);
    }
}
