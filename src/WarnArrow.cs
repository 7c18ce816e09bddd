/*
 * Shows an arrow that points at a target and bounces toward it. WarnAtPoint rotates the arrow to
 * the chosen direction, reparents it and places it offset units back from the target, at the tail.
 * It then converts the tail and target into the parent's local space. When tweening is requested,
 * JumpToTarget and JumpToTail start each other through iTween's oncomplete callback, so the bounce
 * loops until Hide stops the tween and deactivates the object.
 */
using UnityEngine;

public class WarnArrow : MonoBehaviour 
{
	/// <summary>
	/// Distance in units between the tail, where the arrow rests, and the target it points at.
	/// </summary>
	private int offset = 30;
	public enum Direction
	{
		down = 0, // as default
		up,
		left, 
		right
	}

	private Vector3 targetPoint;
	private Vector3 tailPoint;
	private Direction direction;

	/// <summary>
	/// Down needs no rotation, so the arrow is drawn pointing down. The other directions turn it
	/// about z: up 180°, left 270°, right 90°.
	/// </summary>
	public void Show(Direction _dir)
	{
		direction = _dir;
		switch (direction)
		{
		case Direction.down:
			transform.rotation = Quaternion.Euler(0, 0, 0);
			break;
		case Direction.up:
			transform.rotation = Quaternion.Euler(0, 0, 180);
			break;
		case Direction.left:
			transform.rotation = Quaternion.Euler(0, 0, 270);
			break;
		case Direction.right:
			transform.rotation = Quaternion.Euler(0, 0, 90);
			break;
		default:
			break;
		}
		gameObject.SetActive(true);
	}

	public void WarnAtPoint(Vector3 _targetPoint, Direction _dir, Transform _parent, bool _isTween)
	{
		targetPoint = _targetPoint;
		direction = _dir;
		transform.parent = _parent;
		// The tail lies opposite the pointing direction: target (100, 200) pointing down gives a
		// tail of (100, 230).
		tailPoint = targetPoint;
		Show(_dir);
		switch (direction)
		{
		case Direction.down:
			tailPoint.y += offset;
			break;
		case Direction.up:
			tailPoint.y -= offset;
			break;
		case Direction.left:
			tailPoint.x += offset;
			break;
		case Direction.right:
			tailPoint.x -= offset;
			break;
		default:
			break;
		}
		transform.position = tailPoint;

		// The tweens move in local space, so both points are stored relative to the parent and the
		// bounce follows the parent as it moves.
		if (_parent != null)
		{
			targetPoint = _parent.InverseTransformPoint(targetPoint);
			tailPoint = _parent.InverseTransformPoint(tailPoint);
		}
		
		if (_isTween)
		{
			JumpToTarget();
		}
	}

	public void Hide()
	{
		iTween.Stop(gameObject);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The arrow returns to the tail at speed 60 and moves toward the target at 120. Over 30 units
	/// it takes 0.25 s to go in and 0.5 s to come back.
	/// </summary>
	private void JumpToTail()
	{
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", tailPoint, 
			"easetype", iTween.EaseType.linear,
			"islocal", true,
			"speed", 60,
			"oncompletetarget", gameObject,
			"oncomplete", "JumpToTarget"));
	}

	private void JumpToTarget()
	{
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", targetPoint, 
			"islocal", true,
			"easetype", iTween.EaseType.linear, 
			"speed", 120, 
			"oncompletetarget", gameObject,
			"oncomplete", "JumpToTail"));
	}
}
