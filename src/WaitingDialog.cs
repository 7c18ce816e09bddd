/*
 * Adds no members, so it behaves exactly like MessageDialog under a separate type.
 */
using UnityEngine;

public class WaitingDialog : MessageDialog
{

}
