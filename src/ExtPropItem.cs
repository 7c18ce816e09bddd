/*
 * Declares ExtPropManager and the ExtPropItem component, both with no members.
 */
using UnityEngine;

public class ExtPropManager
{
}

//通过道具道具界面的Item
public class ExtPropItem : MonoBehaviour
{
}
