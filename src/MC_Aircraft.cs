/*
 * Flies an aircraft unit horizontally across the battlefield. StartMove defers setup to a
 * coroutine, after which Update moves it sideways at the unit's speed and lowers it to a fixed
 * height. It sends OnArrivedTarPoint once when near the target x. Past the far born point plus
 * DISAPEAR_OFFSET it sends OnSteeringComplete, retires the unit and disables itself. Both notices
 * go through SendMessage to components on the same object, and no receiver is required.
 */
using UnityEngine;
using System.Collections;

public class MC_Aircraft : MonoBehaviour
{
    private const float DISAPEAR_OFFSET = 300.0f;

    private Transform _transform;

    // for storing member 
    private BasicUnit unit;
    private Vector3 tarPoint;
    private UnitDirection faceDir;
    private float moveSpeed;
    private float arriveDistance;

    // for logic
    private Vector3 endPoint;
    private bool isMoving;
    /// <summary>
    /// Set once per flight so the arrival message is sent only once; Inactivate resets it.
    /// </summary>
    private bool isArrived;     // created from right side point, and if the air craft arrive the tar point, judge complete from another side
    /// <summary>
    /// Cruise height: view bottom plus 85% of the screen height.
    /// </summary>
    private float tarY;

    void Awake()
    {
        _transform = transform;
    }
    
    public void Inactivate()
    {
        isMoving = false;
        isArrived = false;
        enabled = false;
    }
    public void StartMove(Vector3 _tarPoint, UnitDirection _dir, BasicUnit _unit, float _arriveDistance = 1000)
    {
        // Setup happens in the coroutine, so isMoving stays false and the aircraft stays still
        // until it resumes.
        StartCoroutine(StartMove_Real( _tarPoint, _dir, _unit, _arriveDistance ));

        // 释放空投物被挡视线，暂时通过手动关闭阴影解决，代码模拟阴影会导致速度慢
        Transform shadow = transform.Find("shadow");
        if (shadow != null)
        {
            shadow.gameObject.SetActive(false);
        }
    }

    public IEnumerator StartMove_Real(Vector3 _tarPoint, UnitDirection _dir, BasicUnit _unit, float _arriveDistance)
    {
		// WaitForSeconds(0) still suspends, so setup runs no earlier than a later frame.
		yield return new WaitForSeconds(0f);

        unit = _unit;
        faceDir = _dir;
        moveSpeed = _unit.Speed;
        tarPoint = _tarPoint;
        arriveDistance = _arriveDistance;
		isMoving = true;
        if (faceDir == UnitDirection.LEFT) 
        {
            // The end point lies 300 units beyond the born point on the side the aircraft heads
            // toward.
            endPoint = BornPointMgr.Instance.GetOriBornPoint(BattleSite.Left).transform.position;
            endPoint.x -= DISAPEAR_OFFSET;
        }
        else if (faceDir == UnitDirection.RIGHT) 
        {
            endPoint = BornPointMgr.Instance.GetOriBornPoint(BattleSite.Right).transform.position;
            endPoint.x += DISAPEAR_OFFSET;
        }
        else
        {
            // For other directions endPoint is not set here, and none of the arrival or completion
            // checks in Update match.
            Debug.LogError(_dir + " is not a allowed");
        }


        ScreenInformation information = ScreenInformation.BattlefieldScreen;
        tarY = information.ViewBottomY + information.ScreenHeight * 0.85f;

        enabled = true;

        UnitsAudioHelper.PlayClip( _unit.UnitCode, _tarPoint, SoundType.come );
    }

    private void SteeringComplete()
    {
        SendMessage("OnSteeringComplete", SendMessageOptions.DontRequireReceiver);
        isMoving = false;
        unit.Retired();
        Inactivate();
    }

    private void ArrivedTarPoint()
    {
        isArrived = true;
        SendMessage("OnArrivedTarPoint", SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        if (!isMoving) return;

        // Horizontal step scaled by the integer value of faceDir.
        _transform.Translate(_transform.right * (int)faceDir * moveSpeed * Time.deltaTime);

        // Only descends, at moveSpeed, and clamps at tarY; an aircraft below tarY keeps its
        // height.
        if( _transform.position.y > tarY )
        {
            _transform.Translate(-_transform.up * moveSpeed * Time.deltaTime);
            if( _transform.position.y < tarY )
            {
                Vector3 temp = _transform.position;
                temp.y = tarY;
                _transform.position = temp;
            }
        }

        if (!isArrived)
        {
            if (faceDir == UnitDirection.RIGHT)
            {
				// Fires before the target is reached: with tarPoint.x 500 and the default
				// arriveDistance 1000, a right-flying aircraft triggers once x passes -500.
				if (_transform.position.x > tarPoint.x - arriveDistance)
				{
					ArrivedTarPoint();
				}
            }
            if (faceDir == UnitDirection.LEFT)
            {
				if ( _transform.position.x < tarPoint.x + arriveDistance)
				{
					ArrivedTarPoint();
				}
            }
        }

        if (faceDir == UnitDirection.RIGHT)
        {
            if (_transform.position.x > endPoint.x)
            {
                SteeringComplete();
                // Returns right away, since SteeringComplete has disabled the component.
                return;
            }
        }
        if (faceDir == UnitDirection.LEFT)
        {
            if (_transform.position.x < endPoint.x)
            {
                SteeringComplete();
                return;
            }
        }
    }
}
