/*
 * Keeps one controller alive across scene loads that owns the app config, keys, web service
 * component, session token and current network mode, and exposes them through static accessors.
 * Awake enforces the single instance and loads the config and key assets from Resources when they
 * are not assigned. It must run before any static accessor is read, since those dereference
 * Instance without a check. The class also tests connectivity with a timed ping coroutine and
 * manages one shared mask object whose positions are kept as a stack, so nested callers can show
 * and hide it in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GameController : MonoBehaviour{

	public static GameController Instance;
    public enum NetworkMode
    {
        None = 0,          //非游戏状态或网络断开时
        Photon = 1,        //WiFi模式（联机模式）
        GameCenter = 2,    //本地双人模式（蓝牙模式）
        Local = 3,          //单人游戏
        GooglePlay = 4,          
    }

    public DeviceModel deviceModel; 
    public string resolutionAppend;

    /// <summary>
    /// Serialized so it can be seen or preset in the inspector; at run time only SetToken changes
    /// it.
    /// </summary>
    [SerializeField]
    private string _token;
    public AppConfig Config;
    public Keys Key;
    public UserWWWService userService;

    public static bool IsExsit
    {
        get
        {
            return Instance != null;
        }
    }

    private NetworkMode _networkMode;
    public NetworkMode networkMode
    {
        get
        {
            return _networkMode;
        }
        set
        {
            _networkMode = value;
        }
    }

    GameObject maskObject;
    LinkedList<Vector3> maskPointList = new LinkedList<Vector3>();

    public string Token
    {
        get
        {
            return _token;
        }
    }

    /// <summary>
    /// Throws NullReferenceException if read before any controller has run Awake.
    /// </summary>
    public static UserWWWService WWW
    {
        get
        {
            return Instance.userService;
        }
    }

    public static Keys KEY
    {
        get
        {
            return Instance.Key;
        }
    }

    public static AppConfig AppConfig
    {
        get
        {
            return Instance.Config;
        }
    }

    void Awake() {

        // Runs before the duplicate check, so even a duplicate that is about to be destroyed
        // applies it.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // The first controller wins; any later copy destroys its whole GameObject and stops here.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        InitAppConfigAndKey();
        GenDeviceSetting();

        // Expects a UserWWWService on the same GameObject; without one, WWW returns null.
        userService = GetComponent<UserWWWService>();

        DontDestroyOnLoad(gameObject);
    }

    void Start() {
        _networkMode = NetworkMode.None;
    }

    /// <summary>
    /// Assets assigned in the inspector take priority. The as-cast leaves a field null if the
    /// resource is missing or of another type.
    /// </summary>
    void InitAppConfigAndKey() {

        if (Config == null)
        {
            Config = Resources.Load("Data/AppConfig") as AppConfig;
        }

        if (Key == null)
        {
            Key = Resources.Load("Data/Keys") as Keys;
        }
    }

    void GenDeviceSetting()
    {
        // deviceModel ends as Pad on every device.
        deviceModel = DeviceModel.Pad;

        switch (deviceModel)
        {
            case DeviceModel.Phone:             
                break;
            case DeviceModel.Pad:
                break;
        }      
    }

    public void SetToken(string newToken)
    {
        _token = newToken;
    }

    public static bool isDebugMode()
    {
        return false;
    }

    /// <summary>
    /// Polls the ping every 0.3 s and gives up after about 2 s. The callback gets true only if the
    /// ping finished inside that window with a non-negative time. For example, a reply after 0.9 s
    /// reports true, while no reply by 2.1 s breaks the loop and reports false. It must be run with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator isWifiConnected(System.Action<bool> checkSuccess)
    {       
        Ping ping = new Ping("8.8.8.8");
        float waitTime = Time.time;
        bool ifConnect = false;

        while (!ping.isDone)
        {
            yield return new WaitForSeconds(.3f);
            if (Time.time > waitTime + 2.0f )
            {
                break;
            }
        }

        if (Time.time < waitTime + 2.0f && ping.time >= 0)
        {
            ifConnect = true;
        }

        if (checkSuccess != null)
        {
            checkSuccess(ifConnect);
        }
    }

    /// <summary>
    /// On first use, creates the mask from the Prefab/UI/Mask resource. It then pushes the new
    /// position on top of the stack and moves the mask there. Outside the CITY state it also stops
    /// ModelCamera input while the mask is shown.
    /// </summary>
    public GameObject ActiveMask(Vector3 _point){
        if(maskObject == null) {
            maskObject = Instantiate(Resources.Load("Prefab/UI/Mask")) as GameObject;
            maskPointList.Clear();
        }
        maskObject.SetActive(true);
        maskObject.transform.position = _point;
        maskPointList.AddFirst(_point);
        if(!GlobalStateKeeper.Instance.IsInState(GameState.CITY) && ModelCamera.Instance) ModelCamera.Instance.StopListen();
        return maskObject;
    }

    public void DisactiveMask(){
        // Pops the top position. If an earlier position remains, the mask returns to it; otherwise
        // the mask is hidden and camera listening resumes. A call with nothing pushed still hides
        // it.
        if(maskPointList.Count > 0) maskPointList.RemoveFirst();
        if(maskPointList.Count > 0){
            maskObject.transform.position = maskPointList.First.Value;
        }
        else{
            if(!GlobalStateKeeper.Instance.IsInState(GameState.CITY) && ModelCamera.Instance) ModelCamera.Instance.StartListen();
            if(maskObject != null) maskObject.SetActive(false);
        }
    }

    /// <summary>
    /// Empties the stack first, so the following pop finds nothing and hides the mask at once,
    /// however many ActiveMask calls were stacked.
    /// </summary>
    public void ClearAllActiveMask(){
        ClearMaskPointsRecord();
        DisactiveMask();
    }

    public void ClearMaskPointsRecord(){
        maskPointList.Clear();
    }
}
