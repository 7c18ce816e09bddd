/*
 * Sealed class holding two private integers, s and y, with no behaviour.
 */
using UnityEngine;

public sealed class MySealedClass {
    private int s;
    private int y;
}
