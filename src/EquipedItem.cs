/*
 * One pooled slot in the equipped row. BindingUnit marks it active and shows the unit's icon and
 * both buttons. Tapping either button asks PrepareBatttleManager to cancel by unit code and index.
 * The resulting "PrepareCancelEquipedUnit" message makes the matching slot disable its buttons,
 * hide its icon and shrink to zero scale. FastResponseCancel does the same reset at once, without
 * a tween. isActive is what EquipedArea checks to decide whether a slot can be reused.
 */
using UnityEngine;

public class EquipedItem : MonoBehaviour {
    public PackedSprite icon;
    public UIButton btn_close;
    public UIButton btn_cancel;
    string unitCode;
    int index;
    bool isActive;
    public bool IsActive
    {
        get { return isActive; }
    }
    public string UnitCode
    {
        get { return unitCode; }
    }

    void Awake()
    {
        // Both buttons route to the same handler, so close and cancel behave identically.
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_cancel, this, "OnTapCancel");
        EZGUIUtil.BindUIButtonScriptAndMethod(btn_close, this, "OnTapCancel");

        Messenger<string, int>.AddListener("PrepareCancelEquipedUnit", CancelEquipHandle);
    }

    void OnDestroy()
    {
        Messenger<string, int>.RemoveListener("PrepareCancelEquipedUnit", CancelEquipHandle);
    }

    public void Init()
    {
        ControlBtn(false);
        icon.Hide(true);
        isActive = false;
        gameObject.SetActive(false);
    }

    public void SetIndex(int _index)
    {
        index = _index;
        gameObject.name = index.ToString();
    }

    public void BindingUnit(string _unitCode, int _index)
    {
        isActive = true;
        gameObject.SetActive(true);
        unitCode = _unitCode;
        index = _index;
        ControlBtn(true);
        icon.Hide(false);
        // The frame index from GUIDataManager selects the unit's icon frame, played on animation
        // 0.
        int i = GUIDataManager.Inst.GetUnitIconFrameIndex(unitCode);
        icon.PlayAnim(0,i);
    }

    void OnTapCancel()
    {
        PrepareBatttleManager.Instance.CancelEquip(unitCode, index);
    }

    void CancelEquipHandle(string _unitCode, int _index)
    {
       
        // Both code and index must match, so when the same unit code occupies two slots, only the
        // slot at the cancelled position reacts.
        if (_unitCode == unitCode && _index == index)
        {
            // The slot's GameObject stays active after it shrinks. Clearing isActive is what frees
            // it for GetIdleItem.
            iTween.Stop(gameObject);
            ControlBtn(false);
            icon.Hide(true);
            isActive = false;
            iTween.StopByName(gameObject, GetInstanceID() + "Scale");
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "name", GetInstanceID() + "Scale"));
        }
    }

    public void FastResponseCancel()
    {
        iTween.Stop(gameObject);
        ControlBtn(false);
        icon.Hide(true);
        isActive = false;
        // Scale is set to zero directly, which is the end state the tweened cancel reaches after
        // 0.5 seconds.
        transform.localScale = Vector3.zero;
    }

    void ControlBtn(bool _enable)
    {
        btn_cancel.controlIsEnabled = _enable;
        btn_cancel.Hide(!_enable);
        btn_close.controlIsEnabled = _enable;
        btn_close.Hide(!_enable);
    }
}
