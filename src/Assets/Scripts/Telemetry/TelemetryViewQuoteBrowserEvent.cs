/// <summary>
/// The quote browser was opened.
/// </summary>
[System.Serializable]
public class TelemetryViewQuoteBrowserEvent : TelemetryEvent
{
	public TelemetryViewQuoteBrowserEvent ()
	{
		TelemetryCategory = TelemetryType.ViewQuoteBrowser;
	}
}
