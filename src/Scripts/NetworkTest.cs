using System;
using UnityEngine;

/// <summary>
/// Tests whether the network can be reached before the game talks to its servers.
/// </summary>
public static class NetworkTest
{
	/// <summary>
	/// Whether the network can be reached.  Runs onConnected if it can, onFailed if it cannot.
	/// </summary>
	/// <param name="onConnected">Run when the network can be reached (may be null).</param>
	/// <param name="onFailed">Run when the network cannot be reached (may be null).</param>
	/// <returns>true if the network can be reached.</returns>
	public static bool ConnectionTest(Action onConnected = null, Action onFailed = null)
	{
		bool connected = Application.internetReachability != NetworkReachability.NotReachable;
		if (connected)
		{
			if (onConnected != null)
			{
				onConnected();
			}
		}
		else if (onFailed != null)
		{
			onFailed();
		}
		return connected;
	}
}
