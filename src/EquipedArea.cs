/*
 * Shows equipped units as a centered row built from nine pooled EquipedItem slots. Init must run
 * first: it clones sourceItem nine times and subscribes to Messenger events. "PrepareEquipedUnit"
 * puts an idle slot into activeItemArr, which is kept sorted by BasicAttrManager's unit index.
 * "PrepareCancelEquipedUnit" removes the slot at the given index and shifts later slots down, and
 * "ReadPROFILESData" clears every slot at once. After each insert or removal, ResetPosition tweens
 * the active slots to evenly spaced x positions centered on zero.
 */
using UnityEngine;

public class EquipedArea : MonoBehaviour
{
    public GameObject sourceItem;
    EquipedItem[] itemArr;
    EquipedItem[] activeItemArr;
    int activeItemCnt;
    
    public void Init()
    {       
        Messenger.AddListener("ReadPROFILESData", ClearEquiped);
        Messenger<string>.AddListener("PrepareEquipedUnit", EquipedHandle);
        Messenger<string, int>.AddListener("PrepareCancelEquipedUnit", CancelEquipHandle);
        // The template is active while cloning, so each clone's Awake runs (binding its buttons
        // and its cancel listener) before its Init hides it. The template itself is turned off
        // again afterwards.
        sourceItem.gameObject.SetActive(true);        
        itemArr = new EquipedItem[9];
        for (int i = 0; i < itemArr.Length; i++)
        {
            GameObject obj = GameObject.Instantiate(sourceItem) as GameObject;
            obj.transform.parent = transform;
            obj.transform.localPosition = Vector3.zero;
            itemArr[i] = obj.GetComponent<EquipedItem>();
            itemArr[i].Init();
        }

        // Holds the active slots in display order. Only the first activeItemCnt entries are
        // meaningful, and entries past that may still hold old references.
        activeItemArr = new EquipedItem[9];
        activeItemCnt = 0;
        sourceItem.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("ReadPROFILESData", ClearEquiped);
        Messenger<string>.RemoveListener("PrepareEquipedUnit", EquipedHandle);
        Messenger<string, int>.RemoveListener("PrepareCancelEquipedUnit", CancelEquipHandle);
    }

    /// <summary>
    /// Returns the first slot whose IsActive is false, or null when all nine are in use.
    /// </summary>
    EquipedItem GetIdleItem()
    {
        EquipedItem result = null;
        foreach (var item in itemArr)
        {
            if (!item.IsActive)
            {
                result = item;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Hides active slots instantly with no tween and resets the count. The array entries are left
    /// in place and get overwritten by later inserts.
    /// </summary>
    public void ClearEquiped()
    {

        foreach (var item in itemArr)
        {
            if (item.IsActive)
            {
                item.FastResponseCancel();
            }
        }
        activeItemCnt = 0;
    }

    void EquipedHandle(string _unitCode)
    {
        // The insert position is the first active slot whose unit index is strictly greater. For
        // example, with active indices [2,5,9] and a new index 6, curIndex goes 1, then 2, then
        // stops at 2. A unit with an equal index therefore goes after the existing ones.
        int cardIndex = BasicAttrManager.instance.GetUnitIndex(_unitCode);
        int curIndex = 0;
        for (int i = 0; i < activeItemCnt; i++)
        {
            var code = activeItemArr[i].UnitCode;
            int curCardId = BasicAttrManager.instance.GetUnitIndex(code);
            if (curCardId > cardIndex)
            {
                curIndex = i;
                break;
            }
            ++curIndex;
        }

        EquipedItem inItem = GetIdleItem();

        // Shifts slots right from the end down to curIndex and renumbers each one, so its later
        // cancel message carries its new position.
        for (int i = activeItemCnt; i > curIndex; i--)
        {
            activeItemArr[i] = activeItemArr[i - 1];
            activeItemArr[i].SetIndex(i);
        }
        activeItemArr[curIndex] = inItem;
        inItem.SetIndex(curIndex);
        inItem.BindingUnit(_unitCode, curIndex);
        activeItemCnt++;
        ResetPosition(inItem, true);
    }

    void CancelEquipHandle(string _unitCode, int _index)
    {
        // Only does the array bookkeeping here. The cancelled slot runs its own shrink from the
        // same message, and because it is no longer in the active range, ResetPosition only moves
        // the slots that remain.
        var cancelItem = activeItemArr[_index];
        for (int i = _index; i < activeItemCnt - 1; i++)
        {            
            activeItemArr[i] = activeItemArr[i+1];
            activeItemArr[i].SetIndex(i);
        }
        activeItemCnt--;
        ResetPosition(cancelItem, false);
    }

    void ResetPosition(EquipedItem _inItem, bool _isIn)
    {
        // Slots are 81 units apart. With 4 active, the start x is -2*81+40.5 = -121.5, giving
        // -121.5, -40.5, 40.5, 121.5. With 3 active, modTimes is 1, giving -81, 0, 81.
        var gap = 81;
        Vector3 initPoint = Vector3.zero;
        if (activeItemCnt % 2 == 0)
        {
            initPoint.x = -activeItemCnt / 2 * gap + gap * 0.5f;
        }
        else
        {
            int modTimes = (int)(activeItemCnt * 0.5f);
            initPoint.x = -modTimes * gap;
        }

        for (int i = 0; i < activeItemCnt; i++)
        {
            // The newly inserted slot jumps to its place and scales up from zero, while the other
            // slots slide. Each tween is named per instance and stopped first, so a new tween
            // replaces a running one instead of competing with it.
            if (_isIn && activeItemArr[i] == _inItem)
            {
                 iTween.StopByName(activeItemArr[i].gameObject, activeItemArr[i].GetInstanceID() + "Scale");
                _inItem.transform.localPosition = initPoint;
                _inItem.transform.localScale = Vector3.zero;
                iTween.ScaleTo(_inItem.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "name", activeItemArr[i].GetInstanceID()+"Scale"));
            }
            else
            {
                iTween.StopByName(activeItemArr[i].gameObject, activeItemArr[i].GetInstanceID() + "Move");
                iTween.MoveTo(activeItemArr[i].gameObject, iTween.Hash("position", initPoint, "islocal", true, "time", 0.5f, "name", activeItemArr[i].GetInstanceID() + "Move"));
            }
            initPoint.x += gap;
        }
    }
}
