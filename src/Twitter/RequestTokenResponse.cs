/*
 * Holds the token and token secret returned by a request-token call.
 */
using UnityEngine;

namespace Twitter
{
	public class RequestTokenResponse
	{
		#region Properties
		public string Token
		{
			get;
			set;
		}
		public string TokenSecret
		{
			get;
			set;
		}
		#endregion
	}
}
