// Stand-in for the AppsFlyer SDK for Unity (global AppsFlyer): its settings and the in-app events. The settings the
// game makes are kept in AppsFlyer's properties, and each event it tracks in AppsFlyer.Events, in order.
using System.Collections.Generic;

public static class AppsFlyer
{
	/// <summary>An in-app event that the game tracked, with the customer user id it was tracked for.</summary>
	public class RichEvent
	{
		public string Name;
		public Dictionary<string, string> Values;
		public string CustomerUserID;
	}

	/// <summary>The events, in the order they were tracked.</summary>
	public static readonly List<RichEvent> Events = new List<RichEvent>();

	public static string AppsFlyerKey { get; private set; }

	public static string AppID { get; private set; }

	public static string CustomerUserID { get; private set; }

	public static bool IsDebug { get; private set; }

	public static bool IsSandbox { get; private set; }

	public static void setAppsFlyerKey(string key)
	{
		AppsFlyerKey = key;
	}

	public static void setAppID(string appleAppId)
	{
		AppID = appleAppId;
	}

	public static void setCustomerUserID(string customerUserID)
	{
		CustomerUserID = customerUserID;
	}

	public static void setIsDebug(bool isDebug)
	{
		IsDebug = isDebug;
	}

	public static void setIsSandbox(bool isSandbox)
	{
		IsSandbox = isSandbox;
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		RichEvent richEvent = new RichEvent();
		richEvent.Name = eventName;
		richEvent.Values = new Dictionary<string, string>(eventValues);
		richEvent.CustomerUserID = CustomerUserID;
		Events.Add(richEvent);
	}
}
