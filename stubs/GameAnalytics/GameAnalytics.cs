// Stand-in for the GameAnalytics SDK for Unity (GameAnalyticsSDK): the design, progression, business and resource
// events. Each event the game sends is kept in GameAnalytics.Events, in order, and logged (Debug.Log).
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Sink
	}

	public static class GameAnalytics
	{
		/// <summary>An event that the game sent: its category, its id (the parts joined with ':') and its number.</summary>
		public class Event
		{
			public string Category;
			public string Id;
			public float? Value;

			public override string ToString()
			{
				return Category + " " + Id + (Value.HasValue ? " " + Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
			}
		}

		/// <summary>The events, in the order they were sent.</summary>
		public static readonly List<Event> Events = new List<Event>();

		public static void NewDesignEvent(string eventName)
		{
			Add("design", eventName, null);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Add("design", eventName, eventValue);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Add("progression", progressionStatus + ":" + progression01 + ":" + progression02 + ":" + progression03, score);
		}

		/// <summary>A purchase with real money; amount is in cents of the currency.</summary>
		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Add("business", currency + ":" + itemType + ":" + itemId + ":" + cartType, amount);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Add("resource", flowType + ":" + currency + ":" + itemType + ":" + itemId, amount);
		}

		private static void Add(string category, string id, float? value)
		{
			Event gaEvent = new Event();
			gaEvent.Category = category;
			gaEvent.Id = id;
			gaEvent.Value = value;
			Events.Add(gaEvent);
			UnityEngine.Debug.Log("[GameAnalytics] " + gaEvent);
		}
	}
}
