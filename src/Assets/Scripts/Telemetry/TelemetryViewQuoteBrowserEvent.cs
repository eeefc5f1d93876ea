/// <summary>
/// The quote browser was opened.
/// </summary>
public class TelemetryViewQuoteBrowserEvent : TelemetryEvent
{
	public TelemetryViewQuoteBrowserEvent ()
	{
		TelemetryCategory = TelemetryType.ViewQuoteBrowser;
	}
}
