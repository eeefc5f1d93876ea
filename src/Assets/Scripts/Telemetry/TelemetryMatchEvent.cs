/// <summary>
/// A group of tiles was matched.
/// </summary>
[System.Serializable]
public class TelemetryMatchEvent : TelemetryEvent
{
	public MatchGroup MatchData;

	public TelemetryMatchEvent (MatchGroup match)
	{
		TelemetryCategory = TelemetryType.Match;
		MatchData = match;
	}
}
