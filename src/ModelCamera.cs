/*
 * Runs a horizontal carousel of unit models placed under this camera and shows one category list
 * at a time; the model nearest local x = 0 is the focused unit. LoadModels creates or reuses one
 * model per code of the player's country, splits the models into soldier, tank and super lists by
 * letters in the code, orders them with SortList and shows one list through a Show method. Drag
 * and tap events from ExtFingerGestures shift every model of the shown list together. Update
 * carries on a fling, then slides the row until currentObj sits at x = 0. OnChangeObj reports each
 * focus change, and ShowUnit/CancelShow display a separate copy of a unit elsewhere while Update
 * is paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ModelCamera : MonoBehaviour {
    //不允许购买的部队
    public List<string> hideUnitIAP = new List<string>() { "AE8", "AF6", "AU2", "GE8", "GF6", "GU2" };
    /// <summary>
    /// SortList lifts these codes out of a list and reorders them by unlock state; each of them is
    /// also in hideUnit.
    /// </summary>
    public List<string> hideUnitUnit = new List<string>() { "AF3", "AT2", "AT3", "AF5", "GF3", "GT2", "GT3", "GF5" };
    /// <summary>
    /// Union of the two lists above. LoadModels puts such a code on a carousel only when its
    /// capacity is 1, or when it is 0 and the code equals push.CurrentUnitNameWithContry.
    /// </summary>
    public List<string> hideUnit = new List<string>() { "AE8", "AF6", "AU2", "GE8", "GF6", "GU2", "AF3", "AT2", "AT3", "AF5", "GF3", "GT2", "GT3", "GF5" };
    /// <summary>
    /// LoadModels reuses these, so each code's carousel model is created only once per component.
    /// </summary>
    public Dictionary<string, GameObject> allUnit = new Dictionary<string, GameObject>();//包括隐藏的和显示的
    /// <summary>
    /// Every LoadModels call rebuilds this from the models it parks at y = 2000.
    /// </summary>
    public Dictionary<string, GameObject> hideObject = new Dictionary<string, GameObject>();
    private List<GameObject> soldierList = new List<GameObject>();
    private List<GameObject> tankList = new List<GameObject>();
    private List<GameObject> superList = new List<GameObject>();

    /// <summary>
    /// After a Show method runs, this is one of the three lists itself, so DragList and SetShow
    /// compare it by reference.
    /// </summary>
    private List<GameObject> currentList = new List<GameObject>();
    /// <summary>
    /// Second model per code, kept apart from the carousel; only ShowUnit moves it into view.
    /// </summary>
    private Dictionary<string, GameObject> showDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Maps each code to the BasicUnit of its carousel model; RefreshUnitModel, ShowUnit and the
    /// showDict copies read it.
    /// </summary>
    private Hashtable unitsTable = new Hashtable();

    private Push push;

    // 单例模式
    public static ModelCamera Instance = null;

    /// <summary>
    /// World units per screen pixel along x, measured once in Awake; it turns finger movement into
    /// model translation.
    /// </summary>
    private float world2ScreenRatioX;

    /// <summary>
    /// Code focused before the current one; used to decide whether the switch sound plays.
    /// </summary>
    private string preFucosUnit = null;
    private GameObject currentObj = null;
    /// <summary>
    /// Static, so all instances share it; StartListen and StopListen keep it at 0 or 1, so the
    /// handlers are subscribed at most once.
    /// </summary>
    private static int listenNum = 0; //外部调用时自己记数

    /// <summary>
    /// Distance from x = 0 within which DragList enlarges a model; each Show method sets it for its
    /// list.
    /// </summary>
    private float currentUnitDis = 100f;
    private bool isDarging;
    private float startX;
    /// <summary>
    /// Speed of the last drag. While it is nonzero and no finger is dragging, Update keeps moving
    /// the row by it.
    /// </summary>
    private float deltaSpeed;
    /// <summary>
    /// Once a fling is slower than this, it ends and the row snaps to a unit.
    /// </summary>
    public float minDeltaSpeed = 500;

    /// <summary>
    /// Factor applied to deltaSpeed every frame during a fling: 0.6 for soldiers, 0.7 for the other
    /// rows.
    /// </summary>
    private float currentSpeedMul = 0.8f;

    /// <summary>
    /// True when the matching list must be laid out from scratch on its next show; ShowUnits sets
    /// all three.
    /// </summary>
    private bool firstShowSolider = true;
    private bool firstShowTank = true;
    private bool firstShowSuper = true;

    /// <summary>
    /// Last focused model in each list, restored when that list is shown again; LoadModels clears
    /// them.
    /// </summary>
    private GameObject currentSoldier = null;
    private GameObject currentTank = null;
    private GameObject currentSuper = null;

    /// <summary>
    /// Scale showObj had before ShowUnit changed it; CancelShow puts it back.
    /// </summary>
    private Vector3 lastScale = Vector3.zero;
    /// <summary>
    /// ShowUnit sets this so Update leaves the carousel still while a copy is on display.
    /// </summary>
    private bool noMove;

    void Awake()
    {
        push = FindObjectOfType(typeof(Push)) as Push;
        // 单例模式 使用例子
        if (Instance != null || Instance != this)
        {
            // Any earlier Instance component is destroyed before this one takes its place.
            Destroy(Instance);
        }

        Instance = this;

        Camera camera = GetComponent<Camera>();
        Vector3 leftTopOri = camera.ScreenToWorldPoint(Vector3.zero);
        Vector3 rightBottomOri = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Spans the full screen width in world space. If 1280 pixels cover 960 world units, the
        // ratio is 0.75 and a 10-pixel drag moves the models 7.5 units.
        world2ScreenRatioX = Mathf.Abs(rightBottomOri.x - leftTopOri.x) / Screen.width;
    }

    void Start () 
    {
        LoadModels();
    }

    /// <summary>
    /// Subscribes only while listenNum is 0, so repeated calls do not add the handlers twice.
    /// </summary>
    public void StartListen()
    {
        if (listenNum >= 1)
        {
            return;
        }
        ExtFingerGestures.OnDragEvt += this.OnDragEvt;
        ExtFingerGestures.OnTapEvt += this.OnTapEvt;
        listenNum++;
    }

    public void StopListen()
    {
        if (listenNum < 1)
        {
            return;
        }
        ExtFingerGestures.OnDragEvt -= this.OnDragEvt;
        ExtFingerGestures.OnTapEvt -= this.OnTapEvt;
        listenNum--;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        // Unsubscribes until the shared count is back to 0, so the static gesture events keep no
        // handler of a destroyed object.
        while (listenNum > 0)
        {
            StopListen();
        }
    }

    public string GetCurrentUnit()
    {
        if (currentObj != null)
        {
            BasicUnit basicUnit = currentObj.GetComponent<BasicUnit>();
            return basicUnit.UnitCode;
        }
        
        // With no focused model, the fixed code "AE1" is returned.
        return "AE1";
    }

    void OnChangeObj()
    {
        // Records the new focus for its list so the Show methods can return to it.
        if (soldierList.Contains(currentObj))
        {
            currentSoldier = currentObj;
        }
        else if(tankList.Contains(currentObj))
        {
            currentTank = currentObj;
        }
        else if (superList.Contains(currentObj))
        {
            currentSuper = currentObj;
        }


        string unitName = GetCurrentUnit();
        Messenger<string>.Broadcast("MainPanelFocusUnits", unitName);

        if (Player.GetUnitCapacity(unitName) >= 0)//此单位非新增非隐藏部队，将其移除
        {
            //移除该单位新增小红点
            PersistentDataHelper.SetWatchedNewUnit(unitName);
        }

        bool isSoundOn = GlobalStateKeeper.Instance.IsSoundOn();
        // The sound plays only when sound is on, after the first second of the level, for a real
        // change, and only between units of the same category, so a switch that crosses categories
        // is silent.
        if (isSoundOn && preFucosUnit != null && preFucosUnit != unitName && Time.timeSinceLevelLoad > 1)
        {
            ArmyCategory preCategory = BasicAttrManager.instance.GetUnitCategory(preFucosUnit);
            ArmyCategory curCategory = BasicAttrManager.instance.GetUnitCategory(unitName);
            if (preCategory == curCategory)
            {
                PlaySwitchAudio();
            }
        }

        preFucosUnit = unitName;
    }

    void OnTapEvt(TapGesture gesture)
    {
        Tap(gesture.Position, gesture.Taps);
    }

    /// <summary>
    /// Moves focus to the previous model and does nothing at the first one. Only currentObj changes
    /// here; Update then slides the row until that model reaches x = 0.
    /// </summary>
    void SwitchToLeft()
    {
        if (currentObj != currentList[0])
        {
            currentObj = currentList[currentList.IndexOf(currentObj) - 1];
            OnChangeObj();
        }
    }

    /// <summary>
    /// Same as SwitchToLeft, toward the end of the list.
    /// </summary>
    void SwitchToRight()
    {
        if (currentObj != currentList[currentList.Count - 1])
        {
            currentObj = currentList[currentList.IndexOf(currentObj) + 1];
            OnChangeObj();
        }
    }

    /// <summary>
    /// Focuses the model closest to x = 0, with ties going to the earlier index; unlike
    /// DetectCurrentObj, it calls OnChangeObj even when the focus stays the same.
    /// </summary>
    void SwitchToCurrent()
    {
        float min = float.MaxValue;
        int index = 0;
        for (int i = 0; i < currentList.Count; i++ )
        {
            if (Mathf.Abs(currentList[i].transform.localPosition.x) < min)
            {
                index = i;
                min = Mathf.Abs(currentList[i].transform.localPosition.x);
            }
        }
        currentObj = currentList[index];
        OnChangeObj();
    }

    /// <summary>
    /// The tap is measured relative to the camera. Inside the band -60 &lt; y &lt; 20, x below -70
    /// steps left and x above 70 steps right; the tap count is not used.
    /// </summary>
    void Tap(Vector2 fingerPos, int tapCount)
    {
        Vector3 p = GetComponent<Camera>().ScreenToWorldPoint(fingerPos);
        p = p - transform.position;

        if (p.y > -60 && p.y < 20)
        {
            if(p.x < -70)
            {
                SwitchToLeft();
            }            
            else if (p.x > 70)
            {
                SwitchToRight();
            }
        }
    }

    void OnDragEvt(DragGesture gesture)
    {

        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                {
                    OnDragBegin(gesture.Position, gesture.StartPosition);
                }
                break;
            case ContinuousGesturePhase.Updated:
                {
                    OnDragMove(gesture.Position, gesture.DeltaMove);
                }
                break;
            case ContinuousGesturePhase.Ended:
                {
                    OnDragEnd(gesture.Position);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// startX stays in screen pixels for the distance check in OnDragEnd; a drag that starts
    /// outside the area is not tracked.
    /// </summary>
    void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
        if (IsInDargArea(fingerPos))
        {
            startX = fingerPos.x;
            isDarging = true;
        }
        else
        {
            isDarging = false;
        }
    }

    /// <summary>
    /// Moves the row by the finger delta scaled to world units and keeps the speed in pixels per
    /// second for a possible fling. Leaving the area clears isDarging, so Update takes over again.
    /// </summary>
    void OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        if (IsInDargArea(fingerPos))
        {
            isDarging = true;
            DragList(delta.x * world2ScreenRatioX);

            deltaSpeed = delta.x / Time.deltaTime;
        }
        else
        {
            isDarging = false;
        }
    }

    void OnDragEnd(Vector2 fingerPos)
    {
        isDarging = false;
        if (!IsInDargArea(fingerPos))
        {
            return;
        }
        
        // The last-frame speed is scaled by 0.1 below, so with the default minDeltaSpeed of 500 a
        // fling needs at least 5000 pixels per second. For example, 8 pixels in 0.016 s is 500,
        // scaled to 50, so deltaSpeed is zeroed and only distance counts: on a 1280-pixel screen a
        // drag longer than 51.2 pixels steps once, to the left for a rightward drag.
        float deltaX = fingerPos.x - startX;
        float minDragDis = Screen.width * 0.04f;

        deltaSpeed *= 0.1f;
        // A fling is capped at 1000. For example, 120 pixels in 0.016 s is 7500, scaled to 750;
        // that value stays and Update carries it on.
        deltaSpeed = Mathf.Clamp(deltaSpeed, -1000f, 1000f);

        if (Mathf.Abs(deltaSpeed) < minDeltaSpeed)
        {
            deltaSpeed = 0;
            if (Mathf.Abs(deltaX) > minDragDis)
            {
                if (deltaX > 0)
                {
                    SwitchToLeft();
                }
                else
                {
                    SwitchToRight();
                }
            }
        }
    }

    /// <summary>
    /// Runs once per frame during a fling, so speed falls geometrically: 750 with factor 0.6
    /// becomes 450, which is below 500 on the next frame.
    /// </summary>
    void DecreaseDeltaSpeed()
    {
        deltaSpeed *= currentSpeedMul;
    }

    /// <summary>
    /// Makes the model nearest x = 0 current, considering only models within 10000 units; it
    /// returns true and calls OnChangeObj only when the focus changed.
    /// </summary>
    bool DetectCurrentObj()
    {
        GameObject newObj = null;
        float minDelta = 10000;

        foreach (GameObject obj in currentList)
        {
            float delta = Mathf.Abs(obj.transform.localPosition.x);
            if (delta < minDelta)
            {
                newObj = obj;
                minDelta = delta;
            }
        }

        if (currentObj == newObj)
        {
            return false;
        }

        currentObj = newObj;
        OnChangeObj();

        return true;
    }

    /// <summary>
    /// Uses a taller band than Tap, -100 &lt; y &lt; 50 relative to the camera; x is not checked.
    /// </summary>
    bool IsInDargArea(Vector3 fingerPos)
    {
        Vector3 p = GetComponent<Camera>().ScreenToWorldPoint(fingerPos);
        p = p - transform.position;

        if (p.y > -100 && p.y < 50)
        {
            return true;
        }

        return false;
    }

    void DragList(float delta)
    {
        // Movement stops once the first model is more than 30 units right of centre while moving
        // right, or the last model is more than 30 units left while moving left. Zeroing
        // deltaSpeed ends a fling there too.
        if ((currentList[0].transform.localPosition.x > 30 && delta > 0) ||
            (currentList[currentList.Count - 1].transform.localPosition.x < -30 && delta < 0))
        {//No Drag More
            deltaSpeed = 0;
            return;
        }

        // Base scale per list is 0.46 for soldiers, 0.4 for supers and 0.35 for tanks; supers also
        // start from a smaller factor and grow less near the centre.
        float mul = 0.35f;
        if (currentList == soldierList)
        {
            mul = 0.46f;
        }
        float addPercent = 1f;
        float deltaPercent = 0.005f;

        if (currentList == superList)
        {
            mul = 0.4f;
            addPercent = 0.8f;
            deltaPercent = 0.003f;
        }

        foreach (GameObject obj in currentList)
        {
            obj.transform.Translate(new Vector3(delta, 0, 0));
            float absX = Mathf.Abs(obj.transform.localPosition.x);


            float scaleMul = addPercent;
            float percent = 100f / currentUnitDis;
            if (absX < currentUnitDis)
            {
                // (currentUnitDis - absX) * 100 / currentUnitDis runs from 100 at the centre to 0
                // at the edge, so the boost peaks at 100 * deltaPercent. For soldiers (distance
                // 100, mul 0.46), a model at x = 0 gets 1.5 * 0.46 = 0.69, one at x = 50 gets 1.25
                // * 0.46 = 0.575, and one beyond 100 stays at 0.46.
                scaleMul = (currentUnitDis - absX) * percent * deltaPercent + addPercent;
                obj.transform.localScale = new Vector3(scaleMul * mul, scaleMul * mul, 1);

            }
            else
            {
                obj.transform.localScale = new Vector3(addPercent * mul, addPercent * mul, 1);
            }
        }
    }

    void Update () 
    {
        // While ShowUnit's copy is on screen, the carousel neither flings nor snaps.
        if (noMove)
        {
            return;
        }
        if (currentList != null && currentList.Count > 0 && !isDarging)
        {
            if (deltaSpeed != 0)
            {
                DragList(deltaSpeed * Time.deltaTime);
                // When a fling drops below minDeltaSpeed, focus goes to the nearest model and then
                // one step further in the direction of motion, where a negative speed means
                // rightward; the speed is then cleared.
                if (Mathf.Abs(deltaSpeed) < minDeltaSpeed)
                {
                    DetectCurrentObj();

                    if (deltaSpeed < 0)
                    {
                        SwitchToRight();
                    }
                    else if (deltaSpeed > 0)
                    {
                        SwitchToLeft();
                    }
                    deltaSpeed = 0;
                }
                else
                {
                    DecreaseDeltaSpeed();
                }
            }
            else
            {
                // With no fling, the row eases toward the focused model. Beyond 3 units it moves
                // by -x * 10 * deltaTime each frame, so x = 40 at 0.02 s moves 8 units to 32;
                // within 3 units it jumps straight to 0.
                float absX = Mathf.Abs(currentObj.transform.localPosition.x);
                float objX = currentObj.transform.localPosition.x;
                if (absX > 3)
                {
                    DragList(-objX * 10 * Time.deltaTime);
                }
                else
                {
                    DragList(-currentObj.transform.localPosition.x);
                }
            }
        }
    }

    public void LoadModels()
    {
        Country country = Player.Instance.Country;
        List<string> unitCodeList = BasicAttrManager.instance.GetCodeList(country);

        // The lists and last-focus fields are rebuilt, but the models in allUnit, unitsTable and
        // showDict persist across calls.
        soldierList.Clear();
        tankList.Clear();
        superList.Clear();

        hideObject.Clear();

        currentSuper = null;
        currentTank = null;
        currentSoldier = null;

        

        for (int i = 0; i < unitCodeList.Count; i++)
        {
            GameObject go;
            // A model is created only the first time a code is seen: it is parented to this camera
            // on the GUI layer, its collider is disabled, and its animation reflects whether the
            // player's capacity for it is above 0.
            if (allUnit.ContainsKey(unitCodeList[i]))
            {
                go = allUnit[unitCodeList[i]];
            }
            else
            {
                go = UnitFactory2D.Instance.GetOriginalArmy(unitCodeList[i], Vector3.forward, Quaternion.identity);
                go.name = unitCodeList[i];
                go.transform.parent = transform;
                go.layer = LayerManager.GUI_Layer;
                Collider collider = go.GetComponent<Collider>();
                if (collider != null)
                {
                    collider.enabled = false;
                }

                BasicUnit basicUnit = go.GetComponent<BasicUnit>();
                basicUnit.SetUnitCode(unitCodeList[i]);
                if (Player.GetUnitCapacity(basicUnit.UnitCode) > 0)
                {
                    basicUnit.PlayModelAnim(true);
                }
                else
                {
                    basicUnit.PlayModelAnim(false);
                }

                unitsTable[basicUnit.UnitCode] = basicUnit;

                allUnit.Add(unitCodeList[i], go);
            }

            // Codes are sorted by letter: any code containing "E" goes to soldierList, otherwise
            // one containing "F" goes to superList, and all others go to tankList. The three
            // branches apply the same rules.
            if (unitCodeList[i].Contains("E"))//陆军
            {
                if (!hideUnit.Contains(unitCodeList[i]))//若是不控制显示的部队全部加入
                {
                    soldierList.Add(go);
                }

                // The final else of each branch parks the model at y = 2000 and records it in
                // hideObject whenever neither of these two conditions holds.
                if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 1)//之前隐藏的部队解锁之后显示
                {
                    soldierList.Add(go);
                }
                else if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 0
                         && unitCodeList[i] == push.CurrentUnitNameWithContry)//是否让特定的隐藏的单位显示出来
                {
                    soldierList.Add(go);
                }
                else
                {
                    go.transform.position = new Vector3(0, 2000, 0);

                    hideObject.Add(unitCodeList[i], go);
                }
            }
            else if (unitCodeList[i].Contains("F"))//空军
            {
                if (!hideUnit.Contains(unitCodeList[i]))
                {
                    superList.Add(go);
                }

                if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 1)
                {
                    superList.Add(go);
                }
                else if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 0
                         && unitCodeList[i] == push.CurrentUnitNameWithContry)
                {
                    superList.Add(go);
                }
                else
                {
                    go.transform.position = new Vector3(0, 2000, 0);

                    hideObject.Add(unitCodeList[i], go);
                }
            }
            else
            {
                if (!hideUnit.Contains(unitCodeList[i]))
                {
                    tankList.Add(go);
                }

                if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 1)
                {
                    tankList.Add(go);
                }
                else if (hideUnit.Contains(unitCodeList[i]) && Player.Instance.UnitCapacity(unitCodeList[i]) == 0
                         && unitCodeList[i] == push.CurrentUnitNameWithContry)
                {
                    tankList.Add(go);
                }
                else
                {
                    go.transform.position = new Vector3(0, 2000, 0);

                    hideObject.Add(unitCodeList[i], go);
                }
            }

            //创建显示浮空部队的部队
            if (!showDict.ContainsKey(unitCodeList[i]))
            {
                // The display copy is made once per code. Its UnitCode is copied from the carousel
                // model in unitsTable, so that entry must already exist; the copy waits at y =
                // 2000 with its animation off.
                GameObject go1 = UnitFactory2D.Instance.GetOriginalArmy(unitCodeList[i], Vector3.forward, Quaternion.identity);
                BasicUnit basicUnit1 = go1.GetComponent<BasicUnit>();
                basicUnit1.UnitCode = ((BasicUnit)unitsTable[unitCodeList[i]]).UnitCode;
                basicUnit1.PlayModelAnim(false);

                go1.transform.position = new Vector3(0, 2000, 0);

                showDict.Add(unitCodeList[i], go1);
            }
        }

        // SortList returns new lists, so currentList still points at the old list until ShowUnits
        // picks a Show method.
        soldierList = SortList(soldierList);
        tankList = SortList(tankList);
        superList = SortList(superList);

        ShowUnits();
    }
    

    /// <summary>
    /// Resetting the flags makes the next show lay its list out again. The first call shows
    /// soldiers; later calls show the category of the old currentList's first model again, and fall
    /// back to soldiers.
    /// </summary>
    void ShowUnits()
    {
        firstShowSolider = true;
        firstShowTank = true;
        firstShowSuper = true;
        if (currentList.Count == 0)
        {
            ShowSoldier();
        }
        else
        {
            BasicUnit basicUnit = currentList[0].GetComponent<BasicUnit>();
            ArmyCategory armyCa = BasicAttrManager.instance.GetUnitCategory(basicUnit.UnitCode);
            switch (armyCa)
            {
                case ArmyCategory.SOLDIERS:
                    {
                        ShowSoldier();
                        break;
                    }
                case ArmyCategory.ARMOR:
                    {
                        ShowTank();
                        break;
                    }
                case ArmyCategory.AIRFORCE:
                    {
                        ShowSuper();
                        break;
                    }
                default:
                    {
                        ShowSoldier();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Orders a list. hideUnitUnit models whose code has capacity 1 come first, in reverse order of
    /// Player.Instance.ArmyData's keys, followed by the other models in their original order; for
    /// example, models A, B, C where only B is in hideUnitUnit at capacity 1 come back as B, A, C.
    /// Any other hideUnitUnit model is left out, except that push.CurrentUnitNameWithContry is put
    /// at index 0. The list passed in is changed too.
    /// </summary>
    List<GameObject> SortList(List<GameObject> list)
    {
        List<GameObject> unlockList = new List<GameObject>();
        List<GameObject> movelList = new List<GameObject>();

        for (int i = 0; i < list.Count; i++)
        {
            if (hideUnitUnit.Contains(list[i].name))
            {
                unlockList.Add(list[i]);
            }
        }

        foreach (GameObject go in unlockList)
        {
            list.Remove(go);
        }

        movelList = new List<GameObject>();
        
        foreach (GameObject unlo in unlockList)
        {
            movelList.Add(unlo);
        }

        List<string> capactityList = new List<string>();
        foreach (string key in Player.Instance.ArmyData.Keys)
        {
            if (Player.Instance.UnitCapacity(key) == 1)
            {
                capactityList.Add(key);
            }
        }

        string[] capacityArr = capactityList.ToArray();
        List<GameObject> list2 = new List<GameObject>();
        for (int i = capacityArr.Length-1; i >= 0; i--)
        {
            for (int j = 0; j < unlockList.Count; j++)
            {
                if (unlockList[j].name == capacityArr[i])
                {
                    list2.Add(unlockList[j]);
                }
            }
        }

        unlockList.Clear();
        unlockList.AddRange(list2);

        //添加
        unlockList.AddRange(list);

        //现在把当前国家的部队调到最左边
        GameObject focusOnUnit = null;
        // Only the lifted models are searched for the push unit; Remove does nothing if that unit
        // was left out above.
        for (int i = 0; i < movelList.Count; i++)
        {
            if (movelList[i].name == push.CurrentUnitNameWithContry)
            {
                focusOnUnit = movelList[i];
                unlockList.Remove(movelList[i]);
                break;
            }
        }
        if (focusOnUnit != null)
        {
            unlockList.Insert(0, focusOnUnit);
        }
        return unlockList;
    }

    /// <summary>
    /// Shows or hides every model of a list. On a list's first show since ShowUnits, it also places
    /// the models at startV + i * deltaX, so the third tank (i = 2, spacing 260) lands at x = 520,
    /// y = -68, z = 10. Shown models play their animation only if their capacity is above 0.
    /// </summary>
    void SetShow(bool isShow, ref List<GameObject> list, float deltaX)
    {
        bool reposition = false;
        if (isShow)
        {
            if (list == soldierList && firstShowSolider)
            {
                reposition = true;
            }
            else if (list == tankList && firstShowTank)
            {
                reposition = true;
            }
            else if (list == superList && firstShowSuper)
            {
                reposition = true;
            }
        }

        //标识每个部队的高度
        Vector3 startV = new Vector3(0, -68, 10);
        // Supers sit higher, at y = -30.
        if(list == superList)
        {
            startV = new Vector3(0, -30, 10);
        }
        Vector3 deltaV = new Vector3(deltaX, 0, 0);

        for (int i = 0; i < list.Count; i++)
        {
            if (isShow)
            {
                list[i].gameObject.SetActive(true);
                BasicUnit basicUnit = list[i].GetComponent<BasicUnit>();
                bool isactivite = Player.GetUnitCapacity(basicUnit.UnitCode) > 0;
                basicUnit.PlayModelAnim(isactivite);

                if (reposition)
                {
                    //重新显示的时候 记得调整 部队的 位置
                    list[i].transform.localPosition = startV + i*deltaV;
                }

            }
            else
            {
                list[i].gameObject.SetActive(false);
            }
        }

        // Clearing the flag keeps later shows from resetting the row's scroll position.
        if (isShow)
        {
            if (list == soldierList)
            {
                firstShowSolider = false;
            }
            else if (list == tankList)
            {
                firstShowTank = false;
            }
            else if (list == superList)
            {
                firstShowSuper = false;
            }
        }
    }

    /// <summary>
    /// Shows the soldier row and focuses the model last focused there, or the first one; the list
    /// must not be empty.
    /// </summary>
    public void ShowSoldier()
    {
        currentList = soldierList;
        if (currentSoldier == null)
        {
            currentObj = currentList[0];
        }
        else
        {
            currentObj = currentSoldier;
        }
        // OnChangeObj runs before SetShow, so the focus is reported before the row is laid out.
        OnChangeObj();

        currentSpeedMul = 0.6f;
        currentUnitDis = 100f;

        SetShow(true, ref soldierList, 120f);
        SetShow(false, ref tankList, 260f);
        SetShow(false, ref superList, 300f);
        // A zero move only reapplies the distance-based scaling to the row now shown.
        DragList(0);
    }

    /// <summary>
    /// Same steps as ShowSoldier for the tank row, with decay 0.7 and scale distance 220.
    /// </summary>
    public void ShowTank()
    {
        currentList = tankList;

        if (currentTank == null)
        {
            currentObj = currentList[0];
        }
        else
        {
            currentObj = currentTank;
        }
        OnChangeObj();

        currentSpeedMul = 0.7f;
        currentUnitDis = 220f;

        SetShow(false, ref soldierList, 120f);      
        SetShow(true, ref tankList, 260f);        
        SetShow(false, ref superList, 300f);

        DragList(0);
    }

    /// <summary>
    /// Super row version, with decay 0.7 and scale distance 240.
    /// </summary>
    public void ShowSuper()
    {
        currentList = superList;

        if (currentSuper == null)
        {
            currentObj = currentList[0];
        }
        else
        {
            currentObj = currentSuper;
        }
        OnChangeObj();

        currentSpeedMul = 0.7f;
        currentUnitDis = 240f;

        SetShow(false, ref soldierList, 120f);
        SetShow(false, ref tankList, 260f);
        SetShow(true, ref superList, 300f);

        DragList(0);
    }
    GameObject showObj;
    /// <summary>
    /// Shows the copy at scale 1 with no offset, which places it under ItemInfoUI.
    /// </summary>
    public void ShowUnit(string _code)
    {
        ShowUnit(_code, Vector3.zero, 1);
    }
    /// <summary>
    /// The code must be in both unitsTable and showDict; otherwise noMove is cleared and nothing
    /// moves. A nowScale other than 1 parents the copy under the object named BundlePackUI, and any
    /// other value under ItemInfoUI, looked up by name on each call.
    /// </summary>
    public void ShowUnit(string _code, Vector3 _offset, float nowScale)
    {
        bool needChangeParentToBundlePackUI = false;
        noMove = true;
        if (unitsTable.ContainsKey(_code))
        {
            if (showDict.ContainsKey(_code))
            {
                showObj = showDict[_code];
                if (nowScale != 1)
                {
                    showObj.transform.parent = GameObject.Find("BundlePackUI").transform;
                    needChangeParentToBundlePackUI = true;
                }
                else
                    showObj.transform.parent = GameObject.Find("ItemInfoUI").transform;
            }
            else
            {
                noMove = false;
                return;
            }
        }
        else
        {
            noMove = false;
            return;
        }
        // Saved after the parent change and before any other change, for CancelShow. showObj keeps
        // only the most recent copy.
        lastScale = showObj.transform.localScale;
        // Only the second character is tested here, unlike the Contains check in LoadModels. These
        // codes get a scale of 1.7 * nowScale at (-220, 20, -2) plus _offset; under BundlePackUI
        // they get a fixed scale of 1.3 at (-210, 3, -2), and _offset and nowScale are ignored.
        if (_code[1] == 'E')//陆军
        {
            if (!needChangeParentToBundlePackUI)
            {
                showObj.transform.localScale = new Vector3(1.7f * nowScale, 1.7f * nowScale, 1);
                showObj.transform.localPosition = new Vector3(-220f, 20f, -2f) + _offset;
            }
            else
            {
                showObj.transform.localPosition = new Vector3(-210f, 3f, -2f);
                showObj.transform.localScale = new Vector3(1.3f, 1.3f, 1);
            }
        }
        else
        {
            // Other codes take their scale and x, y from BasicAttrManager, keep z = -2 and add
            // _offset; the initial -220 and 40 are overwritten.
            float scale = BasicAttrManager.instance.GetUnitModelScale(_code) * nowScale;
            Vector2 returnV2 = BasicAttrManager.instance.GetUnitPos(_code);
           

            Vector3 v = new Vector3(-220f, 40f, -2f);
            showObj.transform.localScale = new Vector3(scale, scale, 1);
            v.x = returnV2.x;
            v.y = returnV2.y;
            showObj.transform.localPosition = v + _offset;
        }
       
    }

    /// <summary>
    /// Unpauses the carousel and parks the last copy at y = 2000 with its earlier scale; its parent
    /// stays where ShowUnit put it.
    /// </summary>
    public void CancelShow()
    {
        noMove = false;
        if (showObj)
        {
            showObj.transform.localPosition = new Vector3(0, 2000f, 0);
            showObj.transform.localScale = lastScale;
        }
    }

    /// <summary>
    /// A Hashtable gives null for an unknown key, so codes without a carousel model are ignored.
    /// </summary>
    void RefreshUnitModel(string _unitCode)
    {
        BasicUnit unit = (BasicUnit)unitsTable[_unitCode];
        if (unit != null)
        {
            unit.PlayModelAnim(true);
        }
    }

    /// <summary>
    /// Restarts the animation of every unit that the reloaded profile gives a capacity above 0.
    /// </summary>
    void OnReimportUserProfile()
    {
        foreach (KeyValuePair<string, ArmySaveData> kv in Player.Instance.ArmyData)
        {
            if(kv.Value.Capacity > 0)
            {
                RefreshUnitModel(kv.Key);
            }
        }
    }

    /// <summary>
    /// The tech type is not used; the unit's animation is restarted.
    /// </summary>
    void OnUnitTechUpgraded(string _unitCode, TechnologyType techType)
    {
        RefreshUnitModel(_unitCode);
    }

    /// <summary>
    /// Subscriptions follow the enabled state; OnDisable removes the same handlers.
    /// </summary>
    void OnEnable()
    {
        StartListen();
        Messenger<string>.AddListener("UnitUnlocked", RefreshUnitModel);
        Messenger.AddListener("ReimportUserProfile", OnReimportUserProfile);
        Messenger<string, TechnologyType>.AddListener("UnitTechUpgraded", OnUnitTechUpgraded);
    }

    void OnDisable()
    {
        StopListen();
        Messenger<string>.RemoveListener("UnitUnlocked", RefreshUnitModel);
        Messenger.RemoveListener("ReimportUserProfile", OnReimportUserProfile);
        Messenger<string, TechnologyType>.RemoveListener("UnitTechUpgraded", OnUnitTechUpgraded);
    }

    AudioClip switchAudioClip = null;
    float lastPlaySwitchAudioTime = 0f;
    /// <summary>
    /// Loads the clip once and caches it. It plays through an AudioSource on the main camera,
    /// adding one if missing, and is skipped while that source is playing or within 0.1 s of the
    /// last play.
    /// </summary>
    void PlaySwitchAudio()
    {
        string audioName = "Audio/Fighting/ui_generic_05armor";
        float volume = 1;
        float pitch = 1;

        if (switchAudioClip == null)
        {
            switchAudioClip = Resources.Load(audioName) as AudioClip;
        }

        if (switchAudioClip == null)
        {
            return;
        }

        AudioSource audio = Camera.main.gameObject.GetComponent<AudioSource>();
        if (audio == null)
        {
            audio = Camera.main.gameObject.AddComponent<AudioSource>();
        }
        if (!audio.isPlaying && Time.time - lastPlaySwitchAudioTime > 0.1f)
        {
            audio.pitch = pitch;
            audio.PlayOneShot(switchAudioClip, volume);
            lastPlaySwitchAudioTime = Time.time;
        }
    }
};
