/*
 * Shows or hides the "chan" bone. After Start and after each TriggerMine it follows whether
 * sweepMine is at least 1. PlayModelAnim instead follows the SWEEPMINE tech level of the unit
 * code.
 */
using UnityEngine;

public class PanzerIV : SimpleTank
{
    protected override string GetGunTransName()
    {
        return "gun01";
    }

    protected override void Start()
    {
        base.Start();
        // Runs only when Start left the component enabled.
        if (enabled) RefreshShovel();
    }

    public override int TriggerMine()
    {
        int cost = base.TriggerMine();
        RefreshShovel();
        return cost;
    }

    void RefreshShovel()
    {
        bool isHide = sweepMine < 1;
        _anim.HideBone("chan", isHide);
    }

    public override void PlayModelAnim(bool isPlay)
    {
        base.PlayModelAnim(isPlay);
        TechRecord _techRecord = TechnologyManager.Instance.GetTechRecord(unitCode);
        if (_techRecord.GetTechLevel(TechnologyType.SWEEPMINE) > 0)
        {
            _anim.HideBone("chan", false);
        }
        else
        {
            _anim.HideBone("chan", true);
        }
    }
}
