/*
 * Runs the endless-mode AI, and removes itself in any other mission type.
 */
using UnityEngine;

/// <summary>
/// 无尽模式AI
/// </summary>
public class AI_Endless : MonoBehaviour {

    // 游戏进程, 目前起名为波
    public static int WAVEINDEX = 1;//当前波
    /// <summary>
    /// Static, so the current wave and best wave can be read by other components without a
    /// reference to this one.
    /// </summary>
    public static int MAX_WAVEINDEX = 1;//记录历史最高波
    public const int TOTAL_WAVE = 60;//总波数

    void Awake()
    {
        if (MissionManager.Instance.CurMissionType != MissionType.Endless)
        {
            Destroy(this);
            return;
        }
    }

	// Use this for initialization
	void Start () 
    {
        // 调整波的信息
        WAVEINDEX = 1;

        // 记录历史最高波
        MissionRecord record = MissionManager.Instance.GetMissionRecord("endless");
        // The best wave comes from the "endless" mission record, so a new record can be compared
        // against it.
        MAX_WAVEINDEX = record.GetSubmissionRecordValue(SubtaskType.AchieveWave);
        // 添加波次控制器和行动控制器
        gameObject.AddComponent<WaveControl_Endless>();
        // The endless AI shares the normal action controller and has its own wave controller.
        gameObject.AddComponent<ActionControl_Normal>();
	}
}
