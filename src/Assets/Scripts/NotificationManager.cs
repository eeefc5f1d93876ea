/*
 * Schedules the game's local device notifications and supplies their text. NotificationManager is
 * a lazily created singleton. RescheduleNotifications cancels each id it uses, then schedules a
 * lives-full alert, nine spaced come-back reminders and at most one infinite-lives expiry warning.
 * Each target time is turned into a delay in seconds from now and handed to LocalNotification.
 * Message text comes from NotificationsData.GetRandomNotification, which picks a random entry from
 * the list for the requested type, and come-back times count from the moment SetUnpausedTime last
 * stored.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class NotificationManager
{
	static NotificationManager s_Instance = null;
	
	private DateTime mComeBackAlertTime;
	
	private bool mTokenReceived;
	
	private List<string> mMessageList = new List<string>();
	private List<DateTime> mMessageTimes = new List<DateTime>();
	
	/// <summary>
	/// Fixed colour passed with every notification sent by SetLocalNotificationInt.
	/// </summary>
	private Color32 mBgColor = new Color32(0xff,0x44,0x44,0xff);

	/// <summary>
	/// Created on first access; SetNotification only does anything after something has read this
	/// property.
	/// </summary>
	public static NotificationManager Instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = new NotificationManager();
			}
			
			return s_Instance;
		}
	}
	
	public void Initialize()
	{		
	}
	
	public void Update()
	{
	}
	
	public static void SetNotification(NotificationType i_type, int i_delay, string i_title, string i_message, bool i_largeIcon)
	{
		// Returns silently when the singleton has not been created yet, so such calls are dropped.
		if(s_Instance == null)
		{
			return;
		}
		
		s_Instance.SetLocalNotification(i_type, i_delay, i_title, i_message, i_largeIcon);
	}
	
	private void SetLocalNotification(NotificationType i_type, int i_delay, string i_title, string i_message, bool i_largeIcon)
	{
		// The enum value doubles as the notification id, so scheduling the same type again reuses
		// its id.
		SetLocalNotificationInt((int)i_type, i_delay, i_title, i_message, i_largeIcon);
	}
	
	private void SetLocalNotificationInt(int i_id, int i_delay, string i_title, string i_message, bool i_largeIcon)
	{	
		// Both branches differ only in the large icon resource name; null is passed when no large
		// icon is wanted.
		if(i_largeIcon)
		{
			LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor, false, false, true, "notify_icon_large", LocalNotification.NotificationExecuteMode.Inexact);
		}
		else
		{
			LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor, false, false, true, null, LocalNotification.NotificationExecuteMode.Inexact);
		}
	}
	
	private void SendLocalNotification(string message, DateTime dateTime, IDictionary userInfo = null)
	{
	}
	
	public void RescheduleNotifications()
	{
		// Cancelling first clears earlier schedules under the same ids before the new ones are
		// set.
		CancelAllNotifications();
		ScheduleLivesFullNotification();
		ScheduleComeBackNotifications();
		ScheduleInfiniteLivesExpires();
	}
	
	public void CancelAllNotifications()
	{
		// Cancels ids 0 to 6, then 8 to 16, which are the ids ScheduleComeBackNotifications
		// assigns as 7 + i for i from 1 to 9.
		for(int i = 0; i < 7; i ++)
		{
			LocalNotification.CancelNotification(i);
		}
		
		for(int i = 1; i < 10; i ++)
		{
			LocalNotification.CancelNotification(7 + i);
		}

	}
	
	public void SetUnpausedTime()
	{
		// Start point for the come-back series; each reminder is offset from this moment.
		mComeBackAlertTime = DateTime.UtcNow;
	}
	
	private void ScheduleLivesFullNotification()
	{
		// No alert when lives are already at maximum.
		if(Inventory.Instance.IsFull(RCRID.Life))
		{
			return;
		}

		DateTime nextLifeTime = SaveUtils.GetLastTimeLifeEarned();
		int numLivesNeeded = Inventory.Instance.MaxOf(RCRID.Life) - Inventory.Instance.CountOf(RCRID.Life);

		// Time at which all missing lives are regained: if 2 lives were missing and
		// MinutesToGainLife were 30, this is 60 minutes after the last life was earned.
		DateTime nextTime = nextLifeTime.AddMinutes(Globals.MinutesToGainLife * numLivesNeeded);
		
		DateTime minTime = DateTime.UtcNow.AddMinutes(Globals.MinMinutesForGainLifeNotification);
		// When that moment is sooner than the minimum lead time from now, it is pushed later by
		// the minimum number of minutes rather than set to the minimum itself.
		if(nextTime < minTime)
		{
			nextTime = nextTime.AddMinutes(Globals.MinMinutesForGainLifeNotification);
		}
		
		if(Game.Instance.Notifications != null)
		{
			string message = Game.Instance.Notifications.GetRandomNotification(NotificationType.LivesFull).Message;
			// The tick difference is wrapped in a TimeSpan so TotalSeconds yields the delay,
			// truncated to whole seconds by the cast.
			long totalSeconds = nextTime.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			SetLocalNotification(NotificationType.LivesFull, (int)span.TotalSeconds, "BoldMoves",  message, false);
		}
	}
	
	private void ScheduleInfiniteLivesExpires()
	{
		DateTime infiniteLifeEndTime = SaveUtils.InfiniteLifeEndTime();
		DateTime timeNow = DateTime.UtcNow;
		
		// Nothing is scheduled once infinite lives have already ended.
		if(infiniteLifeEndTime < timeNow)
		{
			return;
		}
		
		DateTime twoHours = infiniteLifeEndTime.AddHours(-2);
		DateTime oneHour = infiniteLifeEndTime.AddHours(-1);
		DateTime thirtyMinutes = infiniteLifeEndTime.AddMinutes(-30);
		DateTime fifteenMinutes = infiniteLifeEndTime.AddMinutes(-15);		
		
		
		// Only the earliest warning still in the future is scheduled. With the end 90 minutes
		// away, the two-hour mark has passed and the one-hour mark is 30 minutes ahead, so
		// InfLives1Hour is set with a delay of about 1800 seconds.
		if(twoHours > timeNow)
		{
			string message = Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives2Hour).Message;
			long totalSeconds = twoHours.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			SetLocalNotification(NotificationType.InfLives2Hour, (int)span.TotalSeconds, "BoldMoves",  message, false);			
		}
		else if(oneHour > timeNow)
		{
			string message = Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives1Hour).Message;
			long totalSeconds = oneHour.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			SetLocalNotification(NotificationType.InfLives1Hour, (int)span.TotalSeconds, "BoldMoves",  message, false);
		}
		else if(thirtyMinutes > timeNow)
		{
			string message = Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives30Min).Message;
			long totalSeconds = thirtyMinutes.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			SetLocalNotification(NotificationType.InfLives30Min, (int)span.TotalSeconds, "BoldMoves",  message, false);
		}
		else if(fifteenMinutes > timeNow)
		{
			string message = Game.Instance.Notifications.GetRandomNotification(NotificationType.InfLives15Min).Message;
			long totalSeconds = fifteenMinutes.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			SetLocalNotification(NotificationType.InfLives15Min, (int)span.TotalSeconds, "BoldMoves",  message, false);
		}

	}
	
	private void ScheduleComeBackNotifications()
	{
		// Spacing accumulates, so reminder i arrives i intervals after the unpause time; time
		// already spent since unpausing shortens every delay.
		DateTime arrivalTime = mComeBackAlertTime;
		for(int i = 1; i < 10; i++)
		{
			arrivalTime += Globals.TimeBetweenComeBackNotifications;
			
			long totalSeconds = arrivalTime.Ticks - DateTime.UtcNow.Ticks;
			TimeSpan span = new TimeSpan(totalSeconds);
			
			// Ids 8 to 16 match the range CancelAllNotifications clears; each reminder draws its
			// own random message.
			SetLocalNotificationInt(7 + i, (int)span.TotalSeconds, "BoldMoves", Game.Instance.Notifications.GetRandomNotification(NotificationType.ComeBack).Message, false);
		}
	}
	
	private void ScheduleEarnedLifeNotification()
	{
		Logger.Log("Warning! ScheduleEarnedLifeNotification is not verified to work properly!", 3, LogTag.Default);
		DateTime nextLifeTime = SaveUtils.GetLastTimeLifeEarned();
		nextLifeTime = nextLifeTime.AddMinutes(Globals.MinutesToGainLife);
		TimeSpan shiftTime = nextLifeTime.Subtract(DateTime.UtcNow);
		// Uses the tuning value rather than Globals. With the next life 3.5 minutes away and a
		// minimum of 5, the truncated 3 gives a 2-minute shift, so the alert fires 5.5 minutes
		// from now.
		if((int)shiftTime.TotalMinutes < Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification)
		{
			nextLifeTime = nextLifeTime.AddMinutes(Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification - (int)shiftTime.TotalMinutes);
		}
		
		long totalSeconds = nextLifeTime.Ticks - DateTime.UtcNow.Ticks;
		TimeSpan span = new TimeSpan(totalSeconds);
		
		SetLocalNotification(NotificationType.NextLife, (int)span.TotalSeconds, "BoldMoves", "Life Gained", false);
	}
}

/// <summary>
/// Serializable message lists per notification type, plus a fallback returned when the chosen list
/// has nothing.
/// </summary>
[System.Serializable]
public class NotificationsData : DataFile
{
	public List<NotificationData> LivesFullNotifications;
	public List<NotificationData> ComeBackNotifications;
	
	public List<NotificationData> InfLives15MinWarning;
	public List<NotificationData> InfLives30MinWarning;
	public List<NotificationData> InfLives1HourWarning;
	public List<NotificationData> InfLives2HourWarning;
	
	public NotificationData DefaultNotification;
	
	public NotificationsData()
	{
	}

	/// <summary>
	/// Replaces every list with an empty one, discarding loaded entries; DefaultNotification is
	/// left as is.
	/// </summary>
	public void Initialize()
	{
		LivesFullNotifications = new List<NotificationData>();
		ComeBackNotifications = new List<NotificationData>();
		InfLives15MinWarning = new List<NotificationData>();
		InfLives30MinWarning = new List<NotificationData>();
		InfLives1HourWarning = new List<NotificationData>();
		InfLives2HourWarning = new List<NotificationData>();
	}
	
	public NotificationData GetRandomNotification(NotificationType type)
	{
		List<NotificationData> list = new List<NotificationData>();
		
		// Types with no case here, such as NextLife, log an error and keep the fresh empty list,
		// so they fall through to DefaultNotification.
		switch(type)
		{
			case NotificationType.ComeBack:
				list = ComeBackNotifications;
				break;
			case NotificationType.LivesFull:
				list = LivesFullNotifications;
				break;         
			case NotificationType.InfLives15Min:
				list = InfLives15MinWarning;
				break;
			case NotificationType.InfLives30Min:
				list = InfLives30MinWarning;
				break;
			case NotificationType.InfLives1Hour:
				list = InfLives1HourWarning;
				break;
			case NotificationType.InfLives2Hour:
				list = InfLives2HourWarning;
				break;
			default:
				Logger.Log("Error! NotificationType not identified!", 3, LogTag.Default);
				break;
		}
		
		// Also covers lists that were never assigned, which are null.
		if(list == null || list.Count == 0)
		{
			Logger.Log("Error! No notifications in this list!", 2, LogTag.Default);
			return DefaultNotification;
		}
		
		// The integer upper bound is exclusive, so the index stays within 0 to Count - 1.
		int randomIndex = UnityEngine.Random.Range(0, list.Count);
		return list[randomIndex];
	}
}

/// <summary>
/// Single message entry; GetRandomNotification picks lists by its argument, not by this Type field.
/// </summary>
[System.Serializable]
public class NotificationData
{
	public string Message;
	public NotificationType Type;

	public NotificationData()
	{
	}
}
