/*
 * Each frame this checks for the Escape key, shows a No/Yes quit alert, and quits the application
 * only when the alert reports the "Yes" button.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AndroidBack : MonoBehaviour
{
    public AndroidBack() { }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EtceteraAndroidManager.alertButtonClickedEvent += alertCancelledEvent;
            EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButtons("Message", "Are you sure want to Quit?", "No", "Yes");

        }
    }

    
    void alertCancelledEvent(string msg)
    {
        // The handler is removed before the answer is checked, so any reply ends this subscription
        // and the next Escape press subscribes it again.
        EtceteraAndroidManager.alertButtonClickedEvent -= alertCancelledEvent;
        if (msg == "Yes")
        {
            Application.Quit();
        }
    }
}
