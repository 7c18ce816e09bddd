/// <summary>
/// Tells battle scenes from the others. Every scene that LoadingUtil loads is a battle (mission
/// scenes named by MissionManager.MissionMappingLevel, the tutorial, the online level) except the
/// loading, main menu and welcome scenes.
/// </summary>
public static class SceneManager
{
	public static bool IsInBattleScene(string _sceneName)
	{
		if (string.IsNullOrEmpty(_sceneName))
		{
			return false;
		}

		switch (_sceneName)
		{
		case LoadingUtil.LOADING_SCENE:
		case LoadingUtil.MAIN_MENU_SCENE:
		case LoadingUtil.WELCOME_SCENE:
			return false;
		default:
			return true;
		}
	}
}
