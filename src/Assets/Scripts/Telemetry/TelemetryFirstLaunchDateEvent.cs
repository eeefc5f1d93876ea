using System;

/// <summary>
/// The date the game was first launched on this device.
/// </summary>
[System.Serializable]
public class TelemetryFirstLaunchDateEvent : TelemetryEvent
{
	public DateTime FirstLaunchDate;

	public TelemetryFirstLaunchDateEvent (DateTime firstLaunchDate)
	{
		TelemetryCategory = TelemetryType.FirstLaunchDate;
		FirstLaunchDate = firstLaunchDate;
	}
}
