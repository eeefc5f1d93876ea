/// <summary>
/// The letter lists of the LetterTileManager: bad letters, strong and drop letters, colour letters and the fill letters of the quote.
/// </summary>
public enum DistributionListType
{
	/// <summary>
	/// Each entry's int value follows this order. Inserting an entry shifts the values of those
	/// after it.
	/// </summary>
	Bad,
	Strong,
	Drop,
	Color,
	Fill
}
