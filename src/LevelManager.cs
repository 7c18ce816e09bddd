/*
 * Startup component. It quits on non-genuine builds, wakes the mission, technology, battle-prep
 * and attribute managers, then loads the Welcome scene once the internet is reachable, offering a
 * retry alert otherwise.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    void Awake()
    {
        if (Application.genuineCheckAvailable && !Application.genuine)
        {
            Application.Quit();
        }
    }

    void OnDestroy()
    {
    }

    void Start()
    {
        // Each manager's Awake is called directly here, so it runs again on every retry from the
        // alert.
        MissionManager.Instance.Awake();
        TechnologyManager.Instance.Awake();
        PrepareBatttleManager.Instance.Awake();
        BasicAttrManager.instance.Awake();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("Not Connect To Internet!");        
            EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton("Connection error", "Unable to connect with the server.Check your internet connection and try again.", "Try again");
            
            return;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            GPGManager._inst.ConnectToGooglePlayGames();     
        }

        Application.LoadLevel("Welcome");
    }

    /// <summary>
    /// Expects to receive the alert's button text; only "Try again" reruns Start.
    /// </summary>
    void AlertButtonClickedEvent(string str) {
        if (str == "Try again")
        {
            Start();
        }
    }   
}
