/// <summary>
/// The player gained gems, and where from.
/// </summary>
[System.Serializable]
public class TelemetryGainedGemEvent : TelemetryEvent
{
	public int GemAmount;
	public ItemSource Source;

	public TelemetryGainedGemEvent (int amount, ItemSource source)
	{
		TelemetryCategory = TelemetryType.GainedGems;
		GemAmount = amount;
		Source = source;
	}
}
