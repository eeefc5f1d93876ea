/// <summary>
/// The kind of a group of board tiles (TileGroupData.Type); Level.AddGroup builds the matching BaseTileGroup.
/// </summary>
public enum TileGroupType
{
	KoiPond,
	Volcano
}
