/// <summary>
/// A step of a first-time player's first session (e.g. "Level0001_begin").
/// </summary>
[System.Serializable]
public class TelemetryFirstPlayEvent : TelemetryEvent
{
	public string Description;

	public TelemetryFirstPlayEvent (string description)
	{
		TelemetryCategory = TelemetryType.FirstPlay;
		Description = description;
	}
}
