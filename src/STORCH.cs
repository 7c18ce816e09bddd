/*
 * Adds nothing to Watcher; it scouts in the same way.
 */
using UnityEngine;

public class STORCH : Watcher
{
}
