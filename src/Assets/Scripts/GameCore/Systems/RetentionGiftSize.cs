/// <summary>
/// The size of the retention gift image from a tier day on (RetentionData.DayToUpgradeGiftImage), tiny to gigantic as
/// the retention tutorial shows them; the name is the gift art's ("Present_Tiny1.png"); the gigantic one comes in three variants.
/// </summary>
public enum RetentionGiftSize
{
	Tiny,
	Small,
	Medium,
	Large,
	Huge,
	Gigantic
}
