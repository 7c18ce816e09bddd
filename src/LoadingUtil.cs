/*
 * Holds scene names and the static target scene, and moves between scenes. LoadScene fades the
 * music, pauses Photon's message queue and after one second opens the Loading scene, whose Loading
 * component then loads toLoadScene additively. It also resumes the queue after every level load.
 * On Android it starts a Google Play Games sign-in when not connected, not signed in and not
 * headed for a battle scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 负责片头动画Summer流程
/// </summary>
public class LoadingUtil : MonoBehaviour {

	public const string LOADING_SCENE = "Loading";		//片头相机场景
	public const string MAIN_MENU_SCENE = "Main_New";		//主菜单场景
	public const string TUTORIAL_SCENE = "Tutorial";	//教学场景
	public const string CONTROL_SCENE = "0_Control_Level";		//教学场景
	public const string WELCOME_SCENE = "Welcome";			//欢迎界面场景
	public const string ONLINE_SCENE = "NetLevel01";	//在线战斗

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the latest instance to wake.
	/// </summary>
	public static LoadingUtil _inst;

	public LayerMask mask;

	private float pauseTime;


	
	/// <summary>
	/// Read by Loading and by the sign-in checks below; LoadLevel and LoadScene both set it.
	/// </summary>
	public static string toLoadScene = string.Empty;

	void Awake ()
	{
		_inst = this;
	}

	void OnDestroy ()
	{
		_inst = null;
	}

	public void LoadScene (string  _toLoadScene)
	{
		Messenger.Broadcast ("FadeOutMusic");
		toLoadScene = _toLoadScene ;
		// Resumed in OnLevelWasLoaded.
		PhotonNetwork.isMessageQueueRunning = false;
		StartCoroutine (LoadLevelDelay ());
	}
	
	IEnumerator LoadLevelDelay()
	{
		yield return new WaitForSeconds (1f);
		Application.LoadLevel (LOADING_SCENE);
	}

	public static void LoadLevel (string _toLoadScene)
	{
		toLoadScene = _toLoadScene;
		// Unlike LoadScene, this skips the Loading scene, the fade message and the one-second
		// delay, and does not pause the message queue.
		Application.LoadLevel (_toLoadScene);
	}
	
	void OnApplicationPause (bool pause)
	{
		if (!pause) {
			if (Application.platform == RuntimePlatform.Android) {
				// 如果连接的话则不弹check
				if (!GPGSController.inst._isConnected) {
					// 战斗关卡的话也不弹check
					var inBattle = SceneManager.IsInBattleScene(toLoadScene);
					if (!inBattle && !GPGManager._inst.IsSignedIn()) {
						GPGManager._inst.ConnectToGooglePlayGames();
					}
				}
			}
			//暂停时间超过10分钟时，进游戏时检查登录
			if (Time.realtimeSinceStartup - pauseTime > 600) {
				// Example: paused at 100 s of real time and resumed at 800 s gives 700, over 600,
				// so the login check runs if the main menu or loading scene is showing.
				if (Application.loadedLevelName == MAIN_MENU_SCENE || Application.loadedLevelName == LOADING_SCENE) {
					GameController.WWW.SyncData ("profile:CheckLogin", null, null, null, null, true);
				}
			}
		} else {
			// Recorded when the app pauses and compared on resume.
			pauseTime = Time.realtimeSinceStartup;
		}
	}

	void OnLevelWasLoaded (int level)
	{
		PhotonNetwork.isMessageQueueRunning = true;
		if (Application.platform == RuntimePlatform.Android) {
			// 如果连接的话则不弹check
			if (GPGSController.inst._isConnected) {
				return;
			}
			// 战斗关卡的话也不弹check
			var inBattle = SceneManager.IsInBattleScene(toLoadScene);
			if (!inBattle && !GPGManager._inst.IsSignedIn()) {
				GPGManager._inst.ConnectToGooglePlayGames();
			}
		}
	}
}
