/*
 * Slows each BasicUnit by 0.5 on entry and speeds it up by 0.5 on exit. The HashSet makes a
 * repeated enter or exit of the same unit take effect only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestBasicUnitLogic : MonoBehaviour {

    public BasicUnit[] targetUnits;


    private HashSet<BasicUnit> exsitUnit = new HashSet<BasicUnit>();

    void UnitEnter(BasicUnit _unit) {
        if (exsitUnit.Add(_unit)) {
            _unit.SpeedDown(0.5f);
        }

    }

    void UnitExit(BasicUnit _unit) {
        if (exsitUnit.Remove(_unit)) {
            _unit.SpeedUp(0.5f);
        }
    }
}
