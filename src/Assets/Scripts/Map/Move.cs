/// <summary>
/// Serializable so it can be stored by Unity's serializer.
/// </summary>
[System.Serializable]
public class Move
{
	public GameTileType SelectedTile; //TYPE OF SELECTED TILE
	public GameTileType TargetTile; //TYPE OF TARGET TILE
	public int SelectedIndex; //INDEX OF SELECTED TILE
	public int TargetIndex; //INDEX OF TARGET TILE
	public bool ValidMove;

	/// <summary>
	/// A move counts as valid unless the caller says otherwise.
	/// </summary>
	public Move( GameTileType s, GameTileType t, int si, int ti, bool validMove = true )
	{
		SelectedTile = s;
		TargetTile = t;
		SelectedIndex = si;
		TargetIndex = ti;
		ValidMove = validMove;
	}
}
