/*
 * Runs the AI for normal, resource-limit and time-limit missions by adding the normal wave and
 * action controllers, and removes itself in any other mission type.
 */
using UnityEngine;

public class AI_Normal : MonoBehaviour {

    void Awake()
    {
        MissionType type = MissionManager.Instance.CurMissionType;
        bool flag = type == MissionType.Normal || type == MissionType.ResourceLimit || type == MissionType.TimeLimit;

        if (!flag)
        {
            Destroy(this);
            return;
        }
    }

	// Use this for initialization
	void Start () 
    {
        gameObject.AddComponent<WaveControl_Normal>();
        gameObject.AddComponent<ActionControl_Normal>();
	}
}
