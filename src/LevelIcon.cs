/*
 * Shows a level badge under the UI camera that follows its owner's screen position on odd frames
 * and returns itself to the pool when the owner is gone.
 */
using UnityEngine;

public class LevelIcon : MonoBehaviour
{
	Transform _owner;//图标是属于谁的
    Transform _transform;//缓存的Transform对象
    PackedSprite sprite;
    Vector3 offset;
    int currentLevel;

    bool isVisible = false;

    public LevelIcon() { }

    public void SetVisible(bool _isVisible)
    {
        // Only a change of state does anything, so repeated calls leave the sprite alone.
        if (isVisible == _isVisible)
        {
            return;
        }
        isVisible = _isVisible;
        sprite.Hide(!isVisible);


        if (isVisible)
        {
            _transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;
        }
    }

    public void UpdateLevel(int _level)
    {
        currentLevel = _level;
        // Level 1 gives 0, grey and animation 0; level 2 gives 1, white and animation 0; level 3
        // gives 2, grey and animation 1. Each animation thus covers two levels, alternating
        // colour.
        _level--;

        Color co;
        if (_level % 2 == 0)
        {
            co = new Color(0.5f, 0.5f, 0.5f ,1f);
        }
        else
        {
            co = new Color(1, 1, 1, 1);
        }

        sprite.SetColor(co);
        sprite.PlayAnim((int)(_level * 0.5f));
    }

    public void Init(Transform _ownerTrans, int _level,  Vector3 _offset)
    {
        _owner = _ownerTrans;
        offset = _offset;
        currentLevel = _level;

        transform.parent = DisplayAttributeManager.Instance.UICameraTrans;
        gameObject.layer = LayerManager.GUI_Layer;

        UpdateLevel(currentLevel);
        SetVisible(true);
    }

    void Awake()
    {
        _transform = transform;
        sprite = GetComponent<PackedSprite>();
        sprite.SetSize(20, 25);
    }

	void Update()
    {
        if (_owner == null)
        {
            ObjectPoolManager.destroyPooled(gameObject);
            return;
        }

        if (!isVisible)
        {
            return;
        }
        // Odd frames only, the opposite parity to HealthBar.
        if (Time.frameCount % 2 != 0)
        {
            _transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;
        }
    }
}
