/*
 * Holds a multicast delegate and invokes it on SparkEvent only when a handler is attached.
 */
using UnityEngine;

public class B1 {
    public delegate void B_Event();

    public B_Event b_event;

    public void SparkEvent() {
        if (b_event != null) {
            b_event();
        }
    }
}
