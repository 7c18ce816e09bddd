/*
 * Bundles the four callbacks for one HTTP request with the realtime it was created at, and answers
 * whether the request is older than 5, 8 or 60 seconds. The callbacks are only stored and exposed;
 * invoking them is left to the caller.
 */
using System;
using UnityEngine;

public class WWWRequest	{
	private Action<object> jsonSuccessAction;
	private Action<object> jsonErrorAction;
	private Action<string> httpErrorAction;
	private Action httpTimeoutAction;

	private float requestTime;

	public WWWRequest(Action<object> jsonSuccess , Action<object> jsonError , Action<string> httpError , Action httpTimeout)	{
		this.jsonSuccessAction = jsonSuccess;
		this.jsonErrorAction = jsonError;
		this.httpErrorAction = httpError;
		this.httpTimeoutAction = httpTimeout;

		this.requestTime = Time.realtimeSinceStartup;
	}

	public Action<object> JsonSuccessAction{
		get{
			return this.jsonSuccessAction;
		}
	}

	public Action<object> JsonErrorAction{
		get{
			return this.jsonErrorAction;
		}
	}

	public Action<string> HttpErrorAction{
		get{
			return this.httpErrorAction;
		}
	}

	public Action HttpTimeoutAction{
		get{
			return this.httpTimeoutAction;
		}
	}

	/// <summary>
	/// Elapsed real time since construction, unaffected by time scale: a request created at 100.0
	/// reports error at 105.1 but timeout only after 108.
	/// </summary>
	public bool ifRequestTimeout()	{
		return Time.realtimeSinceStartup - this.requestTime > 8;
	}

	public bool ifRequestError()	{
		return Time.realtimeSinceStartup - this.requestTime > 5;
	}

	public bool ifRequestDead()	{
		return Time.realtimeSinceStartup - this.requestTime > 60;
	}

}
