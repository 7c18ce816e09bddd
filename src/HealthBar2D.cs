/*
 * Draws a world-space health bar for one unit, moved each frame to the unit's position plus an
 * offset at z -10. Ownership is two-sided: if the unit's HealthBar no longer points back to this
 * bar, the bar sends itself back to HealthBarManager's idle pool.
 */
using UnityEngine;

public class HealthBar2D : MonoBehaviour
{
    public BasicUnit _ownerUnit;
    Transform _transform;
    public UIProgressBar _bar;
    public PackedSprite backBar;
    Vector3 offset;

    public AffectMgr affectMgr;

    [SerializeField]
    HealbarSize size;

    public HealbarSize Size
    {
        get
        {
            return size;
        }
    }

    private void Awake()
    {
        _transform = transform;
        affectMgr = GetComponentInChildren<AffectMgr>();
    }

    private void Start()
    {
        // When the local battle site is Right, the front and back bars' local z values are
        // negated, swapping their depth order.
        if (_bar != null && BattleManager.Inst.LocalBattleSite == BattleSite.Right)
        {
            _bar.transform.localPosition = InverseZ(_bar.transform.localPosition);
            backBar.transform.localPosition = InverseZ(backBar.transform.localPosition);
        }
    }

    Vector3 pos;
    private void Update()
    {
        if (_ownerUnit != null)
        {
            if (_ownerUnit.HealthBar != this)
            {
                // RecycleHealthBar clears the owner, so this runs once per release.
                HealthBarManager.Instance.RecycleHealthBar(this);
            }
            else
            {
                pos = _ownerUnit.transform.position + offset;
                pos.z = -10;
                _transform.position = pos;
            }
        }
    }

    void OnDestroy()
    {
        _ownerUnit = null;
        affectMgr = null;
    }

    public void Hide(bool _isHide)
    {
        if (_bar != null)
        {
            _bar.Hide(_isHide);
            backBar.Hide(_isHide);
        }
    }

    public void ClearOwner()
    {
        _ownerUnit = null;
    }

    public void BindOwner(BasicUnit _unit, Vector3 _offset)
    {
        _ownerUnit = _unit;
        offset = _offset;

        RefreshValue();

        // Both layers are shown again because a recycled bar was hidden.
        _bar.Hide(false);
        backBar.Hide(false);

    }

    public void RefreshValue()
    {
        if (_ownerUnit == null)
        {
            return;
        }

        // Clamped at 0 only; e.g. health 45 of 60 fills 0.75.
        float rate = _ownerUnit.Health / _ownerUnit.MaxHealth;
        if (rate < 0)
        {
            rate = 0;
        }
        _bar.Value = rate;
    }

    private Vector3 InverseZ(Vector3 pos)
    {
        return new Vector3(pos.x, pos.y, -pos.z);
    }

}
