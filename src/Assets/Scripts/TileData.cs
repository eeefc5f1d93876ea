/// <summary>
/// One kind of game tile, as the tile lists of TilesReference give it to the editors.
/// </summary>
public class TileData
{
	public GameTileType Type;

	public TileData(GameTileType type)
	{
		Type = type;
	}
}
