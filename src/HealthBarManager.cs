/*
 * Hands out pooled 2D health bars to units that are near the camera horizontally and not in fog,
 * and takes them back when units leave that band, enter fog, are recycled or are destroyed. Each
 * frame Update walks both unit lists from UnitManager2D; a unit without a bar gets an idle one of
 * its size class or a newly instantiated one, and a unit outside the band loses its bar to the
 * idle list. Idle bars stay active but hidden, and a repeating timer deactivates them every 20
 * seconds until they are handed out again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// healthBar管理器
/// </summary>
public class HealthBarManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between ScanIdle runs, also the delay before the first run.
    /// </summary>
    const int scanIdleInterval = 20;

    int _ID;
    /// <summary>
    /// Bars waiting for reuse; allHealthBar records every bar created, idle or not.
    /// </summary>
    LinkedList<HealthBar2D> idleHealthBarList = null;
    List<HealthBar2D> allHealthBar = null;

    GameObject healthBar_S;
    GameObject healthBar_M;
    GameObject healthBar_XL;
    /// <summary>
    /// Fresh bars are parked far below the view until their owner's Update moves them.
    /// </summary>
    Vector3 invisiblePos = Vector3.up * -1000;

    float xOffset;

    UnityEngine.Camera cam = null;

    #region singleton
    private static HealthBarManager _instance = null;



    public static HealthBarManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(HealthBarManager)) as HealthBarManager;
                if (!_instance)
                {
                    GameObject go = new GameObject("HealthBarManager");
                    _instance = go.AddComponent<HealthBarManager>();
                }

            }
            return _instance;
        }
    }
    #endregion

    #region Unity调用规则

    void Awake()
    {
        idleHealthBarList = new LinkedList<HealthBar2D>();
        allHealthBar = new List<HealthBar2D>();
        // Both unit recycling and unit destruction go through UnitDestroy so the bar is released
        // either way; OnDestroy unsubscribes to match.
        UnitFactory2D.OnUnitRecycle += UnitDestroy;
        UnitManager2D.UnitDestroyEvent += UnitDestroy;
    }

    void Start()
    {
        InvokeRepeating("ScanIdle", scanIdleInterval, scanIdleInterval);
    }

    void OnDestroy()
    {
        UnitManager2D.UnitDestroyEvent -= UnitDestroy;
        UnitFactory2D.OnUnitRecycle -= UnitDestroy;

        idleHealthBarList.Clear();
        allHealthBar.Clear();
        idleHealthBarList = null;
        allHealthBar = null;
        healthBar_S = null;
        healthBar_M = null;
        healthBar_XL = null;
        _instance = null;
    }

    void OnApplicationQuit()
    {
        _instance = null;
    }

    #endregion

    public void SetCamera(UnityEngine.Camera _cam)
    {
        cam = _cam;

        var leftBottomPoint = cam.ScreenToWorldPoint(Vector3.zero);
        var rightTopPoint = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Half the visible world width plus 100 units of margin; e.g. a view 20 units wide gives
        // an xOffset of 110.
        xOffset = Mathf.Abs(rightTopPoint.x - leftBottomPoint.x) * 0.5f + 100;
    }

    public UnityEngine.Camera Cam
    {
        get
        {
            if (cam == null)
            {
                // Falls back to the main camera the first time the camera is needed and none was
                // set.
                SetCamera(UnityEngine.Camera.main);
            }
            return cam;
        }
    }

    private void ScanIdle()
    {
        foreach (var item in idleHealthBarList)
        {
            item.gameObject.SetActive(false);
        }
    }
    private HealthBar2D GetIdleHealthBar(string _unitCode)
    {
        HealbarSize size = GetSuitableSize(_unitCode);
        HealthBar2D hb = null;
        foreach (var item in idleHealthBarList)
        {
            // Takes the first idle bar of the right size class; bars of other sizes stay in the
            // list.
            if (item.Size == size)
            {
                hb = item;
                break;
            }
        }
        if (hb != null)
        {
            idleHealthBarList.Remove(hb);
        }
        else
        {
            GameObject refHB = GetHealthBarRef(size);
            GameObject healthBarObj = GameObject.Instantiate(refHB) as GameObject;
            healthBarObj.name = size + "_HB_" + (_ID++);
            healthBarObj.transform.parent = transform;
            hb = healthBarObj.GetComponent<HealthBar2D>();
            // Bars made while the battle site is Right are turned 180 degrees about y.
            if (BattleManager.Inst.GetBattleSite(true) == BattleSite.Right)
            {
                healthBarObj.transform.Rotate(0, 180, 0);
            }
            allHealthBar.Add(hb);

        }
        // Needed because ScanIdle may have deactivated the bar while it sat in the idle list.
        if (!hb.gameObject.activeSelf)
        {
            hb.gameObject.SetActive(true);
        }

        hb.transform.position = invisiblePos;
        return hb;
    }

    private HealbarSize GetSuitableSize(string _unitCode)
    {
        HealbarSize size = HealbarSize.S;

        // Order matters: a code containing both "E" and "U1" gets size S because the "E" test runs
        // first; codes matching neither test get M.
        if (_unitCode.Contains("E"))//士兵
        {
            size = HealbarSize.S;
        }
        else if (_unitCode.Contains("U1") || _unitCode.Contains("U2") || _unitCode.Contains("T4"))//航母 洲际导弹 气垫船
        {
            size = HealbarSize.XL;
        }
        else
        {
            size = HealbarSize.M;
        }

        return size;
    }
    private GameObject GetHealthBarRef(HealbarSize _size)
    {
        GameObject temp = null;
        switch (_size)
        {
            case HealbarSize.S:
                if (healthBar_S == null)
                {
                    healthBar_S = Resources.Load("Prefab/Others/HealthBar_S") as GameObject;
                }
                temp = healthBar_S;
                break;
            case HealbarSize.M:
                if (healthBar_M == null)
                {
                    healthBar_M = Resources.Load("Prefab/Others/HealthBar_M") as GameObject;
                }
                temp = healthBar_M;
                break;
            case HealbarSize.XL:
                if (healthBar_XL == null)
                {
                    healthBar_XL = Resources.Load("Prefab/Others/HealthBar_XL") as GameObject;
                }
                temp = healthBar_XL;
                break;
            default:
                if (healthBar_S == null)
                {
                    healthBar_S = Resources.Load("Prefab/Others/HealthBar_S") as GameObject;
                }
                temp = healthBar_S;
                break;
        }

        return temp;
    }

    public void RecycleHealthBar(HealthBar2D _healthBar)
    {
        // The returned node is not used; the bar is appended to the end of the idle list.
        LinkedListNode<HealthBar2D> node = idleHealthBarList.AddLast(_healthBar);
        _healthBar.ClearOwner();
        _healthBar.Hide(true);
    }

    /// <summary>
    /// Unlike RecycleHealthBar, this leaves the bar out of the idle list.
    /// </summary>
    private void HideHealthBar(HealthBar2D _healthBar)
    {
        _healthBar.ClearOwner();
        _healthBar.Hide(true);
    }

    //单元被销毁时，将其身上的血条清除掉
    void UnitDestroy(BasicUnit _Unit)
    {
        HealthBar2D hb = _Unit.HealthBar;
        if (hb != null)
        {
            RecycleHealthBar(hb);
            _Unit.HealthBar = null;
            _Unit.affectMgr = null;
        }
    }

    //判断点是否在视野内
    bool IsPointVisable(Vector3 _point)
    {
        if (Cam == null)
        {
            return false;
        }

        // Only the x axis is tested, within xOffset either side of the camera.
        if (_point.x < Cam.transform.position.x - xOffset || _point.x > Cam.transform.position.x + xOffset)
        {
            return false;
        }
        return true;
    }

    void UpdateHealthBar(List<BasicUnit> unitList)
    {
        BasicUnit unit = null;
        for (int i = 0; i <unitList.Count; i++)
        {
            unit = unitList[i];

            if (unit != null)
            {
                // Both conditions must hold to keep or obtain a bar; failing either releases it
                // and clears the unit's references to the bar and its AffectMgr.
                if (IsPointVisable(unit.transform.position) && !unit.IsInFog)
                {
                    if (unit.HealthBar == null)
                    {
                        unit.BindHealthBar(GetIdleHealthBar(unit.UnitCode));
                    }
                }
                else
                {
                    if (unit.HealthBar != null)
                    {
                        RecycleHealthBar(unit.HealthBar);
                        unit.HealthBar = null;
                        unit.affectMgr = null;
                    }
                }

            }
        }
    }

    private void Update()
    {
        UpdateHealthBar(UnitManager2D.Instance.UnitListA);
        UpdateHealthBar(UnitManager2D.Instance.UnitListB);
    }

}
