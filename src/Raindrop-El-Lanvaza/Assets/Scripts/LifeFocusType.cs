/// <summary>
/// The themes of the slices and packs (LifeFocus): the six chosen themes, the starting pack and event packs. Saved as numbers in the Slice_ records and on the server.
/// </summary>
public enum LifeFocusType
{
	None,
	Love,
	Creativity,
	Wellness,
	Nature,
	Knowledge,
	Spirituality,
	Start,
	Event
}
