/// <summary>
/// A koi pond: a group of board tiles of the kind TileGroupType.KoiPond.
/// </summary>
public class KoiPondGroup : BaseTileGroup
{
	public override void Initialize(TileGroupData data)
	{
		base.Initialize(data);
		mType = TileGroupType.KoiPond;
	}
}
