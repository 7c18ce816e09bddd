// Stand-in for the Game Center plug-ins: Game Center is not available here, so every call does nothing.
namespace GameCenter {
}

public class GKSessionBinding {
	public static bool isGameCenterAvailable() { return false; }

	public static void Disconnect() { }

	public static void SendMessageToAllPeersReliably(string gameObjectName, string methodName, string param) { }
}

public class GameCenterMultiplayerBinding {
	public static void cancelProgrammaticMatchRequest() { }

	// No match, so nothing is sent.
	public static bool sendMessageToAllPeers(string gameObjectName, string methodName, string param, bool reliably) { return false; }
}

public class GameCenterPlayer {
	public string playerId;
}

public class GameCenterAchievement {
}
