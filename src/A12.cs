using UnityEngine;

/// <summary>
/// Behaves exactly like Watcher.
/// </summary>
public class A12 : Watcher
{

}
