/*
 * Overrides OnTestEvent to log A1's message first, then its own.
 */
using UnityEngine;

public class A2 : A1 {
    public override void OnTestEvent() {
        base.OnTestEvent();
        Debug.Log("A2 Event ");
    }
}
