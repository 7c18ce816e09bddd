// Stand-in for the Twitter OAuth helper beside the game's Twitter classes: no network, so every request fails.
using System.Collections;

namespace Twitter {
	public class AccessTokenResponse {
	}

	public class API {
		// Reports failure through the callback when the coroutine runs.
		public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, string userName, string password, RequestTokenCallback callback) {
			callback?.Invoke(false, null);
			yield break;
		}

		public static void OpenAuthorizationPage(string requestToken) { }
	}
}
