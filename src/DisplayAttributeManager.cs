/*
 * Places UI markers over world objects seen by an orthographic UI camera: it loads the marker
 * prefabs, takes instances from ObjectPoolManager and hands each one its owner, value and offset.
 * The lazy singleton runs Init on first access, which caches both cameras and measures the UI
 * camera's half view size. MapWorldPointToUI uses those halves to turn main-camera screen
 * positions into UI-camera local coordinates. Select icons are placed in world space instead and
 * go back to the pool through DestroySelectIcon.
 */
using UnityEngine;

public class DisplayAttributeManager : MonoBehaviour
{
    public const string SelectIconName = "SelectIcon";
    public GameObject soldierSelectIconRef;
    public GameObject tankSelectIconRef;

    public GameObject healthBarRef;//血条prefab
    public GameObject levelIconRef;//等级iconprefab
    public GameObject healthRecoverIconRef;

    Camera mainCamera;
    Camera uiCamera;
    Transform uiCameraTrans;
    float halfUICameraViewWidth, halfUICameraViewHeight;

    /// <summary>
    /// Main camera rotation copied once in Init; later camera turns are not reflected here.
    /// </summary>
    public static Quaternion mainCaRotation;

    #region singleton
    private static DisplayAttributeManager _instance = null;

    public static DisplayAttributeManager Instance
    {
        get
        {
            // Init runs whenever the cached reference is empty, including after OnDestroy cleared
            // it, so a replacement manager re-reads cameras and prefabs.
            if (!_instance)
            {
                _instance = Object.FindObjectOfType(typeof(DisplayAttributeManager)) as DisplayAttributeManager;
                if (!_instance)
                {
                    GameObject go = new GameObject("DisplayAttributeManager");
                    _instance = go.AddComponent<DisplayAttributeManager>();
                }
                _instance.Init();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;

        healthBarRef = null;
        levelIconRef = null;
    }
    #endregion

    /// <summary>
    /// Needs Camera.main and a scene object named "UICamera" carrying a Camera; the other members
    /// read the fields set here.
    /// </summary>
    private void Init()
    {
        mainCamera = Camera.main;
        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        uiCameraTrans = uiCamera.transform;

        healthBarRef = Resources.Load("Prefab/Others/HealthBar") as GameObject;
        levelIconRef = Resources.Load("Prefab/Others/LevelIcon") as GameObject;
        tankSelectIconRef = Resources.Load("Prefab/Others/TankSelectIcon") as GameObject;
        soldierSelectIconRef = Resources.Load("Prefab/Others/SoldierSelectIcon") as GameObject;
        healthRecoverIconRef = Resources.Load("Prefab/Others/HealthRecoverIcon") as GameObject;


        //算出UICamera的可视区域对应的尺寸大小
        halfUICameraViewHeight = uiCamera.orthographicSize;
        // Width follows from the screen aspect, e.g. orthographicSize 5 on a 1920x1080 screen
        // gives half height 5 and half width about 8.89.
        halfUICameraViewWidth = halfUICameraViewHeight * ((float)Screen.width / (float)Screen.height);

        mainCaRotation = mainCamera.transform.rotation;
    }

    public Transform UICameraTrans
    {
        get
        {
            return uiCameraTrans;
        }
    }

    //把世界坐标系转换为UI的屏幕坐标（正交相机）
    public Vector3 MapWorldPointToUI(Vector3 _posOnWorld)
    {
        // Screen pixels are scaled into the UI camera's span and shifted so the screen centre maps
        // to 0; with the halves above, pixel (960, 540) becomes (0, 0) and (1920, 1080) becomes
        // (8.89, 5). The z of 10 is fixed regardless of depth.
        Vector3 _tmpuiIconPos = mainCamera.WorldToScreenPoint(_posOnWorld);
        float ppx = _tmpuiIconPos.x / Screen.width * (halfUICameraViewWidth * 2) - halfUICameraViewWidth;
        float ppy = _tmpuiIconPos.y / Screen.height * (halfUICameraViewHeight * 2) - halfUICameraViewHeight;
        Vector3 _uiIconPos = new Vector3(ppx, ppy, 10);
        return _uiIconPos;
    }


    /// <summary>
    /// 创建血条
    /// </summary>
    public HealthBar CreateHealthBar(Transform _owner, float _fullValue, Vector3 _offset)
    {
        GameObject go = ObjectPoolManager.createPooled(healthBarRef);
        HealthBar hb = go.GetComponent<HealthBar>();
        hb.Init(_owner, _fullValue,  _offset);
        return hb;
    }


    public LevelIcon CreateLevelIcon(Transform _owner, int _level, Vector3 _offset)
    {
        GameObject go = ObjectPoolManager.createPooled(levelIconRef);
        LevelIcon hb = go.GetComponent<LevelIcon>();
        hb.Init(_owner, _level, _offset);
        return hb;
    }

    public RecoverHealthIcon PopRecoverHealthIcon( Vector3 _position)
    {
        GameObject go = ObjectPoolManager.createPooled(healthRecoverIconRef);
        RecoverHealthIcon hb = go.GetComponent<RecoverHealthIcon>();
        hb.Init(_position);
        return hb;
    }

    /// <summary>
    /// 创建坦克选择钮
    /// </summary>
    public GameObject CreateTankSelectIcon(Vector3 _position)
    {
        GameObject go = ObjectPoolManager.createPooled(tankSelectIconRef);
        // Raised 0.1 units above the given point.
        go.transform.position = _position + Vector3.up * 0.1f;
        return go;
    }

    /// <summary>
    /// 创建士兵选择钮
    /// </summary>
    public GameObject CreateSoldierSelectIcon(Vector3 _position)
    {
        GameObject go = ObjectPoolManager.createPooled(soldierSelectIconRef);
        go.transform.position = _position + Vector3.up * 0.1f;
        return go;
    }

    //回收选择钮
    public void DestroySelectIcon(GameObject _oldIconObj)
    {
        // Serves either kind of select icon, since both come from the same pool.
        ObjectPoolManager.destroyPooled(_oldIconObj);
    }
}
