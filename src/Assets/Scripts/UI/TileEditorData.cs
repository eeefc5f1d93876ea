/*
 * Builds the ordered list of choices for the in-game tile editor's buttons. The order is a hole,
 * then a random colour, then each colour with four boosts, then each droppable special tile with
 * its default boost, then each obstacle with settings 1. Every entry's sprite is looked up by name
 * through ResourceManager.
 */
using System.Collections.Generic;

/// <summary>
/// The choices of the in-game tile editor: a hole, a random colour, each colour plain and with each of its boosts, the
/// special tiles and the obstacles.
/// </summary>
public class TileEditorData
{
	public List<TileEditData> Tiles = new List<TileEditData>();

	private static readonly BoostType[] kColorBoosts = { BoostType.Normal, BoostType.Letter, BoostType.Horz, BoostType.Vert };

	private static readonly BoardTileType[] kObstacles =
	{
		BoardTileType.Block, BoardTileType.LetterLock, BoardTileType.Virus, BoardTileType.Net, BoardTileType.Frozen,
		BoardTileType.Slick, BoardTileType.Generator, BoardTileType.Consumer, BoardTileType.FireFly, BoardTileType.Dispenser
	};

	public TileEditorData()
	{
		Tiles.Add(new TileEditData(BoardTileType.Empty, GameTileType.None, BoostType.Normal, 0, false, ResourceManager.GetSprite("Empty")));
		// The random-colour entry keeps Type None; only Rand marks it as random.
		Tiles.Add(new TileEditData(BoardTileType.Normal, GameTileType.None, BoostType.Normal, 0, true, ResourceManager.GetSprite("Editor_RandomColor")));

		List<TileData> colors = Game.Instance.Tiles.GetColors;
		for (int i = 0; i < colors.Count; i++)
		{
			// Each colour gets four entries, in the order Normal, Letter, Horz, Vert; for example,
			// 6 colours give 24 entries here.
			for (int b = 0; b < kColorBoosts.Length; b++)
			{
				AddTile(colors[i].Type, kColorBoosts[b]);
			}
		}

		List<TileData> specials = Game.Instance.Tiles.GetSpecialDropables;
		for (int i = 0; i < specials.Count; i++)
		{
			AddTile(specials[i].Type, Game.Instance.Tiles.GetDefaultBoost(specials[i].Type));
		}

		for (int i = 0; i < kObstacles.Length; i++)
		{
			Tiles.Add(new TileEditData(kObstacles[i], GameTileType.None, BoostType.Normal, 1, false, ResourceManager.GetSprite(kObstacles[i].ToString())));
		}
	}

	private void AddTile(GameTileType type, BoostType boost)
	{
		Tiles.Add(new TileEditData(BoardTileType.Normal, type, boost, 0, false, ResourceManager.GetSprite(Utils.GetTileSpriteName(type, boost))));
	}
}
