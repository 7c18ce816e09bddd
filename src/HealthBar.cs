/*
 * Shows a colour-only progress bar under the UI camera that tracks its owner's screen position and
 * appears for three seconds after each health drop. Visibility lives in the alpha field: zero
 * means hidden, and a false isVisible flag forces it to stay zero. The bar returns itself to the
 * pool once its owner is destroyed.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    Transform _owner;//血条是属于谁的。
    Transform _transform;//缓存的Transform对象
    UIProgressBar _bar;//进度条，无纹理，基于color的更改
    Vector3 offset;

    float fullValue;//完全恢复时值的大小
    float curValue;

    Color co;
    float al; //透明值

    float lastResetValueTime;

    bool isVisible = false;
    public HealthBar() { }

    public void SetVisible(bool _isVisible)
    {
        isVisible = _isVisible;
        Hide(!isVisible);
    }

    public bool IsHide()
    {
        // Alpha doubles as the hidden state, so SetColor and Hide must keep it in step with co.
        if (al == 0.0)
        {
            return true;
        }
        return false;
    }

    public void Hide(bool _isHide)
    {
        if (_isHide == IsHide())
        {
            return;
        }
        if (_isHide)
        {
            al = 0;
        }
        else
        {
            _transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;
            al = 1;
        }
        // While SetVisible(false) is in force, showing still leaves alpha at 0.
        if (!isVisible)
        {
            al = 0;
        }
        co.a = al;
        _bar.SetColor(co);
    }

    public void ResetValue(float _value)
    {
        // Only a decrease restarts the three-second display timer; gains update the value
        // silently.
        if (_value < curValue)
            //生命值减少的时候，显示。
        {
            lastResetValueTime = Time.time;
            Hide(false);
        }
        curValue = _value;
        if (_value > 0)
        {
            // E.g. 30 of a full 120 gives 0.25; zero or negative health shows an empty bar.
            _bar.Value = _value / fullValue;
        }
        else
        {
            _bar.Value = 0;
        }
    }

    public void SetFullValue(float _fullValue)
    {
        fullValue = _fullValue;
    }


    public void SetColor(Color _co)
    {
        _co.a = al;
        co = _co;
        _bar.SetColor(co);
    }

    public void Init(Transform _ownerTrans, float _fullValue, Vector3 _offset)
    {
        _owner = _ownerTrans;
        offset = _offset;
        fullValue = _fullValue;
        curValue = fullValue;
        al = 1;
        _bar.Value = 1;

        transform.parent = DisplayAttributeManager.Instance.UICameraTrans;
        gameObject.layer = LayerManager.GUI_Layer;

        SetVisible(true);
    }

    void Awake()
    {
        _transform = transform;
        _bar = GetComponent<UIProgressBar>();
        _bar.SetSize(64, 8);
    }

    void Update()
    {
        if (_owner == null)
        {
            ObjectPoolManager.destroyPooled(gameObject);
            return;
        }

        if (Time.time - lastResetValueTime > 3.0f)//3秒之后，隐藏血条
        {
            Hide(true);
        }

        if (IsHide())
        {
            return;
        }

        // Position is refreshed only on even frames.
        if (Time.frameCount % 2 == 0)
        {
            _transform.localPosition = DisplayAttributeManager.Instance.MapWorldPointToUI(_owner.position) + offset;
        }
    }
}
