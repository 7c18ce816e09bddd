/*
 * Plain holder pairing a MissionSubtask with its isCompleted and isNew flags.
 */
using UnityEngine;

public class MissionEndSubResult
{
	public MissionSubtask subtask;
	public bool isCompleted;
	public bool isNew;
}
