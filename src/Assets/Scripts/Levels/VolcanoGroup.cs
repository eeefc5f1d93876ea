/// <summary>
/// A volcano: a group of board tiles of the kind TileGroupType.Volcano.
/// </summary>
public class VolcanoGroup : BaseTileGroup
{
	public override void Initialize(TileGroupData data)
	{
		base.Initialize(data);
		mType = TileGroupType.Volcano;
	}
}
