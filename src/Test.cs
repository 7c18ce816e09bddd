/*
 * Starts the request-token step of the Twitter sign-in when the scene starts. When a token comes
 * back, it prints the token and opens the authorization page for it.
 */
using UnityEngine;
using Twitter;

public class Test : MonoBehaviour 
{
    private const string CONSUMER_KEY = "YOUR_CONSUMER_KEY";
    private const string CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";

    AccessTokenResponse m_AccessTokenResponse;
    string username = "tester@example.com";
	string password = "YOUR_PASSWORD";

    // Use this for initialization
    void Start () 
    {
		StartCoroutine(API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET, username, password, this.OnRequestTokenCallback));
	}

	private void OnRequestTokenCallback(bool success, RequestTokenResponse response)
	{
		if (success)
		{
			string response_str = "OnRequestTokenCallback - succeeded";
			response_str += "\n    Token : " + response.Token;
			
			print(response_str);

			// The authorization page is opened only after a successful response, because it needs
			// the returned token.
			API.OpenAuthorizationPage(response.Token);
		}
		else
		{
			print("OnRequestTokenCallback - failed.");
		}
	}
}
