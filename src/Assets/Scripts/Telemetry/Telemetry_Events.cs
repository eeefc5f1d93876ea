/// <summary>
/// Defines event records whose constructors set TelemetryCategory, the key TelemetryManager uses to
/// file each event into its per-category list. They are serializable so the manager's
/// BinaryFormatter can write them to disk while offline and read them back at startup.
/// </summary>
[System.Serializable]
public class TelemetryRewardTrackEvent : TelemetryEvent
{
	public int RewardTrack;

	public TelemetryRewardTrackEvent (int rewardTrack)
	{
		TelemetryCategory = TelemetryType.RewardTrack;
		RewardTrack = rewardTrack;
	}
}

[System.Serializable]
public class TelemetryDevBuildEvent : TelemetryEvent
{
	public bool IsDevBuild;

	public TelemetryDevBuildEvent (bool isDevBuild)
	{
		TelemetryCategory = TelemetryType.DevBuild;
		IsDevBuild = isDevBuild;
	}
}

[System.Serializable]
public class TelemetryAllowNotificationsEvent : TelemetryEvent
{
	public string Token;

	public TelemetryAllowNotificationsEvent (string token)
	{
		TelemetryCategory = TelemetryType.AllowNotifications;
		Token = token;
	}
}

[System.Serializable]
public class TelemetryNotificationOpenedEvent : TelemetryEvent
{
	public string Message;
	public bool Remote;

	public TelemetryNotificationOpenedEvent (string message, bool remote)
	{
		TelemetryCategory = TelemetryType.NotificationOpened;
		Message = message;
		Remote = remote;
	}
}
