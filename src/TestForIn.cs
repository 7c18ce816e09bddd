/*
 * Explicitly implements Interface1.Started by forwarding add and remove to a private event of the
 * same name.
 */
using UnityEngine;

public class TestForIn : Interface1
{
    event TestEventHandler Interface1.Started {
        add {
            Started += value;
        }
        remove {
            Started -= value;
        }
    }

    private event TestEventHandler Started;


}
