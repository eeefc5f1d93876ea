using UnityEngine;

/// <summary>
/// One choice of the in-game tile editor: a game tile (BoardType Normal, with its type, boost and whether it is a
/// random colour), a hole (BoardType Empty) or an obstacle (its type and settings), and the image of its button.
/// </summary>
public class TileEditData
{
	public BoardTileType BoardType;
	public GameTileType Type;
	public BoostType Boost;
	public int ObsSettings;
	public bool Rand;
	public Sprite Image;

	public TileEditData(BoardTileType boardType, GameTileType type, BoostType boost, int obsSettings, bool rand, Sprite image)
	{
		BoardType = boardType;
		Type = type;
		Boost = boost;
		ObsSettings = obsSettings;
		Rand = rand;
		Image = image;
	}
}
