/// <summary>
/// The size of the retention gift image from a tier day on (RetentionData.DayToUpgradeGiftImage); the gigantic one comes in three variants.
/// </summary>
public enum RetentionGiftSize
{
	Gigantic
}
