/*
 * Pans a mission map inside its own view camera. Awake instantiates the player's country map as a
 * child, and Start measures the visible world rectangle. Drags from ExtFingerGestures move the map
 * through DoTranslate, which damps motion past an edge, and taps away from missions and buttons
 * clear the selection. After release, LateUpdate carries the recent drag deltas on as decaying
 * inertia and eases any edge lying inside the view back out. BringIn shows the camera and, after
 * 0.2 s, eases the current mission toward the view center; while that focus runs, drag input and
 * snap-back pause. isInView gates taps, drag starts and moves, and all LateUpdate movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MapControl2 : MonoBehaviour
{
	public const bool USE_VIEW_CAMERA = false;
	////////飞机主场景专用缓动参数////////
	private float rightOffset = 50;
	/// <summary>
	/// Together with rightOffset above and the two below, this is the slack in world units that
	/// DoTranslate lets an edge be dragged inside the view; Start also subtracts each one from the
	/// matching centerTo offset.
	/// </summary>
	private float leftOffset = 50;
	private float topOffset = 30;
	private float bottomOffset = 30;
	////////飞机主场景专用缓动参数////////

	//地图中心到上下左右边界的偏移
	private int centerToRight = 930;
	/// <summary>
	/// Start shrinks these by the slack values once, so with the defaults the run-time offsets are
	/// 880, -880, 445 and -443, scaled by localScale.x in the Get*Bound methods.
	/// </summary>
	private int centerToLeft = -930;
	private int centerToTop = 475;
	private int centerToButton = -473;

	//整块地图相对屏幕或摄像机空间的范围起止坐标 左上角基准
	public Vector2 visableArea;
	//整块地图相对屏幕或摄像机空间的范围中心坐标
	public Vector2 visablCenter;

	//地图默认位置
	private Vector3 globlePos = new Vector3(0,0,-1);
	
	//地图视图范围（基准）的上下左右边界值
	private float viewLeft;
	/// <summary>
	/// Edges of the visible world rectangle, set once in Start as visablCenter plus or minus half
	/// of visableArea.
	/// </summary>
	private float viewRight;
	private float viewTop;
	private float viewBottom;

	//地图节点到屏幕的基准(横向与竖向比率不同)
	private float world2ScreenRatioX;
	/// <summary>
	/// World units per screen pixel measured through the main camera; DoTranslate uses them to turn
	/// gesture pixel deltas into map movement.
	/// </summary>
	private float world2ScreenRatioY;
	
	//是否能点击
	public bool canTap = true;
	//是否能拖动
	public bool canDrag = true;
	
	//是否拖动中
	private bool isDraging;	
	//记录拖动开始的手指位置
	private Vector3 startDragPos;
	//记录上一帧的拖动位置
	private Vector3 preDragPos;
	//记录这一帧的拖动位置
	private Vector3 curDragPos;	
	//记录连续两帧间的拖动偏移
	private Vector3 deltaDrag;
	//记录当前位的时间
	private float startTime;
	//计算连续两帧的时间差
	private float deltaTime;
	//记录连续拖动（一直按着）所花的时间
	private float dragTime;
	//连续拖动的间隔时间
	private float dragInterval = 0.01f;
	//记录连续拖动的次数
	private int dragDeltaCnt = 0;	
	//临时变量
	private Vector3 curPos;

	//地图是否渲染中（是否在摄像机映射范围内）
	private bool isInView;
	
	/// <summary>
	/// Renderers of the instantiated map, gathered in Awake; CalcClip gives each the shared clip
	/// rectangle.
	/// </summary>
	private SpriteRoot[] spriteRoots;
	private SpriteText[] spriteTexts;
	
	//地图可见范围的3D矩形
	private Rect3D _clipRect3D;
	//地图渲染的摄像机控件
	public Camera viewCamera;
	

	//地图单体自动复位的缓动系数
	private float scrollDecelCoef = 0.04f;
	//地图单体滑动停止缓动的阀值
	private float dragThreshold = 1;
	//地图整体回归范围内的速度
	private float moveBackSpeed = 0.3f;

	//地图聚焦的视图中心相关参数
	private Vector3 viewCenterWorldPos;	
	/// <summary>
	/// Both set by _Focus: the target mission's local position and the world-space view center,
	/// which FocusUpdate tries to bring together.
	/// </summary>
	private Vector3 focusTarLocalPos;
	
	//上述是通用的属性
	
	private Vector3 temporaryVec;	
	/// <summary>
	/// Missions registered through AddMission; OnTapEvt tests taps against their positions.
	/// </summary>
	private List<Mission> activeMissionList = new List<Mission>();
	
	/// <summary>
	/// Last tap in world space, kept only for the gizmo drawn in OnDrawGizmos.
	/// </summary>
	private Vector3 tapPos = Vector3.zero;
	
	
	//记录最后几帧的拖动偏移移距离
	private Queue<Vector2> lastDragQueue = new Queue<Vector2>();
	//计算最后几帧的拖动偏移的平均移动距离
	private Vector2 aveDragDis = Vector2.zero;
	//减速行为的实际速度
	private Vector3 smoothDragDelta = Vector3.zero;
	
	//记录拖动次数，次数累计，用于拖动速度的减速
	private int dragCacheCnt = 100;	
	/// <summary>
	/// Running average of per-frame drag deltas, updated in LateUpdate while dragging and zeroed on
	/// release; after dragCacheCnt samples each new delta weighs one part in dragCacheCnt.
	/// </summary>
	private Vector3 averageDragDelta = Vector3.zero;
	
	//是否正在缓动跳转到activeMission
	private bool isFocusing;
	//取消focusActive
	private void CancelFocusing()
	{
		isFocusing = false;
	}
	  
	public static MapControl2 _inst;

	/// <summary>
	/// Lazily finds the scene's MapControl2 and caches it in _inst; OnDestroy clears the cache so a
	/// later call searches again, and the result is null when none is in the scene.
	/// </summary>
	public static MapControl2 Instance
	{
		get
		{
			if(_inst != null)
				return _inst;
			
			_inst = (MapControl2) FindObjectOfType(typeof(MapControl2));
			
			return _inst;
		}
	}

	
	/// <summary>
	/// Runs before Start, so the map child and its renderer lists exist before any input. The
	/// prefab path ends with the player's Country value, so each country needs its own Map prefab
	/// under Resources.
	/// </summary>
	void Awake()
	{
		Country _curCoutry = GlobalStateKeeper.Instance.PlayerCountry;
		
		GameObject missionMap = Resources.Load("Prefab/UI/Mission/Map" + _curCoutry) as GameObject;
		GameObject child = Instantiate(missionMap, transform.position, Quaternion.identity) as GameObject;
		child.transform.parent = transform;
		child.transform.localPosition = new Vector3(0,0,-5);
		child.transform.localScale = Vector3.one;
		
		spriteRoots = child.GetComponentsInChildren<SpriteRoot>();
		spriteTexts = child.GetComponentsInChildren<SpriteText>();
	}
	
	void Start ()
	{
		Camera camera = Camera.main.camera;
		// The view camera copies the main camera's orthographic size so both show world units at
		// the same scale; on phones it is also shifted by OutUIMgr's downOffset.
		viewCamera.orthographicSize = camera.orthographicSize;
		if(GameController.Instance.deviceModel == DeviceModel.Phone)
		{
			viewCamera.transform.position -= OutUIMgr.Instance.downOffset;
		}
		
		//弹出偏移与坐标偏移的差值
		centerToRight -= (int)rightOffset;
		centerToLeft += (int)leftOffset;
		centerToTop -= (int)topOffset;
		centerToButton += (int)bottomOffset;
		
		//可见范围上下左右边界的屏幕坐标赋值
		Camera uiCamera = Camera.main;
		// World units per pixel: the span between the screen's bottom-left and top-right corners,
		// mapped through the main camera and divided by the screen size.
		Vector3 tLB = uiCamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 tRT = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,0));
		//世界坐标系里，单位像素的真实大小
		world2ScreenRatioX = (tRT.x - tLB.x)/Screen.width;
		world2ScreenRatioY = (tRT.y - tLB.y)/Screen.height;

		// Visible size in world units: height is 2 × orthographicSize and width follows the aspect
		// ratio. Example: size 320 on a 1136×640 screen gives 1136×640, so with visablCenter at
		// (0,0) the view spans x -568..568 and y -320..320.
		visableArea.x = Screen.width/((Screen.height * 0.5f /viewCamera.orthographicSize));
		visableArea.y = Screen.height/((Screen.height * 0.5f /viewCamera.orthographicSize));

		viewTop = visablCenter.y + visableArea.y * 0.5f;
		viewBottom = visablCenter.y - visableArea.y * 0.5f;
		viewRight = visablCenter.x + visableArea.x * 0.5f;
		viewLeft = visablCenter.x - visableArea.x * 0.5f;
		
		
		isDraging = false;
		startTime = Time.realtimeSinceStartup;
		dragTime = 0;
		
		// Starts hidden; taps, drag starts and moves, and LateUpdate movement stay off until
		// BringIn calls SetInView(true).
		SetInView(false);


		// Top-left, top-right and bottom-left corners of the view rectangle at z 0, which Rect3D
		// is built from.
		Vector3 tLT = new Vector3(visablCenter.x - visableArea.x * 0.5f , visablCenter.y + visableArea.y * 0.5f);
		Vector3 tRT2 = new Vector3(visablCenter.x + visableArea.x * 0.5f , visablCenter.y + visableArea.y * 0.5f);
		
		Vector3 tLB2 = new Vector3(visablCenter.x - visableArea.x * 0.5f , visablCenter.y - visableArea.y * 0.5f);
		
		//整个可见范围（地图范围）的3D矩形
		_clipRect3D = new Rect3D(tLT, tRT2, tLB2);
		
	}

	void OnDestroy()
	{
		activeMissionList.Clear();
		_inst = null;
	}

	
	/// <summary>
	/// Assigns _clipRect3D as ClippingRect on every collected sprite and text; a null array is
	/// skipped.
	/// </summary>
	void CalcClip()
	{
		if (spriteRoots != null)
		{
			for (int i = 0; i < spriteRoots.Length; ++i)
			{
				spriteRoots[i].ClippingRect = _clipRect3D;
			}
		}
		
		if (spriteTexts != null)
		{
			for (int i = 0; i < spriteTexts.Length; ++i)
			{
				spriteTexts[i].ClippingRect = _clipRect3D;
			}
		}
	}

	
	public void AddMission(Mission _mission)
	{
		// Duplicates are ignored, so each mission is listed at most once.
		if(!activeMissionList.Contains(_mission)) activeMissionList.Add(_mission);
	}
	
	/// <summary>
	/// Removing a mission that is not listed does nothing.
	/// </summary>
	public void RemoveMission(Mission _mission)
	{
		activeMissionList.Remove(_mission);
	}


	//绘制地图视图范围(世界坐标)
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(visablCenter, visableArea);
		Gizmos.DrawWireCube(tapPos,Vector3.one*20);
	}

	
	void OnEnable()
	{
		// Subscribing to the static gesture events here and removing them in OnDisable keeps a
		// disabled or destroyed map from still receiving gestures.
		ExtFingerGestures.OnDragEvt += OnDragEvt;
		ExtFingerGestures.OnTapEvt += OnTapEvt;
	}
	
	void OnDisable()
	{
		ExtFingerGestures.OnDragEvt -= OnDragEvt;
		ExtFingerGestures.OnTapEvt -= OnTapEvt;
	}
	
	void OnDragEvt(DragGesture gesture)
	{	
		if (!canDrag)
		{
			return;

		}
		// Drags that begin or pass outside the view camera's viewport are ignored, except the end
		// of a drag already in progress, so a drag leaving the viewport still reaches OnDragEnd.
		if( !(gesture.Phase == ContinuousGesturePhase.Ended && isDraging) && ! IsInField(gesture.Position) )
		{
			return;
		}
		
		
		switch(gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			OnDragBegin(gesture.Position,gesture.StartPosition);
			break;
		case ContinuousGesturePhase.Updated:
			OnDragMove(gesture.Position,gesture.DeltaMove);
			break;
		case ContinuousGesturePhase.Ended:
			OnDragEnd(gesture.Position);
			break;
		}
	}
	
	void OnTapEvt(TapGesture gesture)
	{
		// Taps count only while the map is shown and tapping is enabled; the screen point is
		// converted through the view camera, not the main one.
		if(isInView && canTap)
		{
			if( ! IsInField(gesture.Position) )//Tap的有效性验证can NOT in top notice area
			{
				return;
			}
			
			//select mission if is near and visual
			int checkDis = 50 * 50;//要在cameraCoord的坐标偏移距离平方范围内检查差值
			Vector3 tapWorldPos = viewCamera.ScreenToWorldPoint(gesture.Position);
			tapPos = tapWorldPos;
			
			//进行射线检测，点到详情按钮上要失效
			RaycastHit combatHit;
			// The ray starts at the tap's x and y with z set to 0 and runs 200 units along +z; if
			// it hits a UIButton collider, the tap is left to that button and the deselect below
			// is skipped.
			Ray ray = new Ray(tapWorldPos + new Vector3(0,0,-tapWorldPos.z), Vector3.forward);
			
			if( Physics.Raycast(ray,out combatHit,200) )
			{
				UIButton tapButton = combatHit.collider.GetComponent<UIButton>();
				if(tapButton != null)
				{
					
					return;
				}
			}
			
			
			bool hit = false;
			foreach(Mission mission in activeMissionList)
			{
				if(mission != null)
				{
					Vector3 missionCameraPos = mission.transform.position;
					//射线检测的世界点要与tap点保持一致z轴上的偏移量即可
					missionCameraPos.z = tapWorldPos.z;
					
					// Squared distance with z equalized, so only x and y matter; a tap offset by
					// (30,40) gives exactly 2500, which is not below checkDis and counts as a
					// miss.
					if(Vector3.SqrMagnitude(tapWorldPos - missionCameraPos) < checkDis)
					{
						hit = true;
						break;
					}
				}
			}
			// A tap near any active mission leaves the selection alone; anywhere else, the empty
			// ID is sent to clear it.
			if(!hit)
			{				
				MissionManager.Instance.SelectedMission(string.Empty);//select none
			}
		}
	}
	
	//
	//if visable then interact
	//
	
	private void OnDragBegin(Vector2 fingerPos,Vector2 startPos)
	{
		// Both guards return before isDraging is set, so a drag started while hidden or during a
		// focus is not treated as a drag in LateUpdate.
		if(!isInView)
		{
			return;
		}
		
		if(isFocusing)//自动focus的优先级最高
		{
			return;
		}
		
		
		
		
		// Resetting the speed and the delta history at the start of a drag keeps inertia from an
		// earlier fling out of the new one.
		if(!isDraging)
		{
			isDraging = true;
			smoothDragDelta = Vector3.zero;
			lastDragQueue.Clear();
		}
		
		
	}
	
	private void OnDragMove(Vector2 fingerPos,Vector2 delta)
	{
		if(!isInView)
		{
			return;
		}
		
		if(isFocusing)//自动focus的优先级最高
		{
			return;
		}
		
		
		// deltaDrag keeps the latest pixel delta, and LateUpdate reads it on every frame,
		// including frames between gesture updates.
		deltaDrag = delta;
		
		//地图视图的边界约束，也能得到用于物理减速的 smoothDragSpeed 值
		DoTranslate(deltaDrag);
		
		
		// Holds at most four recent deltas: when four are queued, one is dropped before the new
		// one is added.
		if(lastDragQueue.Count > 3)
		{
			lastDragQueue.Dequeue();
		}
		lastDragQueue.Enqueue(deltaDrag);
	}
	
	private void OnDragEnd(Vector2 fingerPos)
	{
		isDraging = false;
		
		// The mean of the queued deltas becomes the release velocity in aveDragDis; deltas (10,0),
		// (20,0), (30,0) and (40,0) give (25,0). With an empty queue, aveDragDis keeps its
		// previous value.
		int cntMove = 0;
		Vector2 total = Vector2.zero;
		foreach(Vector2 delta in lastDragQueue)
		{
			
			cntMove ++;
			total += delta;
		}
		
		if(cntMove > 0)
		{
			aveDragDis = total/cntMove;
		}
	}
	
	//设置地图是否可以渲染(地图的可视性）
	public void SetInView(bool _isInView)
	{
		// Disabling the camera stops the map from rendering, and isInView stops taps, drag starts
		// and moves, and LateUpdate movement.
		viewCamera.enabled = _isInView;
		isInView = _isInView;
	}
	
	

	
	public void BringIn()
	{
		SetInView(true);
		Focus();
	}
	
	/// <summary>
	/// Stops any pending or running focus before hiding, since FocusUpdate runs from Update whether
	/// or not the map is in view; then puts the map back at globlePos.
	/// </summary>
	public void BringOut()
	{
		StopFocus();
		SetInView(false);
		transform.localPosition = globlePos;
		
	}
	
	///////focus部分的代码
	
	
	private void Focus()
	{
		StopFocus();
		CancelFocusing();
		transform.localPosition = globlePos;
		// Started by name so that StopCoroutine("_Focus") in StopFocus can stop it; Unity stops
		// string-started coroutines only by that name.
		StartCoroutine("_Focus");
	}
	
	//协程：稍后缓动
	private IEnumerator _Focus()
	{
		// isFocusing is set only after this wait, so during it drags and the LateUpdate snap-back
		// still act.
		yield return new WaitForSeconds(0.2f);
		
		isFocusing = true;

		focusTarLocalPos = GetFocusTarLocalPos();
		
		
		// World-space center of the view rectangle at z 0; with the Start example it is (0,0,0).
		viewCenterWorldPos = new Vector3((viewLeft + viewRight) * 0.5f,(viewBottom + viewTop)*0.5f,0);
	}
	
	private void StopFocus()
	{
		StopCoroutine("_Focus");
		CancelFocusing();
	}
	
	
	//获取目标在本地坐标系的偏移
	private Vector3 GetFocusTarLocalPos()
	{
		// Stays zero when no mission matches, so the focus then aims at this object's origin.
		Vector3 tarPos = Vector3.zero;

		// Searches under the first child; Awake parents the map prefab under this object.
		Transform missionGroups = transform.GetChild(0);
		
		Transform missionTrans = null;
		
		string focusMissionID = MissionManager.Instance.CurMission;
		
		// An unknown CurMission is logged and replaced by MissionManager's last open normal
		// mission.
		if(!MissionManager.Instance.IsValidMissionID(focusMissionID))
		{
			Debug.LogError("focusMissionID >>> " + focusMissionID + "   not valid mission ");
			focusMissionID = MissionManager.Instance.FindLastOpenNormalMission();
		}
		
		
		if(missionGroups != null)
		{
			Mission[] missionArray = missionGroups.GetComponentsInChildren<Mission>();
			
			foreach(Mission mission in missionArray)
			{
				if(mission.missionID == focusMissionID)
				{
					missionTrans = mission.transform;
					break;
				}
			}
			
			if(missionTrans != null)
			{
				// localPosition is relative to the mission's own parent; FocusUpdate maps it to
				// world space with this object's TransformPoint.
				tarPos = missionTrans.transform.localPosition;
			}
		}
		
		
		return tarPos;
	}
	
	private void FocusUpdate()
	{
		// Focus ends once either horizontal map edge is within 1 unit of its view edge. The clamps
		// below stop the map at an edge, so a focus that runs into an edge finishes here.
		float _left = GetLeftBound();
		float _right = GetRightBound();
		if(Mathf.Abs(_left - viewLeft) < 1 || Mathf.Abs(_right - viewRight) < 1)
		{
			CancelFocusing();
			return;
		}
		
		Vector3 wolrdpoint = transform.TransformPoint(focusTarLocalPos);
		
		// Offset that would put the target at the view center. Example: view center x 0 and target
		// world x 200 give x -200.
		temporaryVec = viewCenterWorldPos - wolrdpoint;
		temporaryVec.z = transform.position.z;
		// Beyond 3 units the map keeps easing; within 3 units the focus is complete.
		if(Mathf.Abs(temporaryVec.x) > 3.0f)
		{
			
			
			// Clamps the x step so the right edge stops at viewRight: right bound 700, viewRight
			// 568 and step -200 would leave 500, so the step becomes -132. The left check mirrors
			// this; y is not clamped.
			if(_right + temporaryVec.x < viewRight)
			{
				temporaryVec.x = Mathf.Clamp(temporaryVec.x
				                             ,viewRight - _right
				                             ,0);
			}
			
			if(_left + temporaryVec.x > viewLeft)
			{
				temporaryVec.x = Mathf.Clamp(temporaryVec.x
				                             ,0
				                             ,viewLeft - _left);
			}
			
			temporaryVec.z = 0;
			temporaryVec = transform.position + temporaryVec;
			
			// Each frame covers 10% of the remaining offset, so a -132 step moves -13.2 now and
			// less on each later frame.
			transform.position = Vector3.Lerp(transform.position
			                                  ,temporaryVec
			                                  ,0.1f);
		}
		else
		{
			CancelFocusing();
		}
		
		// If any edge already lies inside the view, the focus ends so LateUpdate's snap-back can
		// pull the edge out.
		if(isFocusing)
		{
			isFocusing = !NeedMoveRight();
		
		}
		if(isFocusing)
		{
			isFocusing = !NeedMoveLeft();
			
		}
		if(isFocusing)
		{
			isFocusing = !NeedMoveUp();
		}
		if(isFocusing)
		{
			isFocusing = !NeedMoveDown();
		}
	}
	
	//地图聚焦代码，针对macth局数，可调或者关闭提供玩家体验
	//
	void Update()
	{

		// Focus runs in Update, before LateUpdate, which skips snap-back while isFocusing is true.
		if(isFocusing)
		{
			FocusUpdate();
		}
	}
	
	//格局内惯性移动；格局外磁吸移动
	void LateUpdate()
	{
		if(!isInView)
		{
			return;
		}
		
		// Frame time comes from real time, so it is unaffected by Time.timeScale.
		deltaTime = Time.realtimeSinceStartup - startTime;
		startTime = Time.realtimeSinceStartup;
		if(isDraging)//地图拖动状态——正在手指拖动中
		{
			
			dragTime += deltaTime;
			
			// dragTime is reset only after release, so once a drag has lasted 0.01 s this block
			// runs on every later frame of it.
			if(dragTime > dragInterval)
			{
				
				dragDeltaCnt++;
				
				
				// Below dragThreshold (squared length under 1 pixel), the average decays by 20%
				// per frame. Otherwise it takes in the new delta; on the first sample dragDeltaCnt
				// is 1, so the average becomes (0·1 + delta)/2, half the delta.
				if(deltaDrag.sqrMagnitude < dragThreshold)
				{
					averageDragDelta -= averageDragDelta * scrollDecelCoef * 5;
				}
				else if(dragDeltaCnt < dragCacheCnt)
				{
					//改变总平均偏移
					averageDragDelta = (averageDragDelta * dragDeltaCnt + deltaDrag)/(dragDeltaCnt+1);
				}
				else
				{
					//改变总平均偏移
					averageDragDelta = (averageDragDelta * (dragCacheCnt-1) + deltaDrag)/(dragCacheCnt);
				}
				
				
				// While the finger is down, the speed is the raw latest delta, zeroed when its
				// squared length is under 1.
				smoothDragDelta = deltaDrag;
				
				if(smoothDragDelta.sqrMagnitude < dragThreshold)
				{						
					smoothDragDelta = Vector3.zero;
				}
			}
		}
		else//地图拖动状态——放开手指后地图单体的自然滑动减速中（惯性物理）
		{
			
			// After release, the speed starts from aveDragDis and shrinks by 4% per frame (25, 24,
			// 23.04, …) until its squared length is 0.1 or less. Writing it back to aveDragDis
			// carries it to the next frame.
			smoothDragDelta = aveDragDis;
			averageDragDelta = Vector3.zero;
			
			//地图拖动的连续拖动时间初始化
			dragTime = 0;
			//连续拖动的次数初始化
			dragDeltaCnt = 0;
			
			if(smoothDragDelta.sqrMagnitude > 0.1f)
			{
				
				//地图视图的边界约束，也能得到用于物理减速的 smoothDragSpeed 值
				DoTranslate(smoothDragDelta);					
				
				
				
				smoothDragDelta -= smoothDragDelta * scrollDecelCoef;
			}
			
			//清空拖动记录
			aveDragDis = smoothDragDelta;
		}
		// Snap-back. When both edges on an axis are inside the view, the map is narrower than the
		// view and is centered on that axis; otherwise the one edge that is inside is eased back
		// out.
		if(!isDraging && !isFocusing)
		{
			if(NeedMoveRight() && NeedMoveLeft())
			{
				MoveHorizontalCenter();
			}
			else if(NeedMoveRight())
			{
				MoveRight();
			}
			else if(NeedMoveLeft())
			{
				MoveLeft();
			}
			
			if(NeedMoveUp() && NeedMoveDown())
			{
				MoveVerticalCenter();
			}
			else if (NeedMoveUp())
			{
				MoveUp();
			}
			else if(NeedMoveDown())
			{
				MoveDown();
			}
		}
	}
	
	//平滑的自动归位地图边界
	private void MoveRight()
	{
		curPos = transform.position;
		float deltaMove = viewRight - GetRightBound();
		
		// Every Move method closes 30% of the remaining gap per frame: a 100-unit gap closes by
		// 30, then 21, then 14.7.
		curPos.x += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	//平滑的自动归位地图边界
	private void MoveLeft()
	{
		curPos = transform.position;
		float deltaMove = viewLeft - GetLeftBound();
		
		curPos.x += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	//平滑的自动归位地图边界
	private void MoveUp()
	{
		curPos = transform.position;
		float deltaMove = viewTop - GetTopBound();
		
		curPos.y += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	private void MoveDown()
	{
		curPos = transform.position;
		float deltaMove = viewBottom - GetBottomBound();
		
		curPos.y += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	//平滑的自动归位地图边界
	private void MoveVerticalCenter()
	{
		
		curPos = transform.position;
		float deltaMove = (viewBottom + viewTop) * 0.5f - curPos.y;
		
		curPos.y += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	private void MoveHorizontalCenter()
	{
		curPos = transform.position;
		float deltaMove = (viewLeft + viewRight) * 0.5f - curPos.x;
		
		curPos.x += Mathf.Lerp(0,deltaMove,moveBackSpeed);
		
		transform.position = curPos;
	}
	
	private float GetRightBound()
	{
		// Edge = world position plus offset × localScale.x; the top and bottom bounds also use the
		// x scale. Example: x 0, scale 1 and offset 880 give 880.
		return (transform.position.x + transform.localScale.x * centerToRight);
	}
	
	private float GetLeftBound()
	{
		return (transform.position.x + transform.localScale.x * centerToLeft);
	}
	
	private float GetTopBound()
	{
		return (transform.position.y + transform.localScale.x * centerToTop);
	}
	
	
	private float GetBottomBound()
	{
		return (transform.position.y + transform.localScale.x * centerToButton);
	}
	
	private bool NeedMoveRight()
	{
		return (GetRightBound() < viewRight);
	}
	
	private bool NeedMoveLeft()
	{
		return (GetLeftBound() > viewLeft);
	}
	
	private bool NeedMoveUp()
	{
		return (GetTopBound() < viewTop);
	}
	
	
	private bool NeedMoveDown()
	{
		return (GetBottomBound() > viewBottom);
	}
	
	//地图视图的边界约束直接拖动
	private void DoTranslate(Vector3 _deltaPos)
	{
		_deltaPos.z = 0;
		_deltaPos.x *= world2ScreenRatioX;
		_deltaPos.y *= world2ScreenRatioY;
	
		float curBound = 0;
		
		//限制滚动到右边界(这种情况：左边修边，且右边出边界）
		curBound = GetRightBound();
		// If this step would leave the right edge at or inside viewRight, it is cut to 10%. If the
		// edge would then sit rightOffset or more inside, the step is dropped; otherwise it
		// shrinks in proportion to how far the edge already is inside. Example: edge 560,
		// viewRight 568, step -20 gives -2, then -2 + 2·8/50 = -1.68.
		if(viewRight >= (curBound + _deltaPos.x))
		{
			_deltaPos.x *= 0.1f; 
			if(viewRight >= (curBound + rightOffset + _deltaPos.x))
			{
				_deltaPos.x = 0f;
			}
			else
			{
				_deltaPos.x -= _deltaPos.x * Mathf.Clamp((viewRight - curBound),0,rightOffset) / rightOffset;
			}
		}
		
		//限制滚动到左边界(这种情况：右边修边，且左边出边界）
		curBound = GetLeftBound();
		// Mirror of the right-edge rule, against viewLeft with leftOffset; a step that keeps the
		// edge inside is damped whichever way it points.
		if((curBound + _deltaPos.x) >= viewLeft)
		{
			_deltaPos.x *= 0.1f; 
			if((curBound + _deltaPos.x) >= (viewLeft + leftOffset))
			{
				_deltaPos.x = 0f;
			}
			else
			{
				_deltaPos.x -= _deltaPos.x * Mathf.Clamp((curBound - viewLeft),0,leftOffset) / leftOffset;
			}
		}
		
		//限制滚动到上边界
		curBound = GetTopBound();
		// Same rule on y: the top edge against viewTop with topOffset, and the bottom edge below
		// against viewBottom with bottomOffset.
		if(viewTop >= (curBound + _deltaPos.y))
		{
			_deltaPos.y *= 0.1f; 
			if(viewTop >= (curBound + topOffset + _deltaPos.y))
			{
				_deltaPos.y = 0f;
			}
			else
			{
				_deltaPos.y -= _deltaPos.y * Mathf.Clamp((viewTop - curBound),0,topOffset) /topOffset;
			}
		}
		
		//限制滚动到下边界
		curBound = GetBottomBound();
		if((curBound + _deltaPos.y) >= viewBottom)
		{
			_deltaPos.y *= 0.1f; 
			if((curBound + _deltaPos.y) >= (viewBottom + bottomOffset))
			{
				_deltaPos.y = 0f;
			}
			else
			{
				_deltaPos.y -= _deltaPos.y * Mathf.Clamp((curBound - viewBottom),0,bottomOffset) / bottomOffset;
			}
		}
		
		// Translate moves along the map's own axes by default, which match world axes only while
		// the map is unrotated.
		transform.Translate(_deltaPos);
	}
	
	/// <summary>
	/// Viewport coordinates of the view camera run from 0 to 1 across its rectangle, so only screen
	/// points inside the area that camera draws to are accepted.
	/// </summary>
	private bool IsInField(Vector2 position)  
	{  
		//获取屏幕坐标  
		Vector3 screentPos = viewCamera.ScreenToViewportPoint(position);  
		//判断是否在指定范围内  
		if (screentPos.x >= 0 && screentPos.x <= 1 && screentPos.y >= 0 && screentPos.y <= 1)  
		{  
			return true;  
		}  
		return false;  
	}
	
}
