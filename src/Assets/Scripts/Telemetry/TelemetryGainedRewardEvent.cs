/// <summary>
/// The player was given a reward other than gems, and where from.
/// </summary>
[System.Serializable]
public class TelemetryGainedRewardEvent : TelemetryEvent
{
	public RCRID RewardID;
	public int RewardAmount;
	public ItemSource Source;
	public string SourceDetails;

	public TelemetryGainedRewardEvent (RCRID id, int amount, ItemSource source, string sourceDetails)
	{
		TelemetryCategory = TelemetryType.GainedReward;
		RewardID = id;
		RewardAmount = amount;
		Source = source;
		SourceDetails = sourceDetails;
	}
}
