/*
 * Debug component with keyboard hooks for battle pause messages, ending a game, loading a scene,
 * dumping game state, animation, achievements, profile data and time scaling. Update calls only
 * Test_SpeedUp. Each other Test_ method polls a key with Input.GetKeyDown and then calls a game
 * singleton or broadcasts through Messenger. Several of these hooks share KeyCode.P.
 */
using UnityEngine;

public class KeyEventTester : MonoBehaviour
{
    public SmoothMoves.BoneAnimation anim;
    public RifleManAnimController animCon;
    public string animName;
    public BasicUnit unit;
	public int  testValue = 10;
	public float timeScale = 2.0f;
	private float preTimeScale;
    // Use this for initialization
    void Start ()
    {
    }
	
	void SynPoint()
	{
		OnlinePathPointCollector.Inst.SynUnitPathPoint();
	}
	
    // Update is called once per frame
    void Update ()
    {
		Test_SpeedUp();
    }
	
	void Test_BattlePausePanel()
	{
		if(Input.GetKeyDown(KeyCode.Alpha0))
		{
			// Key 0 sends true and key 1 sends false under the same message name, so one listener
			// handles both pause and resume.
			Messenger<bool>.Broadcast("RemoteFightingPaused", true);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			Messenger<bool>.Broadcast("RemoteFightingPaused", false);
		}
	}
	
	void Test_GameEnd()
	{
        if (Input.GetKeyDown(KeyCode.P))
        {
           	string btnText = "OPPONENT DISCONNECTED!";
			//AI Planish action
			GameUIMgr.Instance.PopMessageDialog(0.5f, 
												LanguageManager.Inst.GetText(btnText), 40, HelpIconType.None);
			// The fight is ended first, and FinishGameDelay then reports a Planish result after 5
			// seconds.
			FightingManager.Inst.EndFight();
			FightingManager.Inst.FinishGameDelay(FightResult.Planish, 5.0f);
        }
	}
	
	void Test_SwitchScene()
	{
		if(Input.GetKeyDown(KeyCode.S))
		{
			LoadingUtil._inst.LoadScene("Main_New");
		}
	}
	
	
	void Test_ShowGameState()
	{
		if(Input.GetKeyDown(KeyCode.G))
		{
			Debug.LogError(GlobalStateKeeper.Instance.StateToString());	
		}	
	}
	
	
	void Test_ResetGameGameTime()
	{
		if(Input.GetKeyDown(KeyCode.P))
		{
			Debug.LogError("Test_ResetGameGameTime >>>>>>> " + testValue);
			OppositeCommander2D.Instance.ResetGameTime(testValue);	
		}
	}
	
	void Test_PlayAnim()
	{
		if(Input.GetKeyDown(KeyCode.T))
		{
			Debug.LogWarning("Test_PlayAnim" + Time.time);
			unit.PlayModelAnim(true);
		}
	}
	
	void Test_GainAchievement()
	{
		if(Input.GetKeyDown(KeyCode.P))
		{
			string key = "tech";
			OutUIMgr.Instance.GotoGainAchievementPanel(key);
		}
	}
	
	void Test_SpeedUp()
	{
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			// The time scale in effect when 5 goes down is saved and restored on release. With
			// timeScale 2 the game runs at double speed only while 5 is held.
			preTimeScale = Time.timeScale;
			Time.timeScale = timeScale;
		}
		if (Input.GetKeyUp(KeyCode.Alpha5))
		{
			Time.timeScale = preTimeScale;
		}	
	}
	
	void Test_ReadPROFILESData()
	{
		if(Input.GetKeyDown(KeyCode.Alpha6))
		{
			PrepareBatttleManager.Instance.ReadPROFILESData();	
		}	
	}
}
