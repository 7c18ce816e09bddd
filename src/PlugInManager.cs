/*
 * Keeps one persistent plug-in holder and destroys the child object for the other platform. iPhone
 * players keep iOS; every other platform, the editor included, keeps Android.
 */
using UnityEngine;

public class PlugInManager : MonoBehaviour
{
    public static PlugInManager Instance;

    public GameObject Android;
    public GameObject iOS;

    void Awake()
    {
        if (PlugInManager.Instance != null && PlugInManager.Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        PlugInManager.Instance = this;
        DontDestroyOnLoad(gameObject);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Destroy(this.Android);
        else
            Destroy(this.iOS);
    }
}
