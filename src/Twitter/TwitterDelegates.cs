/*
 * Groups the Twitter callback types. Each one reports success, and the token callbacks also pass
 * the response.
 */
namespace Twitter
{
    public delegate void PostTweetCallback(bool success);
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
}
