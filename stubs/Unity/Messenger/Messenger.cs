// Stand-in for the broadcast Messenger plugin: listeners kept by message name and argument types.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps listeners in one shared table keyed by message name and delegate type, so the same name
/// with different argument types holds separate listener lists. Each Messenger class adds, removes
/// and invokes through that table, dropping a key once its last listener is removed. A broadcast
/// with no matching listener throws BroadcastException unless DONT_REQUIRE_LISTENER is passed.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public enum MessengerMode
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER,
}

/// <summary>
/// Thrown by a broadcast that requires a listener when nobody listens to that name with those
/// argument types.
/// </summary>
public class BroadcastException : Exception
{
	public BroadcastException(string message) : base(message)
	{
	}
}

static internal class MessengerTable
{
	static readonly Dictionary<(string, Type), Delegate> listeners = new Dictionary<(string, Type), Delegate>();

	public static void Add(string eventType, Delegate handler)
	{
		var key = (eventType, handler.GetType());
		listeners.TryGetValue(key, out Delegate current);
		listeners[key] = Delegate.Combine(current, handler);
	}

	public static void Remove(string eventType, Delegate handler)
	{
		var key = (eventType, handler.GetType());
		if (!listeners.TryGetValue(key, out Delegate current))
			return;
		Delegate rest = Delegate.Remove(current, handler);
		if (rest == null)
			listeners.Remove(key);
		else
			listeners[key] = rest;
	}

	public static T Get<T>(string eventType, MessengerMode mode) where T : Delegate
	{
		if (listeners.TryGetValue((eventType, typeof(T)), out Delegate current))
			return (T)current;
		if (mode == MessengerMode.REQUIRE_LISTENER)
			throw new BroadcastException("Broadcasting \"" + eventType + "\" (" + typeof(T).Name + ") but nobody listens to it.");
		return null;
	}
}

public static class Messenger
{
	public static void AddListener(string eventType, Callback handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Callback handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType) { Broadcast(eventType, MessengerMode.REQUIRE_LISTENER); }

	public static void Broadcast(string eventType, MessengerMode mode)
	{
		MessengerTable.Get<Callback>(eventType, mode)?.Invoke();
	}
}

public static class Messenger<T>
{
	public static void AddListener(string eventType, Callback<T> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Callback<T> handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType, T arg1) { Broadcast(eventType, arg1, MessengerMode.REQUIRE_LISTENER); }

	public static void Broadcast(string eventType, T arg1, MessengerMode mode)
	{
		MessengerTable.Get<Callback<T>>(eventType, mode)?.Invoke(arg1);
	}
}

public static class Messenger<T, U>
{
	public static void AddListener(string eventType, Callback<T, U> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Callback<T, U> handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType, T arg1, U arg2) { Broadcast(eventType, arg1, arg2, MessengerMode.REQUIRE_LISTENER); }

	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
	{
		MessengerTable.Get<Callback<T, U>>(eventType, mode)?.Invoke(arg1, arg2);
	}
}

public static class Messenger<T, U, V>
{
	public static void AddListener(string eventType, Callback<T, U, V> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Callback<T, U, V> handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3) { Broadcast(eventType, arg1, arg2, arg3, MessengerMode.REQUIRE_LISTENER); }

	public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
	{
		MessengerTable.Get<Callback<T, U, V>>(eventType, mode)?.Invoke(arg1, arg2, arg3);
	}
}
