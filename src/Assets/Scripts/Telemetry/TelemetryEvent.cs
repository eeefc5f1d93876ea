/// <summary>
/// One telemetry event. The TelemetryManager queues it under its category until the analytics handles send it.
/// The subclasses carry the fields of their own kind of event.
/// </summary>
[System.Serializable]
public class TelemetryEvent
{
	public TelemetryType TelemetryCategory;
	public string Details;
	public float Value;

	public TelemetryEvent ()
	{
	}

	/// <summary>
	/// A plain event of the given category with a description and a value.
	/// </summary>
	public TelemetryEvent (TelemetryType category, string details, float value)
	{
		TelemetryCategory = category;
		Details = details;
		Value = value;
	}
}
