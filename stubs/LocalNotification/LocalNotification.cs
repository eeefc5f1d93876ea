// Stand-in for the local notifications plug-in (global LocalNotification): scheduled notifications and toasts. The
// notifications still pending are kept in LocalNotification.Scheduled (a new one replaces the pending one of the same
// id; cancelling removes it), and each toast shown in LocalNotification.Toasts. Each is also logged (Debug.Log).
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact
	}

	/// <summary>A notification that the game scheduled, to show after DelaySeconds.</summary>
	public class Notification
	{
		public int Id;
		public long DelaySeconds;
		public string Title;
		public string Message;
		public Color32 BgColor;
		public bool Sound;
		public bool Vibrate;
		public bool Lights;
		public string BigIcon;
		public NotificationExecuteMode ExecuteMode;
	}

	/// <summary>The notifications pending, in the order they were scheduled.</summary>
	public static readonly List<Notification> Scheduled = new List<Notification>();

	/// <summary>The toasts, in the order they were shown.</summary>
	public static readonly List<string> Toasts = new List<string>();

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		CancelNotification(id);
		Notification notification = new Notification();
		notification.Id = id;
		notification.DelaySeconds = delay;
		notification.Title = title;
		notification.Message = message;
		notification.BgColor = bgColor;
		notification.Sound = sound;
		notification.Vibrate = vibrate;
		notification.Lights = lights;
		notification.BigIcon = bigIcon;
		notification.ExecuteMode = executeMode;
		Scheduled.Add(notification);
		Debug.Log("[LocalNotification] scheduled " + id + " in " + delay + " s: " + title + ": " + message);
	}

	public static void CancelNotification(int id)
	{
		if (Scheduled.RemoveAll(n => n.Id == id) > 0)
		{
			Debug.Log("[LocalNotification] cancelled " + id);
		}
	}

	public static void SendCustomToast(string message)
	{
		Toasts.Add(message);
		Debug.Log("[LocalNotification] toast: " + message);
	}

	public static void SendDefaultToast(string message)
	{
		Toasts.Add(message);
		Debug.Log("[LocalNotification] toast: " + message);
	}
}
