/*
 * Keeps a pooled sprite icon pinned to an owner's world position, mapped into UI space under the
 * UI camera. It hides once more than 3 seconds have passed since lastResetValueTime, and it
 * returns itself to the pool once the owner is gone. Init relies on Awake having cached _sprite
 * and _transform.
 */
using UnityEngine;

public class DefIcon : MonoBehaviour
{
	Transform _owner;
	Transform _transform;
	Vector3 offset;

	float lastResetValueTime;
	PackedSprite _sprite;

	bool isVisible;

	public void SetVisible(bool _isVisible)
	{
		isVisible = _isVisible;
		Hide(!isVisible);
	}

	public bool IsHide()
	{
		return _sprite.IsHidden();
	}

	public void Hide(bool _isHide)
	{
		// Skips repeat calls, so the position is recomputed only when the icon actually appears.
		if (_isHide == IsHide())
			return;

		if (!_isHide)
			_transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;

		// Hiding always reaches the sprite, but showing only does while SetVisible allows it.
		if (_isHide || isVisible)
			_sprite.Hide(_isHide);
	}

	public void Init(Transform _ownerTrans, Vector3 _offset)
	{
		_owner = _ownerTrans;
		offset = _offset;
		this.transform.parent = DisplayAttributeManager.Instance.UICameraTrans;

		this.SetVisible(true);
	}

	void Awake()
	{
		_transform = this.transform;
		_sprite = GetComponent<PackedSprite>();
	}

	void Update()
	{
		if (_owner == null)
		{
			ObjectPoolManager.destroyPooled(gameObject);
			return;
		}

		if (Time.time - lastResetValueTime > 3)
			Hide(true);


		if (IsHide())
			return;


		// Follows the owner on even frames only, halving the mapping cost.
		if (Time.frameCount % 2 == 0)
		{
			_transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;
		}
	}
}
