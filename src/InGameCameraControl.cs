/*
 * Drives the side-scrolling battlefield camera. Start sets its horizontal bounds from two spawn
 * points, mirrors the projection for a right-side player, and places it at the local side.
 * One-finger drags move it directly through DoTranslate, while LateUpdate samples the drag and,
 * after release, either eases the camera back inside the bounds or keeps scrolling with decaying
 * inertia. Update applies a vertical shake and follows a bound or focused target.
 * leftBound/rightBound are view-edge limits, and fixedLeftBound/fixedRightBound are the matching
 * limits for the camera centre. A freeze counter blocks drags, and battle music starts one second
 * after Start.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
/// <summary>
/// 游戏内摄像机控制
/// </summary>
public class InGameCameraControl : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so IsExsit reports whether a live instance exists.
    /// </summary>
    public static InGameCameraControl Inst;
    public static bool IsExsit
    {
        get
        {
            return Inst != null;
        }
    }


    /// <summary>
    /// Overwritten in Start with the spawn points plus a 75-unit margin. They mark the view edges
    /// and are shared with RoadManager.
    /// </summary>
    public int rightBound = 80, leftBound = -80;
    /// <summary>
    /// Camera-centre limits: the view-edge bounds moved inward by half the screen width in
    /// ReCacalculateBound.
    /// </summary>
    private int fixedRightBound = 80, fixedLeftBound = -80;


    #region camera drag move, position reset
    /// <summary>
    /// Compared with sqrMagnitude, so a drag delta shorter than 1 unit counts as idle.
    /// </summary>
    private float dragThreshold = 1.0f;  // 拖动阈值 -- need delta >= threshold to start
    private float dragInterval = 0.05f;  // 采样间隔 -- sample each interval
    private Vector3 smoothDragDelta = Vector3.zero;    // 采样的拖动量
    private Vector3 averageDragDelta = Vector3.zero;   // 平均拖动量，用来做惯性滚动
    /// <summary>
    /// Up to this many samples, averageDragDelta is a plain running mean. After that, each new
    /// sample carries a weight of 1/200.
    /// </summary>
    private int dragCacheCnt = 200;  // 采样缓存--当大于此值时使用指数级衰减
    private float dragScrollDecelCoef = 0.4f;  // 拖动惯性滚动减速系数
    /// <summary>
    /// After release, the remaining fling shrinks by 6% each LateUpdate.
    /// </summary>
    private float autoScrollDecelCoef = 0.06f;  // 自动减速惯性滚动减速系数
    private const float AUTO_MOVE_BACK_SPEED = 0.05f; // 自动移动回指定位置速度
    #endregion


    #region outside range control
    private const float OUTSIDE_SPEED = 0.5f;
    /// <summary>
    /// How far a drag may push the camera centre past a fixed bound before further movement in that
    /// direction is dropped.
    /// </summary>
    private const float MAX_OFFSET = 500.0f;
    #endregion


    #region move on mouse left hide
    private const float MOVE_SPEED = 1.0f;   // 移动速度 -- move speed when draging
    #endregion


    private Transform myTransform;
    /// <summary>
    /// Toggled by ReverseCamera. DoTranslate uses it to flip drag direction under the mirrored
    /// projection.
    /// </summary>
    private bool isReversed = false;

    private bool isDraging = false;  // 是否在拖动
    /// <summary>
    /// Latest finger delta, written by OnDragMove and read by LateUpdate's sampling.
    /// </summary>
    private Vector3 deltaDrag;
    private const float SKY_OFFSET = 7.5f;   // 摄像机所见Trigger最远位置,为rightBound

    private float startTime;
    private float deltaTime;
    private float dragTime;

    /// <summary>
    /// Nesting counter: each Freeze needs a matching UnFreeze, and drags are ignored while it is
    /// above 0.
    /// </summary>
    private int freeze;

    // shake
    private float shakeTime;
    private float shakeTimeLast;
    private float shakeStrength;
    /// <summary>
    /// Resting height captured in Start. The shake oscillates around it, and EndShaking restores
    /// it.
    /// </summary>
    private float oriY;

    // KC and Mapping
    private Transform bindTarget;
    private FollowType followType;

    ScreenInformation battlefieldScreen;

    public Vector3 CurPosition
    {
        get
        {
            return myTransform.position;
        }
    }

    #region 出生点 用来修正视角移动边界
    private Transform bornPointLeft;  //左侧出生点
    private Transform bornPointRight; //右侧出生点

    #endregion

    #region 游戏开始结束状态记录
    private bool isGamePlaying;
    #endregion


    void Awake()
    {
        myTransform = transform;
        camera.backgroundColor = Color.black;
        Inst = this;

        battlefieldScreen = ScreenInformation.BattlefieldScreen;

        Messenger.AddListener("GameStartEvent", OnGameStart);
    }

    // Use this for initialization
    void Start()
    {
        #region 以出生点建立封闭边界（左右边界） 修正大小
        // Both spawn objects must exist in the scene under these names. For example, a left spawn
        // at x -300 gives leftBound -375.
        bornPointLeft = GameObject.Find("BornPoint_left").transform;
        bornPointRight = GameObject.Find("BornPoint_right").transform;
        leftBound = (int)bornPointLeft.position.x - 75;
        rightBound = (int)bornPointRight.position.x + 75;

        RoadManager.SetLeftBound(leftBound);
        RoadManager.SetRightBound(rightBound);
        #endregion
        isGamePlaying = false;

        isDraging = false;
        HealthBarManager.Instance.SetCamera(camera);


        shakeTime = 0;
        shakeTimeLast = 0;
        shakeStrength = 5;
        Messenger.AddListener("GameEndEvent", OnGameEnd);

        oriY = myTransform.position.y;

        // The mirror is applied before ReCacalculateBound, so the screen information is refreshed
        // from the final projection.
        if (BattleManager.Inst.LocalBattleSite == BattleSite.Right)
        {
            ReverseCamera();
        }
        HealthBarManager.Instance.SetCamera(camera);
        // With leftBound -375 and a screen width of 200, fixedLeftBound becomes -275.
        ReCacalculateBound();
        AudioManager.Inst.BindCamera(myTransform);

        // move to side of my camp on beginning
        Vector3 pos = myTransform.position;
        // Starts the view at the centre limit on the local player's side.
        if (BattleManager.Inst.LocalBattleSite == BattleSite.Right)
        {
            pos.x = fixedRightBound;
        }
        else
        {
            pos.x = fixedLeftBound;
        }
        myTransform.position = pos;

        ExtFingerGestures.OnDragEvt += OnDragEvt;

        // Music starts one second later through a coroutine, so it waits for scaled game time.
        StartCoroutine(_StartMusicDelay());
	}

    IEnumerator _StartMusicDelay()
    {
        yield return new WaitForSeconds(1f);
        Music();
    }

    // draw boarder view of left/right boarder
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        

        Gizmos.DrawCube(new Vector3(rightBound, myTransform.position.y, myTransform.position.z), new Vector3(10, 1000, 10));
        Gizmos.DrawCube(new Vector3(leftBound, myTransform.position.y, myTransform.position.z), new Vector3(10, 1000, 10));
    }

    void OnDestroy()
    {
        ExtFingerGestures.OnDragEvt -= OnDragEvt;

        battlefieldScreen.Clear();
        Messenger.RemoveListener("GameStartEvent", OnGameStart);
        Messenger.RemoveListener("GameEndEvent", OnGameEnd);
        Inst = null;
    }

    private void ReCacalculateBound()
    {
        battlefieldScreen.UpdateCamera(camera);

        fixedLeftBound = leftBound + (int)(battlefieldScreen.ScreenWidth * 0.5f);
        fixedRightBound = rightBound - (int)(battlefieldScreen.ScreenWidth * 0.5f);
    }

    /// <summary>
    /// 镜像反转摄像机，从右侧开始游戏时使用
    /// </summary>
    void ReverseCamera()
    {
        // Resetting first makes the mirror start from the camera's own projection, so repeated
        // calls do not compound. The scale of -1 on x flips the image horizontally.
        camera.ResetWorldToCameraMatrix();
        camera.ResetProjectionMatrix();
        if (BattleManager.Inst.LocalBattleSite==BattleSite.Right)
        {
            camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
            isReversed = !isReversed;
        }
    }

    // mouse drag moving for iphone
    // 拖动移动画面 for 手机
    private void OnDragEvt(DragGesture gesture)
    {
        if (freeze > 0)
        {
            return;
        }
        // A second finger cancels the drag, so pinch or multi-touch input never moves the camera.
        if (gesture.Fingers.Count != 1 || Input.touchCount > 1)
        {
            isDraging = false;
            return;
        }

        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                OnDragBegin(gesture.Position, gesture.StartPosition);
                break;
            case ContinuousGesturePhase.Updated:
                OnDragMove(gesture.Position, gesture.DeltaMove);
                break;
            case ContinuousGesturePhase.Ended:
                OnDragEnd(gesture.Position);
                break;
        }
    }
    // called when dragging start
    private void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
        // can't dragging camera now
        if (SelectManager.IsDraging 
            || BuildItem.ISAIMING
            || GameUIMgr.IsFightPanelLocked)
        {
            return;
        }

        bool isUnitHere = false;
        if (SelectManager.Instance != null && SelectManager.Instance.gameCam != null)
        {
            Vector3 pos = SelectManager.Instance.gameCam.ScreenToWorldPoint(fingerPos);
            if (SelectManager.Instance.SearchUnitNearPos(pos) != null)
            {
                isUnitHere = true;
            }
            if (!isUnitHere && SelectManager.Instance.SearchUnitByRay(startPos))
            {
                isUnitHere = true;
            }
        }
        if (isUnitHere)
        {
            return;
        }

        // Drags starting below the road bottom, in the UI strip, are ignored. Clearing
        // smoothDragDelta stops any leftover fling as a new drag begins.
        if (IsOnActiveArea(startPos))
        {
            isDraging = true;
            smoothDragDelta = Vector3.zero;

        }    
    }
    // 仅针对手机拖动画面
    private void OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
        // Movement also stops when the game is not playing; leaving the active area ends the drag
        // until a new one starts.
        if (!isGamePlaying || SelectManager.IsDraging 
            || BuildItem.ISAIMING
            || GameUIMgr.IsFightPanelLocked)
        {
            isDraging = false;
            return;
        }

        if (isDraging)
        {
            if (IsOnActiveArea(fingerPos))
            {
                deltaDrag = delta;
                // The camera moves here on every update; LateUpdate only samples deltaDrag for
                // averaging and the fling.
                DoTranslate(delta);
            }
            else
            {
                isDraging = false;
            }
        }
        else
        {
            isDraging = false;  
        }
    }
    // called when dragging end
    private void OnDragEnd(Vector2 fingerPos)
    {
        isDraging = false;
    }
    

    void Update()
    {
        #region shake calculate
        // The sine completes two full cycles over shakeTimeLast. With timeLast 1 and strength 5,
        // the offset peaks at +5 at t = 0.125. Meanwhile shakeStrength is lerped toward half its
        // value each frame, so the shake decays.
        if (shakeTime < shakeTimeLast && shakeTimeLast > 0)
        {
            float value = Mathf.Sin((4 * Mathf.PI / shakeTimeLast) * shakeTime) * shakeStrength;
            shakeStrength = Mathf.Lerp(shakeStrength, shakeStrength * 0.5f, shakeTime / shakeTimeLast);
            Vector3 pos = myTransform.position;
            pos.y = oriY + value;
            myTransform.position = pos;

            shakeTime += Time.deltaTime;
        }
        #endregion

        #region Follow
        // The target x is clamped to the centre limits, and the camera covers half the remaining
        // distance each frame. From 0 toward 100 it goes 50, 75, 87.5. A Focus target is released
        // once the camera was already within 1 unit at the start of a frame; a Bind target is
        // followed until replaced.
        if (bindTarget != null)
        {
            bool isOver = false;
            float tX = bindTarget.position.x;

            if (tX < fixedLeftBound)
            {
                tX = fixedLeftBound;
            }
            else if (tX > fixedRightBound)
            {
                tX = fixedRightBound;
            }

            Vector3 nPos = myTransform.position;
            if (Mathf.Abs(nPos.x - tX) < 1f)
            {
                isOver = true;
            }
            nPos.x = Mathf.Lerp(nPos.x, tX, 0.5f);

            myTransform.position = nPos;
            if (followType == FollowType.Focus && isOver)
            {
                bindTarget = null;
            }
        }
        #endregion
    }

    #region 视野处于不同情况下镜头的不同运动方式

    void LateUpdate()
    {
        // Uses real time, so drag sampling is unaffected by pausing or the 2x speed.
        deltaTime = Time.realtimeSinceStartup - startTime;
        startTime = Time.realtimeSinceStartup;
        if (isDraging)  // dragging
        {
            dragTime += deltaTime;
            // Sampling begins once more than dragInterval of real time has accumulated since the
            // drag started.
            if (dragTime > dragInterval)
            {
                dragDeltaCnt++;
                if (deltaDrag.sqrMagnitude < dragThreshold)
                {
                    averageDragDelta -= averageDragDelta * dragScrollDecelCoef;
                }
                else
                {
                    if (dragDeltaCnt < dragCacheCnt)
                    {
                        // Running mean over the samples. With the count at 1 after the increment,
                        // an average of 0 and a delta of 10, the result is (0*1+10)/2 = 5.
                        averageDragDelta = (averageDragDelta * dragDeltaCnt + deltaDrag) / (dragDeltaCnt + 1);
                    }
                    else
                    {
                        averageDragDelta = (averageDragDelta * (dragCacheCnt - 1) + deltaDrag) / dragCacheCnt;
                    }
                }
                // Only the latest sampled delta becomes the fling. It is zeroed below the
                // threshold, so a finger held still before release gives no inertia.
                smoothDragDelta = deltaDrag;
                if (smoothDragDelta.sqrMagnitude < dragThreshold)
                {
                    smoothDragDelta = Vector3.zero;
                }
            }
        }
        else  // no drag motion
        {
            averageDragDelta = Vector3.zero;
            dragTime = 0;
            dragDeltaCnt = 0;
            
            // Returning inside the bounds takes priority over inertia and cancels any remaining
            // fling.
            if (NeedMoveRight())
            {
                smoothDragDelta = Vector3.zero;
                BackMoveToRight();
            }
            else if (NeedMoveLeft())
            {
                smoothDragDelta = Vector3.zero;
                BackMoveToLeft();
            }
            else if (smoothDragDelta.sqrMagnitude > 0.1f) 
            {
                // A fling of 20 becomes 18.8, then 17.67, and so on, stopping once its squared
                // length is 0.1 or less.
                DoTranslate(smoothDragDelta);
                smoothDragDelta -= smoothDragDelta * autoScrollDecelCoef;
            }
        }
    }   
    private int dragDeltaCnt = 0;   // count of deltaDrag
    private Vector3 curPos; 

    // 视野处于固定边界之外
    private bool NeedMoveRight()
    {
        return myTransform.position.x < fixedLeftBound;
    }
    private bool NeedMoveLeft()
    {
        return myTransform.position.x > fixedRightBound;
    }

    private void BackMoveToRight()
    {
        curPos = myTransform.position;

        // The extra 2 units let the 5% steps actually cross the bound instead of only approaching
        // it. At 100 units outside, dis is 102 and the first step is 5.1.
        float dis = fixedLeftBound - curPos.x + 2;
        curPos.x += Mathf.Lerp(0, dis, AUTO_MOVE_BACK_SPEED);

        myTransform.position = curPos;
    }

    private void BackMoveToLeft()
    {
        curPos = myTransform.position;

        float dis = curPos.x - fixedRightBound + 2;
        curPos.x -= Mathf.Lerp(0, dis, AUTO_MOVE_BACK_SPEED);

        myTransform.position = curPos;
    }

    // 对镜头执行平移
    private void DoTranslate(Vector3 _deltaPos)
    {
        // Under the mirrored projection, the screen delta is negated so the content still follows
        // the finger.
        if (isReversed)
        {
            _deltaPos.x = -_deltaPos.x;
        }

        _deltaPos.z = 0;
        _deltaPos.y = 0;
        // Converts the screen delta to world units and reverses it, so the camera moves opposite
        // the finger and the battlefield appears to follow it.
        _deltaPos.x *= -1f * battlefieldScreen.WorldToScreenRatioX;

        // move outside => smaller amount
        if (myTransform.position.x + _deltaPos.x > fixedRightBound)
        {
            _deltaPos.x *= 0.5f;
            if (myTransform.position.x + _deltaPos.x > fixedRightBound + MAX_OFFSET)
            {
                _deltaPos.x = 0;
            }

        }

        else if (myTransform.position.x + _deltaPos.x < fixedLeftBound)
        {
            _deltaPos.x *= 0.5f;
            if (myTransform.position.x + _deltaPos.x < fixedLeftBound - MAX_OFFSET)
            {
                _deltaPos.x = 0;
            }
        }

        myTransform.Translate(_deltaPos, Space.World);
    }
    #endregion


    #region Effect
    public void ShakeCamera(float strength, float timeLast)
    {
        // CancelInvoke clears every pending Invoke on this component, including an earlier
        // EndShaking, so a new shake restarts cleanly.
        CancelInvoke();
        shakeTime = 0;
        shakeTimeLast = timeLast;
        shakeStrength = strength;
        // Invoke counts scaled time, so a paused game delays the end of the shake.
        Invoke("EndShaking", timeLast);
    }

    void EndShaking()
    {
        Vector3 pos = myTransform.position;
        pos.y = oriY;
        myTransform.position = pos;
        shakeTime = shakeTimeLast = 0;
    }
    #endregion

    #region 限定使得视野为战场视野
    // is on active area
    public bool IsOnActiveArea(Vector3 _posOnScreen)
    {
        // The screen point is converted through this camera. Points at or below the road's bottom
        // y count as UI and are not draggable.
        return camera.ScreenToWorldPoint(_posOnScreen).y > RoadManager.RoadBottomY;  // the lowest part of view (exclude UI)
    }
    #endregion

    #region KC and mapping with cameracontrol
    public void Freeze()
    {
        freeze++;
    }
    public void UnFreeze()
    {
        if (freeze > 0)
        {
            freeze--;
        }
    }
    /// <summary>
    /// Bind keeps following the target; FocusTaget moves to it and then releases it, as handled in
    /// Update.
    /// </summary>
    public void BindTarget(Transform _target)
    {
        bindTarget = _target;
        followType = FollowType.Bind;
    }
    public void FocusTaget(Transform _target)
    {
        bindTarget = _target;
        followType = FollowType.Focus;
    }

    private enum FollowType
    {
        Bind,
        Focus,
    }
    #endregion

    #region Music
    void Music()
    {
        // Skipped when music is off. Otherwise the looping track is parented at the camera's
        // origin so it moves with the camera.
        if (!GlobalStateKeeper.Instance.IsMusicOn())
        {
            return;
        }

        GameObject goRef = Resources.Load("Prefab/Audio/BattleMusic") as GameObject;

        GameObject instance = GameObject.Instantiate(goRef) as GameObject;
        AudioSource aS = instance.GetComponent<AudioSource>();

        instance.transform.parent = myTransform;
        instance.transform.localPosition = Vector3.zero;
        aS.Play();
        aS.loop = true;
    }
    #endregion


    #region GameScene-GamePlay
    private void OnGameStart()
    {
        // The flag gates drag movement in OnDragMove; it is cleared again by GameEndEvent.
        isGamePlaying = true;
    }

    private void OnGameEnd()
    {
        isGamePlaying = false;
    }
    #endregion
}
