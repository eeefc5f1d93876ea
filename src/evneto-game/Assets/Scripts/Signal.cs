using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The game's signals: listeners register for a SigType and are called, in the order they registered, each time that
/// signal is sent.  Every listener of the signal is called: with the arguments sent, or, where it takes other arguments
/// than those sent, with each sent argument its parameter can take and the default value for the others.
/// </summary>
public static class Signal
{
	private static object mLock = new object();
	private static Dictionary<SigType, List<Delegate>> mListeners = new Dictionary<SigType, List<Delegate>>();

	/// <summary>
	/// Starts the signals with no listeners.
	/// </summary>
	public static void Initialize()
	{
		lock (mLock)
		{
			mListeners.Clear();
		}
	}

	#region Listeners
	/// <summary>
	/// Adds a listener to a signal.
	/// </summary>
	/// <param name="type">The signal.</param>
	/// <param name="handler">The listener.</param>
	/// <param name="unique">If true, the listener is not added again when it already listens to the signal.</param>
	public static void AddListener(SigType type, Callback handler, bool unique = false)
	{
		Add(type, handler, unique);
	}

	public static void AddListener<T>(SigType type, Action<T> handler, bool unique = false)
	{
		Add(type, handler, unique);
	}

	public static void AddListener<T1, T2>(SigType type, Action<T1, T2> handler, bool unique = false)
	{
		Add(type, handler, unique);
	}

	/// <summary>
	/// Removes a listener from a signal.
	/// </summary>
	public static void RemoveListener(SigType type, Callback handler)
	{
		Remove(type, handler);
	}

	public static void RemoveListener<T>(SigType type, Action<T> handler)
	{
		Remove(type, handler);
	}

	public static void RemoveListener<T1, T2>(SigType type, Action<T1, T2> handler)
	{
		Remove(type, handler);
	}
	#endregion

	#region Send
	/// <summary>
	/// Sends a signal with no arguments.
	/// </summary>
	public static void Send(SigType type)
	{
		List<Delegate> listeners = GetListeners(type);
		for (int i = 0; i < listeners.Count; ++i)
		{
			Callback callback = listeners[i] as Callback;
			if (callback != null)
			{
				callback();
			}
			else
			{
				Invoke(listeners[i]);
			}
		}
	}

	/// <summary>
	/// Sends a signal with an argument.
	/// </summary>
	public static void Send<T>(SigType type, T arg)
	{
		List<Delegate> listeners = GetListeners(type);
		for (int i = 0; i < listeners.Count; ++i)
		{
			Action<T> callback = listeners[i] as Action<T>;
			if (callback != null)
			{
				callback(arg);
			}
			else
			{
				Invoke(listeners[i], arg);
			}
		}
	}

	/// <summary>
	/// Sends a signal with two arguments.
	/// </summary>
	public static void Send<T1, T2>(SigType type, T1 arg1, T2 arg2)
	{
		List<Delegate> listeners = GetListeners(type);
		for (int i = 0; i < listeners.Count; ++i)
		{
			Action<T1, T2> callback = listeners[i] as Action<T1, T2>;
			if (callback != null)
			{
				callback(arg1, arg2);
			}
			else
			{
				Invoke(listeners[i], arg1, arg2);
			}
		}
	}
	#endregion

	#region Private
	private static void Add(SigType type, Delegate handler, bool unique)
	{
		lock (mLock)
		{
			List<Delegate> listeners;
			if (!mListeners.TryGetValue(type, out listeners))
			{
				listeners = new List<Delegate>();
				mListeners.Add(type, listeners);
			}

			if (unique && listeners.Contains(handler))
			{
				return;
			}
			listeners.Add(handler);
		}
	}

	private static void Remove(SigType type, Delegate handler)
	{
		lock (mLock)
		{
			List<Delegate> listeners;
			if (mListeners.TryGetValue(type, out listeners))
			{
				listeners.Remove(handler);
			}
		}
	}

	/// <summary>
	/// Calls a listener that takes other arguments than those sent: each parameter gets the sent argument at its place
	/// if it can take it, and its default value otherwise.
	/// </summary>
	private static void Invoke(Delegate listener, params object[] args)
	{
		ParameterInfo[] parameters = listener.GetType().GetMethod("Invoke").GetParameters();
		object[] values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; ++i)
		{
			Type type = parameters[i].ParameterType;
			if (i < args.Length && (args[i] == null ? !type.IsValueType : type.IsInstanceOfType(args[i])))
			{
				values[i] = args[i];
			}
			else
			{
				values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
			}
		}
		listener.DynamicInvoke(values);
	}

	/// <summary>
	/// A copy of the listeners of a signal, so that listeners may add and remove listeners while it is sent.
	/// </summary>
	private static List<Delegate> GetListeners(SigType type)
	{
		lock (mLock)
		{
			List<Delegate> listeners;
			if (mListeners.TryGetValue(type, out listeners))
			{
				return new List<Delegate>(listeners);
			}
			return new List<Delegate>();
		}
	}
	#endregion
}
