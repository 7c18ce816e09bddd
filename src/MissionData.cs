/*
 * ScriptableObject asset storing one mission's id, preId and MissionType values.
 */
using UnityEngine;

public class MissionData : ScriptableObject
{	
	public string id;
	public string preId;
	public MissionType missionType;
}
