using System;
using System.Collections.Generic;

/// <summary>
/// Event bus keyed by event name. Listeners of one name must all take the same arguments, so a
/// name used with Messenger&lt;int&gt; cannot also be used with Messenger or Messenger&lt;string&gt;.
/// Listeners run in the order they were added. A listener that adds or removes listeners of the
/// same name while it runs changes the next broadcast, not the current one.
/// </summary>
static internal class MessengerInternal
{
	public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	// Broadcasts without a mode do not care whether anyone listens.
	public const MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

	public static void AddListener(string eventType, Delegate listener)
	{
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}",
				eventType, d.GetType().Name, listener.GetType().Name));
		}

		eventTable[eventType] = Delegate.Combine(d, listener);
	}

	/// <summary>
	/// Removing a listener that was never added, or from a name nobody listens to, does nothing:
	/// scripts remove their listeners in OnDestroy whether or not they got to add them.
	/// </summary>
	public static void RemoveListener(string eventType, Delegate listener)
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null)
		{
			return;
		}

		if (d.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}",
				eventType, d.GetType().Name, listener.GetType().Name));
		}

		d = Delegate.Remove(d, listener);
		if (d == null)
		{
			eventTable.Remove(eventType);
		}
		else
		{
			eventTable[eventType] = d;
		}
	}

	/// <summary>
	/// The listeners of the name, or null when there are none. A name whose listeners take other
	/// arguments than the broadcast is an error.
	/// </summary>
	public static T GetListeners<T>(string eventType, MessengerMode mode) where T : class
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null)
		{
			if (mode == MessengerMode.REQUIRE_LISTENER)
			{
				throw new BroadcastException(string.Format("Broadcasting message {0} but no listener found.", eventType));
			}

			return null;
		}

		T callback = d as T;
		if (callback == null)
		{
			throw new BroadcastException(string.Format("Broadcasting message {0} but listeners have a different signature than the broadcaster ({1}).",
				eventType, d.GetType().Name));
		}

		return callback;
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string msg) : base(msg)
		{
		}
	}

	public class ListenerException : Exception
	{
		public ListenerException(string msg) : base(msg)
		{
		}
	}
}

/// <summary>
/// Events without arguments.
/// </summary>
static public class Messenger
{
	static public void AddListener(string eventType, Callback handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	static public void RemoveListener(string eventType, Callback handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	static public void Broadcast(string eventType)
	{
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}

	static public void Broadcast(string eventType, MessengerMode mode)
	{
		Callback callback = MessengerInternal.GetListeners<Callback>(eventType, mode);
		if (callback != null)
		{
			callback();
		}
	}
}

/// <summary>
/// Events with one argument.
/// </summary>
static public class Messenger<T>
{
	static public void AddListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	static public void RemoveListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	static public void Broadcast(string eventType, T arg1)
	{
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}

	static public void Broadcast(string eventType, T arg1, MessengerMode mode)
	{
		Callback<T> callback = MessengerInternal.GetListeners<Callback<T>>(eventType, mode);
		if (callback != null)
		{
			callback(arg1);
		}
	}
}

/// <summary>
/// Events with two arguments.
/// </summary>
static public class Messenger<T, U>
{
	static public void AddListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	static public void RemoveListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	static public void Broadcast(string eventType, T arg1, U arg2)
	{
		Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
	}

	static public void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
	{
		Callback<T, U> callback = MessengerInternal.GetListeners<Callback<T, U>>(eventType, mode);
		if (callback != null)
		{
			callback(arg1, arg2);
		}
	}
}
