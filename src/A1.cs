/*
 * Base class whose virtual OnTestEvent logs a single message for subclasses to extend.
 */
using UnityEngine;

public class A1 {
    public virtual void OnTestEvent() {
        Debug.Log("A1 Event");
    }
}
