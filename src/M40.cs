/*
 * Returns to idle facing the default direction. When the opposing unit list is empty, it first
 * plays "ready" in reverse, then cross-fades to "stand".
 */
using UnityEngine;

public class M40 : GunRotatableTank
{
    protected override string GetGunTransName()
    {
        return "paoguan";
    }

    public override void StartIdle()
    {
        PreEnterIdle();

        ResetDefaultMoveDir();
        // Side A counts list B; side B counts list A.
        int tarCnt = isA ? UnitManager2D.Instance.UnitListB.Count : UnitManager2D.Instance.UnitListA.Count;
        if (tarCnt == 0)
        {
            _anim["ready"].time = _anim["ready"].time < _anim["ready"].length ? _anim["ready"].time : _anim["ready"].length;
            _anim["ready"].speed = -1;
            _anim.Play("ready");
        }
        _anim.CrossFade("stand");
    }
}
