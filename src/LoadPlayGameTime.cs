/*
 * On Start, requests per-country play time for a logged-in player. Each entry is rebroadcast as
 * "UpdatePlayGameTime" for the country rows.
 */
using System.Collections;
using UnityEngine;

public class LoadPlayGameTime : MonoBehaviour
{
    void Start()
    {
        DoLoadPlayGameTime();
    }



    void DoLoadPlayGameTime()
    {
        if (Player.Instance != null && Player.Instance.UserId != null)
        {
            GameController.Instance.userService.SyncData("profile:getPlayGameTime", null, OnGetPlayGameTimeSuccess, null, null, true);
        }
    }

    void OnGetPlayGameTimeSuccess(object result)
    {
        ArrayList array = (ArrayList)result;
        // Each entry's "country" is the Country enum's integer value. int.Parse throws on a
        // non-numeric field, which stops the remaining entries.
        foreach (Hashtable table in array)
        {
            int countryIndex = int.Parse(table["country"].ToString());
            int gameTime = int.Parse(table["gameTime"].ToString());


            Country _country = (Country)countryIndex;
            Messenger<Country, int>.Broadcast("UpdatePlayGameTime", _country, gameTime);
        }
    }
}
